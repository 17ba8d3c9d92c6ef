// Stand-in for the Act! SDK: the user interface's string resources that the plug-ins format with.
namespace Act.UI.Core.Resources
{
    public static partial class Strings
    {
        /// <summary>A country with its dialling code: {0} name, {1} code.</summary>
        public static string COUNTRY { get { return "{0} ({1})"; } }
    }
}
