// Stand-in for the obfuscator's runtime: its string tables and helper calls.
// The hidden texts stay hidden: each accessor returns the marker "S" followed by the number it is given
// (or the string it is given, unchanged). Nothing here decodes or guesses a text.
using System;

namespace HiddenStrings
{
    /// <summary>The one rule behind every table accessor below.</summary>
    public static class Marker
    {
        public static string For(int id) { return "S" + id.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}

namespace eibMRcQ0Ks0IoRspGg
{
    public static class e4C95TCrIaf4yGe7oL
    {
        public static string e6ehhpDAp(int id) { return HiddenStrings.Marker.For(id); }

        /// <summary>
        /// The obfuscator's opaque predicate; it hides no text. It returns the value under which the
        /// guarded original body runs: the plug-ins guard with <c>if (ePeOpZXsx(n)) { body }</c>, except
        /// at 492 (<c>if (!ePeOpZXsx(492)) { body }</c>) and 668 (<c>if (ePeOpZXsx(668)) return;</c>).
        /// </summary>
        public static bool ePeOpZXsx(int id) { return id != 492 && id != 668; }
    }
}

namespace StringTable
{
    public static class StringTable
    {
        public static string WBPbIhuf66(int id) { return HiddenStrings.Marker.For(id); }
        public static string Get(int id) { return HiddenStrings.Marker.For(id); }
        public static string GetString(int id) { return HiddenStrings.Marker.For(id); }
    }
}

namespace NpjBrfBvflTis5LpTjx
{
    public static class StringTable
    {
        public static string WBPbIhuf66(int id) { return HiddenStrings.Marker.For(id); }
        public static string Get(int id) { return HiddenStrings.Marker.For(id); }
    }
}

namespace StringDecoder
{
    public static class Strings
    {
        public static string FJXR3KWvpK(int id) { return HiddenStrings.Marker.For(id); }
        public static string Decode(int id) { return HiddenStrings.Marker.For(id); }
        public static string Get(int id) { return HiddenStrings.Marker.For(id); }
    }
}

namespace StringResources
{
    public static class Strings
    {
        public static string FJXR3KWvpK(int id) { return HiddenStrings.Marker.For(id); }
    }
}

/// <summary>Takes an obfuscated literal and hands it back unchanged.</summary>
public static class hTVh21uz5PlPpS
{
    public static string pHb7FggC7ib(string text) { return text; }
}

namespace eEdvgf6XKrmfh1NhoF
{
    public static class eLNmbREKuKZVsxyEUa
    {
        /// <summary>The obfuscator's start-up call; it does nothing here.</summary>
        public static void Ni7I4RyzlR3Ol() { }
    }
}

namespace HiddenStrings
{
    /// <summary>
    /// The obfuscator's per-instance start-up calls, reached with <c>using static HiddenStrings.ObfuscatorRuntime;</c>.
    /// They do nothing here.
    /// </summary>
    public static class ObfuscatorRuntime
    {
        public static void InitializeBase(object instance) { }
        public static void InitializeInstance(object instance) { }
        public static void wmaLSt03RJ9sBhnC6ZE(object instance) { }
        public static void uLpXsDBkBnPExYnA7uZ(object instance) { }
    }
}

namespace IxviVex
{
    /// <summary>The hooks library's decryptor of its encrypted literals: the text is handed back unchanged.</summary>
    public static class Cryptor
    {
        public static string Decrypt(string text) { return text; }
    }
}
