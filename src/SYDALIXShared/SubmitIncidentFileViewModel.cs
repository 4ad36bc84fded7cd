namespace SYDALIXShared
{
    /// <summary>
    /// Metadata for one incident file upload.
    /// </summary>
    public class SubmitIncidentFileViewModel
    {
        #region "Properties"
        public int IncidentId { get; set; }
        public string ContentType { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Which will be passed to service as MultiPart file
        /// </summary>
        public string FilePath { get; set; }
        public bool IsEntropyUpdate { get; set; }
        #endregion

    }
}
