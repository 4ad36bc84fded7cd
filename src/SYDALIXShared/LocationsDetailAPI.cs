using System;
using System.Collections.Generic;

namespace SYDALIXShared
{
   public  class LocationsDetailAPI
    {
        /// <summary>
        /// Read-only with no initializer or constructor, so this stays null unless a deserializer
        /// fills it.
        /// </summary>
        public IList<LocationsDetailAPI> SubLocations { get; }
        public int ParentId { get; set; }
        public string Type { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
    }
}
