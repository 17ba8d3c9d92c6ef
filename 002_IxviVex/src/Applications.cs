/*
 * Hands URLs and file paths to the operating system so they open in their default handler,
 * removing a leading prefix from file paths first.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace IxviVex {
    public static class Applications {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenWebPage_InDefaultBrowser(string _Url) {
            System.Diagnostics.Process.Start(_Url);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenFile_WithDefaultApplication(string _Filename) {
            // The prefix test runs on a lowercased copy, so it matches any letter case, while the
            // original path is what is kept and opened.
            if (StartsWithText(_Filename.ToLower(), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14774))) {
                // On a match, the first seven characters are dropped whatever the prefix's length.
                _Filename = _Filename.Substring(7);
            }
            System.Diagnostics.Process.Start(_Filename);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(string text, string prefix) {
            return text.StartsWith(prefix);
        }
    }
}
