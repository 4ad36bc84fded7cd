using System;
using System.Collections.Generic;

namespace SYDALIXShared
{
   public  class LocationsDetailAPI
    {
        /// <summary>
        /// Set by the deserializer from the response's nested locations.
        /// </summary>
        public IList<LocationsDetailAPI> SubLocations { get; set; }
        public int ParentId { get; set; }
        public string Type { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
    }
}
