// Stand-in for the simulator's SimConnect API, written for this project so its code runs
// without a simulator; it is not the real library. Enums, structs and received messages.
using System.Runtime.InteropServices;

namespace LockheedMartin.Prepar3D.SimConnect
{
    /// <summary>
    /// SIMCONNECT_PERIOD here has no VISUAL_FRAME, which the real enum holds as 2 between ONCE and
    /// SIM_FRAME; the members it does declare keep the real values.
    /// </summary>
    public enum SIMCONNECT_PERIOD { NEVER = 0, ONCE = 1, SIM_FRAME = 3, SECOND = 4 }
    public enum SIMCONNECT_DATA_REQUEST_FLAG { DEFAULT = 0 }
    public enum SIMCONNECT_DATA_SET_FLAG { DEFAULT = 0 }
    public enum SIMCONNECT_EVENT_FLAG { DEFAULT = 0, GROUPID_IS_PRIORITY = 0x10 }
    /// <summary>
    /// Only AIRCRAFT is declared, so its value is 0 here, whereas the real enum puts USER and ALL
    /// first, which makes AIRCRAFT 2.
    /// </summary>
    public enum SIMCONNECT_SIMOBJECT_TYPE { AIRCRAFT }
    public enum SIMCONNECT_DATATYPE { INT32, INT64, FLOAT64, STRING64, STRING128, STRING256, WAYPOINT, XYZ }
    public enum SIMCONNECT_STATE { OFF = 0, ON = 1 }
    public enum SIMCONNECT_CREATE_CLIENT_DATA_FLAG { DEFAULT = 0 }

    [StructLayout(LayoutKind.Sequential)]
    public struct SIMCONNECT_DATA_INITPOSITION
    {
        public double Latitude, Longitude, Altitude, Pitch, Bank, Heading;
        public uint OnGround, Airspeed;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SIMCONNECT_DATA_XYZ
    {
        public double x, y, z;
    }

    // Received messages: only the fields the program reads.
    public class SIMCONNECT_RECV { }

    public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV
    {
        public string szApplicationName;
        public uint dwApplicationVersionMajor, dwApplicationBuildMajor;
    }

    public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV { public uint dwException; }

    public class SIMCONNECT_RECV_EVENT : SIMCONNECT_RECV { public uint uGroupID, uEventID, dwData; }

    public class SIMCONNECT_RECV_EVENT_FILENAME : SIMCONNECT_RECV_EVENT { public string szFileName; }

    public class SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE : SIMCONNECT_RECV_EVENT { }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
    {
        public uint dwRequestID, dwObjectID, dwDefineID;
        public object[] dwData;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE : SIMCONNECT_RECV_SIMOBJECT_DATA
    {
        public uint dwentrynumber, dwoutof;
    }

    public class SIMCONNECT_RECV_CLIENT_DATA : SIMCONNECT_RECV_SIMOBJECT_DATA { }

    public class SIMCONNECT_RECV_ASSIGNED_OBJECT_ID : SIMCONNECT_RECV { public uint dwRequestID, dwObjectID; }

    public class SIMCONNECT_RECV_SYSTEM_STATE : SIMCONNECT_RECV
    {
        public uint dwRequestID, dwInteger;
        public string szString;
    }

    public class SIMCONNECT_RECV_WEATHER_OBSERVATION : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public string szMetar;
    }
}
