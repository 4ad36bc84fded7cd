/*
 * Incident details reduced to a single integer Id.
 */
namespace SYDALIXShared
{
    public class IncidentDetailsModel
    {
        public int Id { get; set; }
    }
}
