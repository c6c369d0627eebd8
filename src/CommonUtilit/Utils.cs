/*
 * Static properties that one page sets and a later page reads, shared by the whole app for as long
 * as it runs. Nothing here clears them, so each keeps the last value written until a page
 * overwrites it. A read before any write gets null, false or the type's default.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JalsaVan.Models;

namespace JalsaVan.CommonUtilit
{
    /// <summary>What one page hands to the next outside the navigation parameters.</summary>
    public static class Utils
    {
        /// <summary>The largest claim amount whose documents the member uploads in the app.</summary>
        public static double limitAmount { get; } = 50000;

        public static BankName BankDetails { get; set; }
        public static BankBranch BankBranchDetails { get; set; }
        public static BillingDetails BillingDetails { get; set; }
        public static string ClaimNo { get; set; }
        public static string ClaimType { get; set; }
        public static string TrackClaimNo { get; set; }
        public static DependentDetail DependentDetails { get; set; }
        public static NaturalDependent NaturalDependentDetails { get; set; }
        public static ParentDependent ParentDependentDetails { get; set; }
        /// <summary>
        /// Assigning a new collection here raises no change notice, since the property is static
        /// and plain; only adding to or removing from the same collection updates views bound to
        /// it.
        /// </summary>
        public static ObservableCollection<Document> DocumentFinalList { get; set; }
        public static bool IsDefaultClaimFormUploaded { get; set; }
        public static bool isTopUpSelected { get; set; }
        public static bool isVerified { get; set; }
        public static bool IsVisited { get; set; }
        public static List<TrackClaimCardResponseDetail> lstTrackClaimCardResponseDetail { get; set; }
        public static Member MemberDetails { get; set; }
        public static string NotificationCounts { get; set; }
        public static string SystemMessage { get; set; }
        public static string SystemTitle { get; set; }
    }
}
