using System;
using System.Collections.Generic;

namespace AiTrackerX
{
    /// <summary>
    /// The aircraft file's content: the model titles that network players can be shown with.
    /// Written and read with XmlSerializer by Definitions.
    /// </summary>
    public class AircraftDatabase
    {
        public List<String> aiModels = new List<String>();
    }
}
