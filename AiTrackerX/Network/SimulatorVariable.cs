/*
 * Holds a simulator variable's name, units, latest value and change flag, plus the event name used
 * to set it and the MainDialog definition and request it is bound to.
 */
using System;

namespace AiTrackerX.Network
{
    public class SimulatorVariable
    {
        public string varname;
        public string units;
        public double value;
        public bool valueChanged;
        public string setThroughEvent;
        public MainDialog.DEFINITIONS boundDefinition;
        public MainDialog.DATA_REQUESTS boundRequest;

        public SimulatorVariable(string varname, string units, string setThroughEvent, MainDialog.DEFINITIONS boundDefinition, MainDialog.DATA_REQUESTS boundRequest)
        {
            this.varname = varname;
            this.units = units;
            this.boundDefinition = boundDefinition;
            this.boundRequest = boundRequest;
            this.setThroughEvent = setThroughEvent;
        }

        /// <summary>
        /// Compares only the name (case-sensitive) and the value with ==; units and bindings are
        /// ignored, and a NaN value never matches.
        /// </summary>
        public bool ValueEqual(SimulatorVariable other)
        {
            if (other.varname.Equals(varname) && other.value == value)
                return true;
            return false;
        }
    }
}
