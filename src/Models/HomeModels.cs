using System.Collections.Generic;
using Prism.Events;

namespace JalsaVan.Models
{
    /// <summary>Raised when the server refuses the session's card or token.</summary>
    public class AutoLogout : PubSubEvent
    {
    }

    public class Notification
    {
        public string MessageDesc { get; set; }
        public string SMSsenddate { get; set; }
    }

    public class NotificationResponse
    {
        public List<Notification> NotificationList { get; set; }
    }

    public class MobileVersion
    {
        public string VersionName { get; set; }
    }

    /// <summary>The app version published on the server (AppUpdate).</summary>
    public class AppUpdateResponse
    {
        public List<MobileVersion> MobileVersion { get; set; }
    }

    public class FirstTimeUser
    {
        public bool PasswordChanged { get; set; }
    }

    public class SystemdownData
    {
        public string IsScheduled { get; set; }
        public string Title { get; set; }
        public string msg { get; set; }
    }

    public class SystemdownResponse
    {
        public SystemdownData Data { get; set; }
    }

    public class IntimationFlag
    {
        public int Flag { get; set; }
    }

    /// <summary>Whether the member may intimate a claim (CheckClaim).</summary>
    public class ClaimIntimationResponse
    {
        public List<IntimationFlag> IntimationFlag { get; set; }
    }
}
