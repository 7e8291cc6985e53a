/*
 * Describes one simulator variable by name and units, with an optional setThroughEvent. The
 * parameterless constructor leaves all three fields null, and the two-argument constructor leaves
 * setThroughEvent null.
 */
namespace AiTrackerX
{
    public class SimulatorVariableDefinition
    {
        public string varName;

        public string units;

        public string setThroughEvent;

        public SimulatorVariableDefinition()
        {
        }

        public SimulatorVariableDefinition(string varName, string units)
        {
            this.varName = varName;
            this.units = units;
        }

        public SimulatorVariableDefinition(string varName, string units,string setThroughEvent)
        {
            this.varName = varName;
            this.units = units;
            this.setThroughEvent = setThroughEvent;
        }
    }
}
