/*
 * Location tree shapes: each node nests its children in SubLocations, to whatever depth the reply
 * has.
 */
using System;

namespace SYDALIXShared.Models
{
    public class LocationResponseModel : ResponseModel
    {
        public LocationsDetailAPI[] Locations { get; set; }
    }

    public class LocationsDetailAPI
    {
        public LocationsDetailAPI[] SubLocations { get; set; }
        public int ParentId { get; set; }
        public string Type { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The setter is internal, so Json.NET by default leaves Level at 0 when reading a reply.
        /// </summary>
        public int Level { get; internal set; }
    }

    public class SubLocationsModel
    {
        public SubLocationsModel[] SubLocations { get; set; }
        public int ParentId { get; set; }
        public string Type { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

}
