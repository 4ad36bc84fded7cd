/*
 * Latitude and longitude as decimal values, carried by an incident in its GeoData.
 */
namespace SYDALIXShared.Models
{
    public class GeoDataModel
    {
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }

}
