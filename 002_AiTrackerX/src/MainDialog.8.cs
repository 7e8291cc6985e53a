/*
 * Declares the numeric IDs and marshaled record shapes that MainDialog exchanges with Prepar3D
 * SimConnect. The enums supply group and mode values. The structs give byte layouts for aircraft
 * position, systems, names, time, weather and recorded waypoints. With sequential layout and Pack
 * = 1, each field begins immediately after the previous one, so a struct's field order and types
 * must line up with the data definition it is paired with. Each long is an 8-byte integer and each
 * double an 8-byte float. Each ByValTStr string is a fixed inline character buffer whose width
 * counts toward every later offset.
 */
namespace AiTrackerX
{
    using LockheedMartin.Prepar3D.SimConnect;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class MainDialog : Form
    {
        public enum INPUT_GROUPS
        {
            /// <summary>
            /// The values are fixed explicitly, so each member converts to the same integer, 0 or
            /// 1, even if the members are reordered.
            /// </summary>
            INPUT_GROUP_0 = 0,
            INPUT_GROUP_DIGITS = 1
        }

        // Lights
        [Flags]
        public enum Lights
        {
            Nav = 0,
            /// <summary>
            /// Beacon through Cabin each set one distinct bit, so combinations are built with
            /// bitwise OR. For example, Landing | Strobe is 2 | 8 = 10. A single light is tested
            /// with a mask such as (value &amp; Lights.Strobe) != 0.
            /// </summary>
            Beacon = 1,
            Landing = 2,
            Taxi = 4,
            Strobe = 8,
            Panel = 0x10,
            Recognition = 0x20,
            Wing = 0x40,
            Logo = 0x80,
            Cabin = 0x100
        }

        public enum NOTIFICATION_GROUPS
        {
            /// <summary>
            /// Members take implicit values from 0 in declaration order: GROUP0 is 0, MENU_GROUP is
            /// 6 and SHARED_COCKPIT_GROUP is 8. Inserting a member shifts every later value.
            /// </summary>
            GROUP0,
            GROUP1,
            GROUP2,
            GROUP3,
            GROUP4,
            GROUP5,
            MENU_GROUP,
            ATC_GROUP,
            SHARED_COCKPIT_GROUP
        }

        /// <summary>
        /// Tracking view
        /// </summary>
        public enum TRACK_VIEW
        {
            /// <summary>
            /// NONE is 0, so a TRACK_VIEW field that was never assigned reads as NONE.
            /// </summary>
            NONE,
            PILOT
        }

        /// <summary>
        /// Define view mode
        /// </summary>
        public enum VIEW_MODE
        {
            /// <summary>
            /// TRACK is 0 and is therefore what an unassigned VIEW_MODE field holds.
            /// </summary>
            TRACK,
            AIVIEW
        }

        /// <summary>
        /// Control Surfaces data struct (legacy)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct acControlsStruct
        {
            /// <summary>
            /// Three packed doubles make 24 bytes, in elevator, aileron, rudder order. A definition
            /// paired with this struct has to list the same values in the same order.
            /// </summary>
            public double elevatorPos;

            public double aileronPos;

            public double rudderPos;
        }

        /// <summary>
        /// Latitude, Longitude, Altitude data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct acLLAStruct
        {
            /// <summary>
            /// Latitude comes first here, while setPositionStruct starts with altitude, so each
            /// struct must be matched with a definition in its own order.
            /// </summary>
            public double latitude;

            public double longitude;

            public double altitude;
        }

        /// <summary>
        /// Pitch Bank Heading data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct acPBHStruct
        {
            /// <summary>
            /// With Pack = 1, pitch sits at offset 0, bank at 8 and heading at 16, for 24 bytes in
            /// all.
            /// </summary>
            public double pitch;

            public double bank;

            public double heading;
        }

        /// <summary>
        /// AI aircraft position data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct acPositionStruct
        {
            /// <summary>
            /// The record holds 20 doubles, 22 longs and a 64-byte string, 400 bytes in total.
            /// Flags such as onGround or strobe each take a full 8-byte slot, and inserting or
            /// reordering a field shifts every offset after it.
            /// </summary>
            public double latitude;

            public double longitude;

            public double altitude;

            public double altAGL;

            public double pitch;

            public double bank;

            public double heading;

            public double speed;

            public double ias;

            public double vs;

            public double velocityBodyX;

            public double velocityBodyY;

            public double velocityBodyZ;

            public long combustion_1;

            public long combustion_2;

            public long combustion_3;

            public long combustion_4;

            public long throttlePos_1;

            public long throttlePos_2;

            public long throttlePos_3;

            public long throttlePos_4;

            public long propPos_1;

            public long propPos_2;

            public long propPos_3;

            public long propPos_4;

            public long flapsHandlePos;

            public long afterBurnerStage;

            public double gearHandlePos;

            public long isGearRetractable;

            public long battery;

            public long onGround;

            public long strobe;

            public long landinglight;

            public long beacon;

            public long navlight;
            public long smoke;

            public double staticCgToGround;

            public double staticPitch;

            public double elevatorPos;

            public double aileronPos;

            public double rudderPos;

            public double spoilerPos;

            /// <summary>
            /// No CharSet is declared, so the default Ansi applies and this field adds 64
            /// single-byte characters at the end of the record.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string trafficState;
        }

        /// <summary>
        /// AI aircraft data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct acStruct
        {
            /// <summary>
            /// The title is stored as a fixed 256-character Ansi buffer inside the struct, so
            /// category always starts 256 bytes later, whatever the title's length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string title;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string category;

            /// <summary>
            /// SIMCONNECT_DATA_XYZ is three doubles, so eyepoint takes 24 bytes between category
            /// and numPayloadStations.
            /// </summary>
            public SIMCONNECT_DATA_XYZ eyepoint;

            /// <summary>
            /// The count is held as a double, so it needs a cast before use as an integer index or
            /// loop bound.
            /// </summary>
            public double numPayloadStations;
        }

        /// <summary>
        /// The numeric fields come first and ten fixed-width strings come last. The field order
        /// differs from acPositionStruct and dataStruct, so a record in one of these layouts cannot
        /// be read as another.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct aiDataStruct
        {

            public long etd; //ETD data coming from Server

            public long eta; //ETA data coming from Server

            /// <summary>
            /// isUserSim is a 64-bit integer like the other flags here, not a bool, so it takes 8
            /// bytes.
            /// </summary>
            public long isUserSim;

            public double latitude;

            public double longitude;

            public double altitude;

            public double altAGL;

            public double speed;

            public double pitch;

            public double bank;

            public double heading;

            public double velocityBodyX;

            public double velocityBodyY;

            public double velocityBodyZ;

            public double ias;

            public double vs;

            public double maxMach;

            public long combustion_1;

            public long combustion_2;

            public long combustion_3;

            public long combustion_4;

            public long throttlePos_1;

            public long throttlePos_2;

            public long throttlePos_3;

            public long throttlePos_4;

            public long propPos_1;

            public long propPos_2;

            public long propPos_3;

            public long propPos_4;

            public long flapsHandlePos;

            public long afterBurnerStage;

            public double staticCgToGround;

            public double staticPitch;

            public double gearHandlePos;

            public double spoilerPos;

            public double rudderPos;

            public double elevatorPos;

            public double aileronPos;

            public long strobe;

            public long landinglight;

            public long beacon;

            public long navlight;

            public long smoke;

            public long isGearRetractable;

            /// <summary>
            /// The ten strings total 256 + 9 × 64 = 832 bytes at the end of the record. Text longer
            /// than a field's width is cut to fit when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string title;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string atcAirline;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string atcModel;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string atcId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string atcType;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string flightNumber;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string trafficState;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string fromAirport;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string toAirport;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string category;
        }

        /// <summary>
        /// The struct holds four slots, suffixed _0 to _3, of five doubles each, 160 bytes in all.
        /// Slot n starts at byte n × 40, so id_2 sits at offset 80.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct cdaOtherAiTransmitStruct
        {
            public double id_0;

            public double latitude_0;

            public double longitude_0;

            public double encodedLabel_0;

            public double encodedAltHead_0;

            public double id_1;

            public double latitude_1;

            public double longitude_1;

            public double encodedLabel_1;

            public double encodedAltHead_1;

            public double id_2;

            public double latitude_2;

            public double longitude_2;

            public double encodedLabel_2;

            public double encodedAltHead_2;

            public double id_3;

            public double latitude_3;

            public double longitude_3;

            public double encodedLabel_3;

            public double encodedAltHead_3;
        }

        /// <summary>
        /// Eight strings take the first 960 bytes. atcAirline is 128 wide and aiTrafficState 256
        /// wide, against 64 for the matching fields in aiDataStruct, so the two layouts are not
        /// interchangeable.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct dataStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string title;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string atcAirline;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string atcModel;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string atcId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string atcType;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string flightNumber;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string aiTrafficState;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string category;

            /// <summary>
            /// objectid starts the numeric section at offset 960, right after the string buffers.
            /// </summary>
            public long objectid;

            public long isUserSim;

            public long onGround;

            public double latitude;

            public double longitude;

            public double altitude;

            public double altitudeAboveGround;

            public double pitch;

            public double bank;

            public double heading;

            public double speed;

            public double magvar;

            public double verticalSpeed;

            public long surfaceType;

            public double gearHandlePos;

            public long isGearRetractable;

            public long combustion_1;

            public long combustion_2;

            public long combustion_3;

            public long combustion_4;

            public long throttlePos_1;

            public long throttlePos_2;

            public long throttlePos_3;

            public long throttlePos_4;

            public long propPos_1;

            public long propPos_2;

            public long propPos_3;

            public long propPos_4;

            public long flapsHandleIndex;

            public long afterBurnerStage;

            public long strobe;

            public long landinglight;

            public long beacon;

            public long navlight;

            public long smoke;

            public long battery;

            public double velocityX;

            public double velocityY;

            public double velocityZ;

            public double rudderPos;

            public double elevatorPos;

            public double aileronPos;

            public double parkingBrakePos;

            public double spoilerPos;

            public double tailhookPerc;

            public double canopyPerc;

            public double wingFoldRightPerc;

            public double wingFoldLeftPerc;

            public double secondsPassed;
        }

        /// <summary>
        /// Simple float struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct doubleStruct
        {
            /// <summary>
            /// A single 8-byte double, so any definition paired with it must carry exactly one
            /// float64 value.
            /// </summary>
            public double dValue;
        }

        /// <summary>
        /// CDA exit struct (legacy)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct exitStruct
        {
            /// <summary>
            /// Four doubles at offsets 0, 8, 16 and 24, one per exitOpen index.
            /// </summary>
            public double exitOpen_0;

            public double exitOpen_1;

            public double exitOpen_2;

            public double exitOpen_3;
        }

        /// <summary>
        /// Aircraft Light struct
        /// </summary>
        public struct lightStruct
        {
            /// <summary>
            /// No StructLayout attribute is given, but C# structs default to sequential layout.
            /// Four 8-byte longs need no padding, so the record is 32 bytes.
            /// </summary>
            public long strobe;
            public long landing;
            public long beacon;
            public long nav;
        }

        /// <summary>
        /// Text menu struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct menuStruct
        {
            /// <summary>
            /// The text lives in a fixed 256-character Ansi buffer, and longer text is cut to fit
            /// when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string text;
        }

        /// <summary>
        /// Movement data struct (legacy)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct movementFollowStruct
        {
            /// <summary>
            /// Six doubles make 48 bytes. It carries one rotation component plus pitch and bank,
            /// whereas movementStruct carries three rotations and a vertical acceleration.
            /// </summary>
            public double velocityX;

            public double velocityY;

            public double velocityZ;

            public double rotationY;

            public double pitch;

            public double bank;
        }

        /// <summary>
        /// Movement data struct (legacy)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct movementStruct
        {
            /// <summary>
            /// Seven doubles make 56 bytes, in the order velocities, rotations, then accelerationY.
            /// </summary>
            public double velocityX;

            public double velocityY;

            public double velocityZ;

            public double rotationX;

            public double rotationY;

            public double rotationZ;

            public double accelerationY;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct movementStructFFX
        {
            /// <summary>
            /// Nine doubles make 72 bytes: attitude first, then body velocities, then control
            /// surfaces. Pitch sits at offset 0 and aileronPos at 64.
            /// </summary>
            public double pitch;

            public double bank;

            public double heading;

            public double velocityX;

            public double velocityY;

            public double velocityZ;

            public double rudderPos;

            public double elevatorPos;

            public double aileronPos;
        }

        /// <summary>
        /// Movement update data
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct movementUpdateStructFFX
        {
            public double velocityY;
        }

        /// <summary>
        /// AI ID data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct nameStruct
        {
            /// <summary>
            /// Three 256-character Ansi buffers make 768 bytes. Their width exceeds the
            /// 64-character atcId and flightNumber fields of aiDataStruct, so a long value read
            /// here is cut if marshaled through that struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string atcId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string atcAirline;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string flightNumber;
        }

        /// <summary>
        /// Set Aircraft position data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct setPositionStruct
        {
            /// <summary>
            /// Altitude precedes latitude and longitude here, unlike acLLAStruct, so the eight
            /// doubles (64 bytes) must be supplied in exactly this order.
            /// </summary>
            public double altitude;

            public double latitude;

            public double longitude;

            public double pitch;

            public double bank;

            public double heading;

            public double ias;

            public double vs;
        }

        /// <summary>
        /// Smoke data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct smokeStruct
        {
            /// <summary>
            /// A C# bool inside a marshaled struct defaults to a 4-byte Win32 BOOL, so this struct
            /// marshals as 4 bytes, not 1.
            /// </summary>
            public bool smokeEnable;
        }

        /// <summary>
        /// AI Aircraft system data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct systemsStruct
        {
            /// <summary>
            /// Eight doubles come first, then 14 longs, then gearHandlePos, for 8 × 8 + 14 × 8 + 8
            /// = 184 bytes. The doubles and longs are grouped rather than interleaved.
            /// </summary>
            public double rudderPos;

            public double elevatorPos;

            public double aileronPos;

            public double spoilerPos;

            public double tailhookPerc;

            public double canopyPerc;

            public double wingFoldRightPerc;

            public double wingFoldLeftPerc;

            public long throttlePos_1;

            public long throttlePos_2;

            public long throttlePos_3;

            public long throttlePos_4;

            public long combustion_1;

            public long combustion_2;

            public long combustion_3;

            public long combustion_4;

            public long propPos_1;

            public long propPos_2;

            public long propPos_3;

            public long propPos_4;

            public long flapsHandleIndex;

            public long smoke;

            public double gearHandlePos;

        }

        /// <summary>
        /// AI Aircraft system data struct only used for FSX helicopters
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct systemsStructFsxHelicopter
        {
            /// <summary>
            /// This matches systemsStruct minus spoilerPos, tailhookPerc and both wing-fold values.
            /// As a result canopyPerc moves to offset 24 and the record shrinks to 152 bytes.
            /// </summary>
            public double rudderPos;

            public double elevatorPos;

            public double aileronPos;

            public double canopyPerc;

            public long throttlePos_1;

            public long throttlePos_2;

            public long throttlePos_3;

            public long throttlePos_4;

            public long combustion_1;

            public long combustion_2;

            public long combustion_3;

            public long combustion_4;

            public long propPos_1;

            public long propPos_2;

            public long propPos_3;

            public long propPos_4;

            public long flapsHandleIndex;

            public long smoke;

            public double gearHandlePos;
        }

        /// <summary>
        /// Sim time data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct timeStruct
        {
            /// <summary>
            /// Four 32-bit ints make 16 bytes, unlike the 64-bit longs used elsewhere, so a
            /// definition feeding this struct must supply 32-bit integers.
            /// </summary>
            public int time;

            public int dayOfYear;
            public int year;
            public int offset;
        }

        /// <summary>
        /// Weather METAR struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct weatherStruct
        {
            /// <summary>
            /// The report text sits in a fixed 256-character Ansi buffer, so a longer report is
            /// cut.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string text;
        }

        /// <summary>
        /// Recorded Waypoints / Routes data struct
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct wpRecordingStruct
        {
            /// <summary>
            /// Six doubles followed by a 64-bit onGround value make 56 bytes per recorded point.
            /// With no strings present, the character set plays no part in this layout.
            /// </summary>
            public double latitude;
            public double longitude;
            public double altitude;
            public double heading;
            public double speed;
            public double throttle;
            public long onGround;
        }
    }
}
