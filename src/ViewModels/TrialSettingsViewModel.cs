/*
 * Trial period settings and status for display and editing: start and end dates, the active flag,
 * who last updated them and when, plus days remaining, an expiry flag and a status text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Vech_API.ViewModels
{
    public class TrialSettingsViewModel
    {
        public DateTime TrialStartDate { get; set; }

        [Required(ErrorMessage = "Trial End Date is required.")]
        public DateTime TrialEndDate { get; set; }

        public bool IsTrialActive { get; set; }
        public DateTime LastUpdatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public int DaysRemaining { get; set; }
        public bool IsExpired { get; set; }
        public string TrialStatus { get; set; }
    }
}
