/*
 * Sends log text to a log file, a separate error file, two in-memory StringBuilders and,
 * optionally, the console, with all state held in static members of one class. SetFilename builds
 * the log path, the error path and two search patterns from one name. StartLogging needs a
 * filename to be known, because it opens the main writer on Filename and replaces both buffers.
 * Write and WriteLine send formatted text to the file and buffer but raw text to the console, and
 * pass errors to WriteError, which opens the error file the first time it is needed. EndLogging
 * closes both writers and can delete older files that match the patterns.
 */
using System;
using System.IO;
using System.Text;

namespace IxviVex
{
    public static class Logging
    {
        static Logging()
        {
            // Sets the starting state: no writers are open, console output is off, timestamps are
            // on by default and both buffers are enabled. CurrentLog and ErrorLog stay null until
            // StartLogging, so the Write methods called before it can reach only the console.
            eEdvgf6XKrmfh1NhoF.eLNmbREKuKZVsxyEUa.Ni7I4RyzlR3Ol();
            wtr = null;
            wtrError = null;
            WriteToConsole = false;
            DefaultIncludeTimestamp = true;
            storeCurrentLog = true;
            storeErrorLog = true;
            isNewFile = null;
            isLogging = false;
        }

        /// <summary>
        /// Only SetFilename assigns this. StartLogging called without a name reuses the last value,
        /// so SetFilename must have run before it.
        /// </summary>
        public static string Filename { get; private set; }
        /// <summary>
        /// Stays null until SetFilename runs. While it is null, RemoveLogFiles returns at once for
        /// the main log.
        /// </summary>
        private static string FilenameTemplate { get; set; }

        private static string ErrorFilename { get; set; }
        private static string ErrorFilenameTemplate { get; set; }

        public static bool WriteToConsole { get; set; }
        /// <summary>
        /// A null value counts as false in formatText, so timestamps are then left out.
        /// </summary>
        public static bool? DefaultIncludeTimestamp { get; set; }
        /// <summary>
        /// This flag and storeErrorLog only control the in-memory appends. File and console output
        /// do not depend on them.
        /// </summary>
        public static bool storeCurrentLog { get; set; }
        public static bool storeErrorLog { get; set; }

        public static StringBuilder CurrentLog { get; set; }
        public static StringBuilder ErrorLog { get; set; }

        /// <summary>
        /// Gets the error information formatted as HTML with line breaks etc
        /// </summary>
        /// <value>The error as HTML.</value>
        public static string ErrorAsHTML
        {
            get
            {
                // An empty string is returned both before StartLogging (buffer null) and when no
                // error has been recorded.
                if (ErrorLog == null || ErrorLog.Length <= 0)
                {
                    return "";
                }

                // Wraps the whole error text in a fixed prefix and suffix, and replaces every
                // occurrence of one fixed substring with another.
                return eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14426) + ErrorLog.ToString().Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14454), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14462)) + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14474);
            }
        }

        public static bool hasErrors
        {
            get
            {
                // Becomes true only after StartLogging has created ErrorLog and at least one error
                // line has been appended.
                return ErrorLog != null && ErrorLog.Length > 0;
            }
        }

        /// <summary>
        /// True if the log file specified did not have any content yet
        /// </summary>
        public static bool? isNewFile { get; set; }

        /// <summary>
        /// Is this currently logging to a file
        /// </summary>
        public static bool isLogging { get; set; }

        public static void SetFilename(string filename, bool DailyLogFiles = false, bool addTimestamp = true)
        {
            string name = Path.GetFileNameWithoutExtension(filename);
            string extension = Path.GetExtension(filename);
            string directory = Path.GetDirectoryName(Path.GetFullPath(filename));

            // make sure the directory exists
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // check whether to use daily log files
            string stamp;
            // There are three stamp choices: none, a time-based stamp taken once in this call, or
            // a stamp in a second, daily format. Both stamps use the time at the moment of this
            // call.
            if (!addTimestamp)
            {
                stamp = string.Empty;
            }
            else if (!DailyLogFiles)
            {
                stamp = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14506) + DateTime.Now.ToString(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14512));
            }
            else
            {
                stamp = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14550) + DateTime.Now.ToString(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14556));
            }

            // The template leaves out the stamp, so it does not depend on the time of this call.
            // CleanupLogFiles passes it to GetFiles as a search pattern.
            FilenameTemplate = name + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14574) + extension;

            Filename = directory + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14580) + name + stamp + extension;
            ErrorFilenameTemplate = name + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14586);

            // The error path uses the same directory, name and stamp as the main log and differs
            // only by a fixed ending. For name app, the two files differ only after "app" plus the
            // stamp.
            ErrorFilename = directory + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14604) + name + stamp + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14610);

            Console.WriteLine(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14626) + Filename);
        }

        public static void StartLogging(string fileName = null, bool OverwriteFile = false)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // When a name is passed here, the per-call stamp is always used. To get daily or
                // unstamped names, call SetFilename first and then call StartLogging with no name.
                SetFilename(fileName, false, true);
            }

            // Both buffers are replaced on each start, so anything gathered before is lost.
            CurrentLog = new StringBuilder();
            ErrorLog = new StringBuilder();

            FileInfo logFile = new FileInfo(Filename);
            string directory = logFile.DirectoryName;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // True when the file does not exist yet or when it is about to be truncated.
            isNewFile = !File.Exists(Filename) | OverwriteFile;

            // The append flag is the inverse of OverwriteFile. AutoFlush pushes each write to disk
            // straight away, so nothing is lost if EndLogging is never called.
            wtr = new StreamWriter(Filename, !OverwriteFile);
            wtr.AutoFlush = true;

            isLogging = true;
        }

        public static void EndLogging(int? CleanUpOlderThan = default)
        {
            // The writers are closed before cleanup runs, so the current files are no longer held
            // open. The buffers are kept and can still be read after logging ends.
            if (wtr != null)
            {
                wtr.Close();
                wtr = null;
            }

            if (wtrError != null)
            {
                wtrError.Close();
                wtrError = null;
            }

            if (CleanUpOlderThan.HasValue)
            {
                // Pass a number of days to delete older files that match the patterns. Leave it
                // null to skip deletion.
                CleanupLogFiles(CleanUpOlderThan.Value);
            }

            isLogging = false;
        }

        public static void CleanupLogFiles(int OlderThanDays)
        {
            // Clean up the normal log file
            RemoveLogFiles(Filename, FilenameTemplate, OlderThanDays);

            // Clean up the error log file
            RemoveLogFiles(ErrorFilename, ErrorFilenameTemplate, OlderThanDays);
        }

        /// <summary>
        /// Searches only the directory of the current file, not its subfolders. Deletion uses
        /// creation time in UTC.
        /// </summary>
        private static void RemoveLogFiles(string currentLogFilename, string logFileNameTemplate, int OlderThanDays)
        {
            if (string.IsNullOrWhiteSpace(logFileNameTemplate))
            {
                return;
            }

            var currentFile = new FileInfo(currentLogFilename);
            // Use the FileInfo object to get the DirectoryInfo object from which the file came.
            DirectoryInfo directory = new DirectoryInfo(currentFile.DirectoryName);

            // Get the names of the files that match the log file name pattern
            FileInfo[] files = directory.GetFiles(logFileNameTemplate, SearchOption.TopDirectoryOnly);
            // With OlderThanDays 7, the cutoff is now minus 7 days: a matching file created 8 days
            // ago is deleted and one from yesterday is kept. With 0, every matching file created
            // before this moment is deleted, the current ones included.
            DateTime cutoff = DateTime.UtcNow.AddDays(-1 * OlderThanDays);

            for (int i = 0; i < files.Length; i++)
            {
                FileInfo file = files[i];
                // Check whether its creation time is older than the cutoff
                if (file.CreationTimeUtc < cutoff)
                {
                    // Delete the file.
                    try
                    {
                        // A failed delete is ignored so that the remaining files are still
                        // processed. The file will be tried again at the next cleanup.
                        file.Delete();
                    }
                    catch (Exception)
                    {
                        // If we couldn't delete it this time, we can try it the next time
                    }
                }
            }
        }

        /// <summary>
        /// An explicit true adds a stamp and an explicit false leaves it out. Null falls back to
        /// DefaultIncludeTimestamp.
        /// </summary>
        private static string formatText(string text, bool? timestamped)
        {
            bool includeTimestamp;
            if (timestamped == true)
            {
                includeTimestamp = true;
            }
            else if (timestamped.HasValue)
            {
                includeTimestamp = false;
            }
            else
            {
                includeTimestamp = DefaultIncludeTimestamp == true;
            }

            if (includeTimestamp)
            {
                // A stamped result is the current local time, then a fixed separator, then the
                // text.
                return DateTime.Now.ToString(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14650)) + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14692) + text;
            }

            return text;
        }

        public static void WriteError(string text, bool? timestamped = default)
        {
            // The error file is opened on the first error and is not in append mode. The first
            // error after each start or end therefore truncates the file from any earlier run.
            if (wtrError == null && !string.IsNullOrWhiteSpace(ErrorFilename))
            {
                wtrError = new StreamWriter(ErrorFilename, false);
                wtrError.AutoFlush = true;
            }

            // The error file and the error buffer get the text as given, without going through
            // formatText. The console line gets a fixed prefix.
            if (storeErrorLog && ErrorLog != null)
            {
                ErrorLog.AppendLine(text);
            }

            if (WriteToConsole)
            {
                Console.Out.WriteLine(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14702) + text);
            }

            if (wtrError != null)
            {
                wtrError.WriteLine(text);
            }
        }

        public static void Write(string text, bool? timestamped = default, bool? isError = false)
        {
            // Write adds no line break. The file and the buffer get the formatted text, while the
            // console gets the raw text.
            string formatted = formatText(text, timestamped);
            if (wtr != null)
            {
                wtr.Write(formatted);
            }

            if (storeCurrentLog && CurrentLog != null)
            {
                CurrentLog.Append(formatted);
            }

            if (isError == true)
            {
                // The original, unformatted text goes to WriteError, not the stamped version.
                WriteError(text, timestamped);
            }

            if (WriteToConsole)
            {
                Console.Out.Write(text);
            }
        }

        public static void WriteLine(string text, bool? timestamped = default, bool includeInCurrentLog = true, bool? isError = false)
        {
            string formatted = formatText(text, timestamped);
            if (wtr != null)
            {
                wtr.WriteLine(formatted);
            }

            // includeInCurrentLog only keeps the line out of the buffer. The file, the error
            // output and the console still receive it.
            if (storeCurrentLog && CurrentLog != null && includeInCurrentLog)
            {
                CurrentLog.AppendLine(formatted);
            }

            if (isError == true)
            {
                WriteError(text, timestamped);
            }

            if (WriteToConsole)
            {
                Console.Out.WriteLine(text);
            }
        }

        public static void WriteLine()
        {
            // Timestamps are turned off so a blank separator line does not carry a stamp of its
            // own.
            WriteLine("", false);
        }

        public static void WriteLine(Exception ex, bool timestamped = true)
        {
            // The timestamp defaults to true here. The message chain is built once for the file
            // and buffers, and built again without formatting for the console.
            string text = formatText(InnerExceptionMessage(ex), timestamped);

            if (wtr != null)
            {
                wtr.WriteLine(text);
            }

            if (storeCurrentLog && CurrentLog != null)
            {
                CurrentLog.AppendLine(text);
            }

            if (storeErrorLog && ErrorLog != null)
            {
                // The text is appended to ErrorLog directly rather than through WriteError.
                // Because of this, the exception text never opens or reaches the error file.
                ErrorLog.AppendLine(text);
            }

            if (WriteToConsole)
            {
                Console.Out.WriteLine(InnerExceptionMessage(ex));
            }
        }

        public static void Successful()
        {
            // Writes a fixed status line with no timestamp. Failed below works the same way with
            // another fixed text.
            WriteLine(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14708), false);
        }

        public static void Failed()
        {
            WriteLine(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14738), false);
        }

        public static string InnerExceptionMessage(Exception ex)
        {
            StringBuilder message = new StringBuilder();
            // A null exception gives an empty string.
            if (ex != null)
            {
                if (!string.IsNullOrWhiteSpace(ex.Message))
                {
                    message.AppendLine(ex.Message);
                }

                if (ex.InnerException != null)
                {
                    // For A wrapping B wrapping C, the result is A, then B, then a line holding a
                    // fixed prefix, C's type name, a fixed middle part and C. Only exceptions two
                    // or more levels deep are labelled with their type.
                    string inner = InnerExceptionRecursive(ex.InnerException);
                    if (!string.IsNullOrWhiteSpace(inner))
                    {
                        message.AppendLine(inner);
                    }
                }
            }

            return message.ToString();
        }

        /// <summary>
        /// Returns the Inner Exception details formatted as a string with newlines where relevant
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static string InnerExceptionRecursive(Exception ex)
        {
            StringBuilder details = new StringBuilder();
            // Callers pass only non-null exceptions: InnerExceptionMessage checks InnerException
            // before calling, and so does the recursive step.
            if (!string.IsNullOrWhiteSpace(ex.Message))
            {
                details.AppendLine(ex.Message);
            }

            if (ex != null && ex.InnerException != null)
            {
                string inner = InnerExceptionRecursive(ex.InnerException);
                if (!string.IsNullOrWhiteSpace(inner))
                {
                    details.AppendLine(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14760) + ex.InnerException.GetType().ToString() + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14766) + inner);
                }
            }

            return details.ToString();
        }

        /// <summary>
        /// Opened by StartLogging and closed and reset to null by EndLogging. While it is null,
        /// file output is skipped.
        /// </summary>
        private static StreamWriter wtr;
        /// <summary>
        /// Opened lazily by WriteError and closed and reset to null by EndLogging.
        /// </summary>
        private static StreamWriter wtrError;
    }
}
