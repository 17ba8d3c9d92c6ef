namespace IxviVex
{
    /// <summary> A non FS data item. </summary>
    public class ActClass_Outlook_EmbeddedItem
    {
        /// <summary> The filename of non FS Data. </summary>
        ///
        /// <value> A string containing the filename of non FS Data. </value>
        public string Filename { get; set; }

        /// <summary> The content id. </summary>
        ///
        /// <value> A ID of the non FS Data. </value>
        public string ContentId { get; set; }
    }
}
