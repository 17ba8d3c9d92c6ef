// Stand-in for the Act! SDK: preference value kinds that the plug-ins pass on. Called members only.
namespace Act.Framework.Preferences.Enums
{
    /// <summary>Whether and how a history is written for a sent e-mail (the plug-ins only pass it on).</summary>
    public enum EmailCreateHistoryType
    {
    }
}
