/*
 * Groups server and client variable and key event definitions; all four lists stay null until
 * assigned.
 */
using System.Collections.Generic;

namespace AiTrackerX
{
    public class SharedCockpitConfig
    {
        public List<SimulatorVariableDefinition> serverSimVars;

        public List<SimulatorVariableDefinition> serverWeightVars;

        public List<KeyEventDefinition> serverKeyEvents;

        public List<KeyEventDefinition> clientKeyEvents;
    }
}
