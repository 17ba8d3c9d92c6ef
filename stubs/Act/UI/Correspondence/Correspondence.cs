// Stand-in for the Act! SDK: the word processor's mail merge, as the plug-ins name it. The host has no word
// processor (UICorrespondenceManager hands out none). Called members only.
using Act.Framework.Contacts;

namespace Act.UI.Correspondence
{
    /// <summary>Where a merge goes.</summary>
    public enum OutputType { PrintOutput = 0 }

    /// <summary>The kind of template of a merge.</summary>
    public enum PredefinedWordProcessorFilesTypes { Custom = 4 }

    /// <summary>What to merge: the contacts, the template and where the result goes.</summary>
    public partial class MailMergeInfoBase
    {
        // Set by name (reflection) by the plug-ins.
        public OutputType Output;

        public ContactList MergeContacts { get; set; }
        public PredefinedWordProcessorFilesTypes TemplateType { get; set; }
        public string MergeTemplate { get; set; }
    }

    /// <summary>The word processor's merge manager.</summary>
    public interface IWordProcessorManager
    {
        void CreateMergeDocument(MailMergeInfoBase info);
    }
}
