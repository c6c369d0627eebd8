/*
 * Android IEventTracker whose two shorter SendEvent overloads forward to the dictionary overload;
 * that overload has an empty body, so no event leaves this class.
 */
using Android.OS;
using JalsaVan;
using JalsaVan.Interfaces;
using Java.Util;
using System.Collections.Generic;

namespace JalsaVan.Droid.Renderers
{
    public class EventTrackerDroid : IEventTracker
    {
        public void SendEvent(string eventId)
        {
            SendEvent(eventId, null);
        }

        public void SendEvent(string eventId, string paramName, string value)
        {
            // Wraps the single pair in a new dictionary; a null paramName makes the collection
            // initializer throw ArgumentNullException before anything is forwarded.
            SendEvent(eventId, new Dictionary<string, string>
            {
                { paramName, value }
            });
        }

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
        }
    }
}
