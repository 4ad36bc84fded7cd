/*
 * Reply shapes for the app version check and for the code and message of each error a reply lists
 * in Errors.
 */
namespace SYDALIXShared.Models
{
    public class EntropyVersionResponseModel:ResponseModel
    {
        public EntropyVersion EntropyVersion { get; set; }
    }

    public class EntropyVersion
    {
        public string MobileAppVersion { get; set; }
        public string MinCompSourceAppVersion { get; set; }
            
    }

    public class ErrorsModel
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
