/*
 * Holds username, password and reply-to address. Construction sets the storage filename first and
 * then loads saved values.
 */
using IxviVex;
using Act.Framework;

namespace IxviVex
{
    public partial class SMS4Web_Settings
        {
        public string Username { get; set; }
        public string Password { get; set; }
        public string ReplyTo { get; set; }

        public SMS4Web_Settings()
        {
            SetFilename();
            Load();
        }
    }
}
