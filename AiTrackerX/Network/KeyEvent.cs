/*
 * Pairs an event id string with a MainDialog.EVENTS value and a setter flag; the constructor
 * leaves lastTriggered at its default value.
 */
using System;

namespace AiTrackerX.Network
{
    public class KeyEvent
    {
        public string eventId;
        public bool isSetter;
        public MainDialog.EVENTS boundEventId;
        public DateTime lastTriggered;

        public KeyEvent(string eventId, bool isSetter, MainDialog.EVENTS boundEventId)
        {
            this.eventId = eventId;
            this.isSetter = isSetter;
            this.boundEventId = boundEventId;
        }
    }
}
