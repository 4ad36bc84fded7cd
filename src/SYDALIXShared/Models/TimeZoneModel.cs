/*
 * Pairs a time zone id with its base UTC offset, both kept as strings.
 */
namespace SYDALIXShared.Models
{
    public class TimeZoneModel
    {
        public string BaseUtcOffset { get; set; }
        public string TimeZoneId { get; set; }
    }
}
