/*
 * Maps rows of the Tbl_TouchIdDetails table: user name compared without case, licence id, the
 * IsTouchEnabled flag and EnableDateTime, with no primary key declared.
 */
using SQLite;
using System;

namespace SYDALIXShared
{
    [Table("Tbl_TouchIdDetails")]
    public class TouchId
    {
        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(100), Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }

        public bool IsTouchEnabled { get; set; }

        public DateTime EnableDateTime { get; set; }
    }
}
