/*
 * Holds one key event identifier in a public field, which is null when the parameterless
 * constructor is used.
 */
namespace AiTrackerX
{
    public class KeyEventDefinition
    {
        public string eventId;

        public KeyEventDefinition()
        {
        }

        public KeyEventDefinition(string eventId)
        {
            this.eventId = eventId;
        }
    }
}
