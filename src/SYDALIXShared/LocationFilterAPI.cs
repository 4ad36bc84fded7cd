/*
 * Flat location entry, built empty or from a LocationsDetailAPI without its sub-locations.
 */
using System;

namespace SYDALIXShared
{
   public class LocationFilterAPI
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public int Level { get; set; }
        public int ParentId { get; set; }

        public LocationFilterAPI() { }
        /// <summary>
        /// Copies four fields; Level is not copied and stays 0.
        /// </summary>
        public LocationFilterAPI(LocationsDetailAPI location)
        {
            ParentId = location.ParentId;
            Type = location.Type;
            Id = location.Id;
            Name = location.Name;
        }
    }
}
