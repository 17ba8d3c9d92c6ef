// The images of IxviVex.Properties.Resources that 003's forms and tool-bar button show: no image ships, so each is a
// blank placeholder of its size.
using System.Drawing;

namespace IxviVex.Properties
{
    internal partial class Resources
    {
        private static Bitmap Blank(int size) { return new Bitmap(size, size); }

        internal static Bitmap PrinoLio__Logo32 { get { return Blank(32); } }
        internal static Bitmap prinolio_28 { get { return Blank(28); } }
        internal static Bitmap prinolio_logo_100 { get { return Blank(100); } }
        internal static Bitmap Open { get { return Blank(16); } }
        internal static Bitmap OpenFile { get { return Blank(16); } }
        internal static Bitmap Save { get { return Blank(16); } }
        internal static Bitmap add { get { return Blank(16); } }
        internal static Bitmap remove { get { return Blank(16); } }
        internal static Bitmap application_add { get { return Blank(16); } }
        internal static Bitmap application_next { get { return Blank(16); } }
        internal static Bitmap application_remove { get { return Blank(16); } }
        internal static Bitmap clock { get { return Blank(16); } }
        internal static Bitmap notes_edit { get { return Blank(16); } }
        internal static Bitmap page { get { return Blank(16); } }
        internal static Bitmap play { get { return Blank(16); } }
        internal static Bitmap process { get { return Blank(16); } }
        internal static Bitmap stop { get { return Blank(16); } }
    }
}
