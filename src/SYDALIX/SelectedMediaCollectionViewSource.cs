using System.Collections.Generic;
using SYDALIXShared;

namespace SYDALIX
{
    /// <summary>
    /// The pictures picked for the incident, in the order they were added. Nothing is removed
    /// here; the screen's upload queue removes each item once it is sent.
    /// </summary>
    public class SelectedMediaCollectionViewSource
    {
        public List<CustomMedia> items = new List<CustomMedia>();

        public void AddImage(ImageData image)
        {
            items.Add(new CustomMedia() { Data = image });
        }
    }
}
