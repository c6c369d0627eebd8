/*
 * Keeps each login and claim value as a string in MAUI Preferences, keyed by the property's own
 * name; PolicyCount is the only number.
 */
using Microsoft.Maui.Storage;

namespace JalsaVan.Helpers
{
    /// <summary>
    /// The logged-in member and the claim being worked on, kept in Preferences so that a
    /// remembered login survives a restart.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Each key comes from the property's name through CallerMemberName. Renaming a property
        /// therefore starts a new, empty key and leaves the stored value behind under the old one.
        /// </summary>
        public static string LoginPreference { get => Get(); set => Set(value); }
        public static string AuthToken { get => Get(); set => Set(value); }
        public static string CardId { get => Get(); set => Set(value); }
        public static string UserID { get => Get(); set => Set(value); }
        public static string Type { get => Get(); set => Set(value); }
        public static string CorporateGroupID { get => Get(); set => Set(value); }
        public static string EmployeeNo { get => Get(); set => Set(value); }
        public static string PolicyInfoId { get => Get(); set => Set(value); }
        public static string PolicyNo { get => Get(); set => Set(value); }
        public static string ProposerName { get => Get(); set => Set(value); }
        public static string ProductName { get => Get(); set => Set(value); }
        public static string MemberName { get => Get(); set => Set(value); }
        public static string ClaimInfoId { get => Get(); set => Set(value); }
        public static string DCNNumber { get => Get(); set => Set(value); }
        public static string LobCode { get => Get(); set => Set(value); }

        public static int PolicyCount
        {
            // Reads 0 when nothing has been stored yet.
            get => Preferences.Default.Get(nameof(PolicyCount), 0);
            set => Preferences.Default.Set(nameof(PolicyCount), value);
        }

        /// <summary>
        /// Answers an empty string, not null, for a key that was never written.
        /// </summary>
        static string Get([System.Runtime.CompilerServices.CallerMemberName] string key = null)
            => Preferences.Default.Get(key, string.Empty);

        /// <summary>
        /// Stores null as an empty string, so after writing null the getter gives "" and cannot
        /// tell the two cases apart.
        /// </summary>
        static void Set(string value, [System.Runtime.CompilerServices.CallerMemberName] string key = null)
            => Preferences.Default.Set(key, value ?? string.Empty);
    }
}
