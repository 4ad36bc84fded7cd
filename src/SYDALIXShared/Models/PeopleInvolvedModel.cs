/*
 * List of full names sent as an incident's PeopleInvolved.
 */
using System.Collections.Generic;

namespace SYDALIXShared.Models
{
    public class OutOrgStructureModel
    {
        public string FullName { get; set; }
    }

    public class PeopleInvolvedModel
    {
        public List<OutOrgStructureModel> OutOrgStructure { get; set; }
    }
}
