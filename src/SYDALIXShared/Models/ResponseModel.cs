/*
 * Result type, message and error list that reply models inherit.
 */
namespace SYDALIXShared.Models
{
    public class ResponseModel
    {
        public string ResultType { get; set; }
        public string Message { get; set; }
        public ErrorsModel[] Errors { get; set; }
    }
}
