/*
 * Event type list from the event types reply, each entry a Key and Name pair.
 */
using System.Collections.Generic;

namespace SYDALIXShared.Models
{
    public class HomeIncidenceDetailsModel
    {
        public string Key { get; set; }

        public string Name { get; set; }
    }

    public class HomeIncidenceResponseModel : ResponseModel
    {
        public List<HomeIncidenceDetailsModel>  EventTypes { get; set; }
    }
    

}
