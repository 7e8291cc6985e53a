/*
 * Declares the fixed-layout value types nested in MainDialog for exchange with SimConnect:
 * position and systems snapshots, AI traffic details, movement and control inputs, names, time,
 * menu and weather text, and recorded waypoints. Every struct except lightStruct sets sequential
 * layout with Pack = 1, so fields sit back to back in declaration order with no padding. Strings
 * are fixed-size inline character buffers, so each struct has a constant byte size set entirely by
 * its field order, types and lengths. The types hold no behavior, and the private ones are
 * reachable only from inside MainDialog.
 */
using LockheedMartin.Prepar3D.SimConnect;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AiTrackerX
{
    public partial class MainDialog : System.Windows.Forms.Form
    {
        #region data structs

        /// <summary>
        /// Every scalar here is 8 bytes, either double or Int64. Counting 42 scalars plus the
        /// trailing 64-byte string under the default ANSI character set gives 400 bytes.
        /// gearHandlePos is a double placed among Int64 switches, so it cannot be moved without
        /// shifting every later offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct acPositionStruct
        {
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
            public Int64 combustion_1;
            public Int64 combustion_2;
            public Int64 combustion_3;
            public Int64 combustion_4;
            public Int64 throttlePos_1;
            public Int64 throttlePos_2;
            public Int64 throttlePos_3;
            public Int64 throttlePos_4;
            public Int64 propPos_1;
            public Int64 propPos_2;
            public Int64 propPos_3;
            public Int64 propPos_4;
            public Int64 flapsHandlePos;
            public Int64 afterBurnerStage;
            public double gearHandlePos;
            public Int64 isGearRetractable;
            public Int64 battery;
            public Int64 onGround;
            public Int64 strobe;
            public Int64 landinglight;
            public Int64 beacon;
            public Int64 navlight;
            public Int64 smoke;
            public double staticCgToGround;
            public double staticPitch;
            public double elevatorPos;
            public double aileronPos;
            public double rudderPos;
            public double spoilerPos;

            /// <summary>
            /// ByValTStr reserves the last slot for a terminator, so at most 63 characters of a
            /// longer value survive marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string trafficState;
        };

        /// <summary>
        /// The strings lead here, followed by the embedded SIMCONNECT_DATA_XYZ. That value is laid
        /// out inline in place, not as a reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct acStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string title;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string category;

            public SIMCONNECT_DATA_XYZ eyepoint;
            /// <summary>
            /// Held as a double even though the name suggests a count, so callers converting it to
            /// an integer must round or truncate themselves.
            /// </summary>
            public double numPayloadStations;
        };

        /// <summary>
        /// Holds the same kind of flight data as acPositionStruct, but the numeric block comes
        /// first, in a different order and with extra fields. The two layouts are therefore not
        /// interchangeable. There are 44 eight-byte scalars, 352 bytes, then one 256-byte and nine
        /// 64-byte strings, 832 bytes, for 1184 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct aiDataStruct
        {
            public Int64 etd;
            public Int64 eta;
            public Int64 isUserSim;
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
            public Int64 combustion_1;
            public Int64 combustion_2;
            public Int64 combustion_3;
            public Int64 combustion_4;
            public Int64 throttlePos_1;
            public Int64 throttlePos_2;
            public Int64 throttlePos_3;
            public Int64 throttlePos_4;
            public Int64 propPos_1;
            public Int64 propPos_2;
            public Int64 propPos_3;
            public Int64 propPos_4;
            public Int64 flapsHandlePos;
            public Int64 afterBurnerStage;
            public double staticCgToGround;
            public double staticPitch;
            public double gearHandlePos;
            public double spoilerPos;
            public double rudderPos;
            public double elevatorPos;
            public double aileronPos;
            public Int64 strobe;
            public Int64 landinglight;
            public Int64 beacon;
            public Int64 navlight;
            public Int64 smoke;
            public Int64 isGearRetractable;

            /// <summary>
            /// All strings come after the numbers, so their offsets start at byte 352.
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
        };

        /// <summary>
        /// Made of four identical slots of five doubles, numbered 0 to 3 by suffix, 160 bytes in
        /// total. Even the id fields are doubles, so any integer identity must fit exactly in a
        /// double's 53-bit mantissa.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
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
        };

        /// <summary>
        /// Reverses aiDataStruct's order, with strings first and numbers after. The widths also
        /// differ: atcAirline is 128 and aiTrafficState 256 here. The strings take 960 bytes and
        /// the 49 eight-byte scalars 392, giving 1352 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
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
            /// The first numeric field starts at byte 960, right after the strings.
            /// </summary>
            public Int64 objectid;
            public Int64 isUserSim;
            public Int64 onGround;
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
            public Int64 surfaceType;

            public double gearHandlePos;
            public Int64 isGearRetractable;

            public Int64 combustion_1;
            public Int64 combustion_2;
            public Int64 combustion_3;
            public Int64 combustion_4;

            public Int64 throttlePos_1;
            public Int64 throttlePos_2;
            public Int64 throttlePos_3;
            public Int64 throttlePos_4;

            public Int64 propPos_1;
            public Int64 propPos_2;
            public Int64 propPos_3;
            public Int64 propPos_4;

            public Int64 flapsHandleIndex;
            public Int64 afterBurnerStage;

            public Int64 strobe;
            public Int64 landinglight;
            public Int64 beacon;
            public Int64 navlight;
            public Int64 smoke;

            public Int64 battery;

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
        };

        /// <summary>
        /// A single 8-byte value, used to move one numeric variable.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct doubleStruct
        {
            public double dValue;
        };

        /// <summary>
        /// Four doubles indexed 0 to 3, 32 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct exitStruct
        {
            public double exitOpen_0;
            public double exitOpen_1;
            public double exitOpen_2;
            public double exitOpen_3;
        };

        /// <summary>
        /// Has no StructLayout attribute. C# structs default to sequential layout, and four Int64
        /// fields need no padding, so the size is 32 bytes either way. Adding a smaller field here
        /// could introduce padding that the packed structs avoid.
        /// </summary>
        public struct lightStruct
        {
            public Int64 strobe;
            public Int64 landing;
            public Int64 beacon;
            public Int64 nav;
        };

        /// <summary>
        /// One 256-character text buffer; longer text is cut to 255 characters plus terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct menuStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string text;
        };

        /// <summary>
        /// Six doubles, 48 bytes, with only a rotationY axis. movementStruct below instead carries
        /// all three rotation axes plus accelerationY in 56 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct movementFollowStruct
        {
            public double velocityX;
            public double velocityY;
            public double velocityZ;
            public double rotationY;
            public double pitch;
            public double bank;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct movementStruct
        {
            public double velocityX;
            public double velocityY;
            public double velocityZ;
            public double rotationX;
            public double rotationY;
            public double rotationZ;
            public double accelerationY;
        };

        /// <summary>
        /// Attitude comes first, then body velocities, then three control surfaces, for 72 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct movementStructFFX
        {
            public double pitch;
            public double bank;
            public double heading;
            public double velocityX;
            public double velocityY;
            public double velocityZ;
            public double rudderPos;
            public double elevatorPos;
            public double aileronPos;
        };

        /// <summary>
        /// Only the vertical velocity component, 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct movementUpdateStructFFX
        {
            public double velocityY;
        };

        /// <summary>
        /// Three 256-character buffers, 768 bytes. The same field names are only 64 characters wide
        /// in aiDataStruct, so copying between the two can truncate.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct nameStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string atcId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string atcAirline;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string flightNumber;
        };

        /// <summary>
        /// Altitude precedes latitude and longitude here, unlike the other position structs, so
        /// values must be assigned by name and not by assumed order. Eight doubles make 64 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct setPositionStruct
        {
            public double altitude;
            public double latitude;
            public double longitude;
            public double pitch;
            public double bank;
            public double heading;
            public double ias;
            public double vs;
        };

        /// <summary>
        /// A bool field marshals by default as a 4-byte Win32 BOOL, so this struct is 4 bytes, not
        /// 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct smokeStruct
        {
            public bool smokeEnable;
        };

        /// <summary>
        /// Control-surface and percentage doubles come first, then the throttle, combustion and
        /// prop groups and two Int64 switches, with gearHandlePos last. 23 eight-byte fields make
        /// 184 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct systemsStruct
        {
            public double rudderPos;
            public double elevatorPos;
            public double aileronPos;
            public double spoilerPos;
            public double tailhookPerc;
            public double canopyPerc;
            public double wingFoldRightPerc;
            public double wingFoldLeftPerc;

            public Int64 throttlePos_1;
            public Int64 throttlePos_2;
            public Int64 throttlePos_3;
            public Int64 throttlePos_4;

            public Int64 combustion_1;
            public Int64 combustion_2;
            public Int64 combustion_3;
            public Int64 combustion_4;

            public Int64 propPos_1;
            public Int64 propPos_2;
            public Int64 propPos_3;
            public Int64 propPos_4;

            public Int64 flapsHandleIndex;
            public Int64 smoke;
            public double gearHandlePos;
        }

        /// <summary>
        /// Follows systemsStruct's order but drops spoilerPos, tailhookPerc and both wing-fold
        /// fields. 19 eight-byte fields make 152 bytes, so the two structs cannot share one buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct systemsStructFsxHelicopter
        {
            public double rudderPos;
            public double elevatorPos;
            public double aileronPos;
            public double canopyPerc;

            public Int64 throttlePos_1;
            public Int64 throttlePos_2;
            public Int64 throttlePos_3;
            public Int64 throttlePos_4;

            public Int64 combustion_1;
            public Int64 combustion_2;
            public Int64 combustion_3;
            public Int64 combustion_4;

            public Int64 propPos_1;
            public Int64 propPos_2;
            public Int64 propPos_3;
            public Int64 propPos_4;

            public Int64 flapsHandleIndex;
            public Int64 smoke;
            public double gearHandlePos;
        };

        /// <summary>
        /// Uses 32-bit ints, unlike the 64-bit integers elsewhere, so the four fields make 16
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct timeStruct
        {
            public int time;
            public int dayOfYear;
            public int year;
            public int offset;
        };

        /// <summary>
        /// One 256-character text buffer, laid out the same as menuStruct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct weatherStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string text;
        };

        /// <summary>
        /// Six doubles followed by the Int64 onGround flag, 56 bytes per record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct wpRecordingStruct
        {

            public double latitude;
            public double longitude;
            public double altitude;
            public double heading;
            public double speed;
            public double throttle;
            public Int64 onGround;
        };

        #endregion
    }
}
