namespace SYDALIX
{
    /// <summary>
    /// Type of the incident screen's Peopleinvolvedlistitems field, which nothing fills or reads;
    /// the people involved are shown through RecyclerAdapter.
    /// </summary>
    public class PeopleInvolvedCollectionViewSource<T>
    {
    }
}
