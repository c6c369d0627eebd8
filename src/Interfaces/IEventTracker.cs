/*
 * Sends an event by id, alone, with one named value, or with several named values.
 */
using System.Collections.Generic;

namespace JalsaVan.Interfaces
{
    public interface IEventTracker
    {
        void SendEvent(string eventId);
        void SendEvent(string eventId, string paramName, string value);
        void SendEvent(string eventId, IDictionary<string, string> parameters);
    }
}
