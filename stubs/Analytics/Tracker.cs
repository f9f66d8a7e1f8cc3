// Stands in for the analytics service: each event, screen and session end is kept in Events, in
// order, and printed.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public static class Tracker
    {
        public static readonly List<string> Events = new List<string>();

        public static void LogEvent(string category, string action, string label, long value)
        {
            Record("event " + category + "/" + action + "/" + label + "/" + value);
        }

        public static void LogScreen(string screen_name)
        {
            Record("screen " + screen_name);
        }

        public static void StopSession()
        {
            Record("session end");
        }

        private static void Record(string hit)
        {
            Events.Add(hit);
            Debug.Log("Analytics: " + hit);
        }
    }
}
