/*
 * Plain record of one client's endpoint, name, id, last pong time and dontExpire flag.
 */
using System;
using System.Net;

namespace AiTrackerX.Network
{
    public class ClientData
    {
        public EndPoint endPoint;
        public string name;
        public DateTime lastPong;
        public int id;
        public bool dontExpire;
    }
}
