/*
 * Reads and writes Windows .lnk shortcut files through the Windows Script Host shell COM object.
 */
using System.IO;
using IWshRuntimeLibrary;

namespace ShortcutTools
{
    class ShortcutHelper
    {

        public static string GetShortcutTarget(string shortcutFilename)
        {
            var shell       = new WshShell();
            // CreateShortcut loads an existing shortcut's properties; nothing is saved when only
            // reading.
            var shortcut    = (IWshShortcut)shell.CreateShortcut(shortcutFilename);
            var targetpath  = shortcut.TargetPath;

            return targetpath;
        }

        public static string CreateShortcutFile(string pathToExe, string pathToShortcut)
        {

            var shell           = new WshShell();
            var shortcut        = (IWshShortcut)shell.CreateShortcut(pathToShortcut);
            shortcut.TargetPath = pathToExe;
            shortcut.WindowStyle = 1;
            // The target starts in its own folder.
            shortcut.WorkingDirectory = Path.GetDirectoryName(pathToExe);
            shortcut.Description = "";
            shortcut.Arguments = "";
            shortcut.Save();

            // Returns the full path of the saved shortcut.
            return shortcut.FullName;
        }
    }
}
