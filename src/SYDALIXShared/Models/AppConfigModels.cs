/*
 * Reply of the config endpoint, whose only extra field is a session expiry number.
 */
namespace SYDALIXShared.Models
{
    public class ConfigResponseModel : ResponseModel
    {
        public SessionExpireModel SessionExpire { get; set; }
    }

    public class SessionExpireModel
    {
        public long AppSessionExpireTime { get; set; }
    }
}
