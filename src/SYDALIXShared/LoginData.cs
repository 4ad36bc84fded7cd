/*
 * Maps the LoginData SQLite table holding a user's status, default language, time-zone offset,
 * version and instance name. No property is marked as a primary key, and UserName compares
 * case-insensitively.
 */
using SQLite;

namespace SYDALIXShared
{
    [Table("LoginData")]
    public class LoginData
    {
        [MaxLength(200)]
        [Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(100)]
        public string CustomerLicenseId { get; set; }

        [MaxLength(50)]
        public string Status { get; set; }

        [MaxLength(50)]
        public string DefaultLanguage { get; set; }

        [MaxLength(100)]
        public string TimezoneOffset { get; set; }

        [MaxLength(100)]
        public string EntropyVersion { get; set; }

        [MaxLength(100)]
        public string EntropyInstanceName { get; set; }

    }
}
