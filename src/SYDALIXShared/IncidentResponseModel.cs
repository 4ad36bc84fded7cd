/*
 * Adds the details of one incident to the members of ResponseModel.
 */
using SYDALIXShared.Models;

namespace SYDALIXShared
{
    public class IncidentResponseModel: ResponseModel
    {
        public IncidentDetailsModel IncidentDetails { get; set; }
    }
}
