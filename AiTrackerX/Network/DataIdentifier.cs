namespace AiTrackerX.Network
{
    public enum DataIdentifier
    {
        Message, //System Message
        Confirmation,
        RequestWeather, //Client Request
        WeatherSet, //Answer
        RequestTime, //Client Request
        TimeSet, //Answer
        AcPosition, //Our Aircraft Data
        AcCrash, //When we crash/reset
        LogIn, //Login Request
        LogInConfirm, //Login Confirmation
        LogOut,
        ServerShutdown, //Server Message
        Reload, //Client Request
        SetObserver, //Server Message
        RequestAircraftShare, //Client Request
        AcceptAircraftShare, //Server Repsonse
        DenyAircraftShare, //Server Response
        EndAircraftShare, //Server Response
        /// <summary>
        /// Asks other clients to send their data.
        /// </summary>
        RequestWeightSync, //The Client requests other clients to send data
        /// <summary>
        /// No comment in the protocol list gives the meaning of the remaining values; their
        /// position sets the numeric value, so reordering changes what is sent.
        /// </summary>
        IHaveControl,
        SimVar, //Contains User Data
        KeyEvent,
        AxisEvent,
        Null,
    }
}
