/*
 * Maps the EventTypes SQLite table: a key and display name per row, scoped by user and customer
 * licence, with UserName compared case-insensitively (NOCASE).
 */
using SQLite;

namespace SYDALIXShared
{
    [Table("EventTypes")]
    public class EventTypes
    {
        [MaxLength(200)]
        public string Key { get; set; }
        [MaxLength(500)]
        public string Name { get; set; }
        [MaxLength(200)]
        [Collation("NOCASE")]
        public string UserName { get; set; }
        [MaxLength(200)]
        public string CustomerLicenseId { get; set; }
    }
}
