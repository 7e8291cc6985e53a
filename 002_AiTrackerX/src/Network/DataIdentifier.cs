/*
 * Names the kinds of data identified in network traffic, as an enum whose values are numbered
 * implicitly from zero in declaration order.
 */
using LockheedMartin.Prepar3D.SimConnect;
using AiTrackerX.AiPlanes;
using System.Net.Sockets;

namespace AiTrackerX.Network
{
    public enum DataIdentifier
    {
        /// <summary>
        /// Message is 0 and each later member is one higher, so Null is 23; inserting or reordering
        /// members renumbers every member after it.
        /// </summary>
        Message,
        Confirmation,
        RequestWeather,
        WeatherSet,
        RequestTime,
        TimeSet,
        AcPosition,
        AcCrash,
        LogIn,
        LogInConfirm,
        LogOut,
        ServerShutdown,
        Reload,
        SetObserver,
        RequestAircraftShare,
        AcceptAircraftShare,
        DenyAircraftShare,
        EndAircraftShare,
        RequestWeightSync,
        IHaveControl,
        SimVar,
        KeyEvent,
        AxisEvent,
        Null,
    }
}
