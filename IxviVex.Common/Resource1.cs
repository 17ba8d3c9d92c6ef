namespace IxviVex
{
    // The Resource1 resource class that ActClass_Numbering (001, built here) reads; no .resx was in the tree.
    // Its one key holds the revision alphabet that 003's copy of ActClass_Numbering writes as a literal (AlphaNumeric).
    internal class Resource1
    {
        internal static string ActClass_Numbering_strAlpha
        {
            get { return "ABCDEFGHIJKLMNOPQRSTUVWXYZ01234567890"; }
        }
    }
}
