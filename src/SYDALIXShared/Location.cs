using SYDALIXShared;

namespace LocationViewCell
{
    /// <summary>
    /// One row of the flattened location tree, as the location lists show it and as it is cached
    /// in LocationData as JSON. It carries the fields of LocationFilterAPI (Id, ParentId, Name,
    /// Type, Level); Level is the number CombineHierarchyItems gives the row, and sets its indent.
    /// </summary>
    public class Location : LocationFilterAPI
    {
    }
}
