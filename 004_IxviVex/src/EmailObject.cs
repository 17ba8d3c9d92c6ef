using System.Runtime.CompilerServices;

namespace IxviVex
{
    /// <summary>
    /// Email
    /// </summary>
    public class EmailObject
    {
        /// <summary>
        /// To
        /// </summary>
        public string To { get; set; }
        /// <summary>
        /// Subject
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// BodyText
        /// </summary>
        public string BodyText { get; set; }
    }
}
