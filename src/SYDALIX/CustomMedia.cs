using System;
using SYDALIXShared;

namespace SYDALIX
{
    /// <summary>
    /// One picture queued for upload with the incident.
    /// </summary>
    public class CustomMedia
    {
        public ImageData Data { get; set; }

        /// <summary>
        /// The data is already in memory, so the callback runs at once, before this returns.
        /// </summary>
        public void FetchData(Action<ImageData> completion)
        {
            completion(Data);
        }
    }
}
