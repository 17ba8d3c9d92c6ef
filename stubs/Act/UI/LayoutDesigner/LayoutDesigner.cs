// Stand-in for the Act! SDK: the layout designer's kinds of layouts and the layout files. Called members only.
namespace Act.UI.LayoutDesigner
{
    /// <summary>The kind of view a layout is for. The plug-ins name the kinds two ways; both sets are here.</summary>
    public enum LayoutType
    {
        Unknown = 0, Contact = 1, Companies = 2, Company = 3, Contacts = 4,
        Undefined = Unknown, ConceptLayout = 5, ContactLayout = 6, AssociationLayout = 7, OrganisationLayout = 8,
    }

    /// <summary>A layout file of a kind of view.</summary>
    public partial struct LayoutFileInfo
    {
        public string layoutName;
        public LayoutType layoutType;
    }
}
