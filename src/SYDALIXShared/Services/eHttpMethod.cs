/*
 * Names the HTTP verbs a service request can use.
 */
namespace SYDALIXShared.Services
{
    public enum eHttpMethod
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
