/*
 * Names the content formats a service request can declare.
 */
namespace SYDALIXShared.Services
{
    public enum eContentType
    {
        JSON,
        XML,
        TEXT,
        FORMDATA
    }
}
