/*
 * Licence details for one audit file: licence number, user, company, dates and issuer.
 */
using System;

namespace Torbeto.Domain.Cryptography
{
    public class FileLicenceView
    {
        public string LicenseNo { get; set; }
        public string UserUID { get; set; }
        public string AdtFileName { get; set; }
        public string AdtCmpName { get; set; }
        public string AdtCmpCode { get; set; }
        /// <summary>
        /// AdtYear is a full DateTime, not a year number.
        /// </summary>
        public DateTime AdtYear { get; set; }
        public DateTime DateOfIssue { get; set; }
        /// <summary>
        /// ValidUntil and DateOfIssue are non-nullable, so unset values default to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ValidUntil { get; set; }
        public string CreatedBy { get; set; }
        public string ClientCompanyName { get; set; }
    }
}
