/*
 * Holds one message under an integer id and hands it out once: GetMessage returns it the first
 * time, then null until UpdateMessage or Reset clears the processed flag.
 */
namespace AiTrackerX.Network
{
    public class CommSet
    {
        public int id;
        private string message;
        private bool processed;

        public CommSet(int id, string msg)
        {
            this.id = id;
            // A null message becomes an empty string, so GetMessage never returns null for a
            // pending message.
            this.message = msg != null ? msg : "";
            processed = false;
        }

        public void UpdateMessage(string msg)
        {
            this.message = msg != null ? msg : "";
            this.processed = false;
        }

        public void Reset()
        {
            this.processed = false;
        }

        public string GetMessage()
        {
            if (!processed)
            {
                processed = true;
                return message;
            }
            return null;
        }
    }
}
