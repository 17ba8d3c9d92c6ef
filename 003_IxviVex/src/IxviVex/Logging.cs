/*
 * Routes text from one static logger to up to four places at once: a log file, a separate error
 * file, the in-memory CurrentLog and ErrorLog builders, and the console. SetFilename derives the
 * log name, the error-file name and the search patterns that CleanupLogFiles uses later.
 * StartLogging must run after a filename is known, because it opens the log file from Filename.
 * Write, WriteLine and WriteError format text through _Timestamped, and WriteError opens the error
 * file only when the first error arrives. EndLogging closes both writers and can delete old files;
 * all of this state is static and shared by every caller.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;

//logging class

namespace IxviVex
{
	public static class Logging
	{
		/// <summary>
		/// Sets the startup defaults. CurrentLog and ErrorLog stay null until StartLogging, so
		/// before then the in-memory stores are skipped even though storeCurrentLog and
		/// storeErrorLog are true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static Logging()
		{
			//C# initalizes all vars to 0/null by default; to make code readable I explicitly initialize everything here (even to its default value)
			isNewFile = null;
			isLogging = false;
			logfile = null;
			errorfile = null;
			WriteToConsole = false;

			//this is the default, meaning you don't have to go out of your way to show timestamps
			DefaultIncludeTimestamp = true;
			storeCurrentLog = true;
			storeErrorLog = true;
		}

		/// <summary>
		/// Null means that stream is closed; every write method checks for null before writing.
		/// </summary>
		private static StreamWriter logfile;
		private static StreamWriter errorfile;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static string _Filename;
		public static string Filename
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _Filename; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { _Filename = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static string LogFilename;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static string ErrorFilename;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static string ErrorSearchPattern;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool _WriteToConsole;
		public static bool WriteToConsole
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _WriteToConsole; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _WriteToConsole = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool? _DefaultIncludeTimestamp;
		public static bool? DefaultIncludeTimestamp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _DefaultIncludeTimestamp; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _DefaultIncludeTimestamp = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool _storeCurrentLog;
		public static bool storeCurrentLog
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _storeCurrentLog; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _storeCurrentLog = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool _storeErrorLog;
		public static bool storeErrorLog
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _storeErrorLog; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _storeErrorLog = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static StringBuilder _CurrentLog;
		public static StringBuilder CurrentLog
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _CurrentLog; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _CurrentLog = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static StringBuilder _ErrorLog;
		public static StringBuilder ErrorLog
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _ErrorLog; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _ErrorLog = value; }
		}
		/// <summary>
		/// Wraps the collected errors in a small HTML fragment with a heading, or returns an empty
		/// string when there are no errors.
		/// </summary>
		public static string ErrorAsHTML
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((ErrorLog == null) || (ErrorLog.Length <= 0) ? string.Empty : ("<br><h3>Warning:</h3>" +
						ErrorLog.ToString().Replace("\n", "<br>") +
						"<br>"));
			}
		}
		public static bool hasErrors
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ErrorLog != null && ErrorLog.Length > 0; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool? _isNewFile;
		public static bool? isNewFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isNewFile; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _isNewFile = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool _isLogging;
		public static bool isLogging
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isLogging; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _isLogging = value; }
		}

		/// <summary>
		/// Sets the name of the file that will be logged; its directory is created if missing.
		/// DailyLogFiles will append the date to the name of the logfile, otherwise the time is appended (if addTimestamp is set).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetFilename(string filename, bool DailyLogFiles = false, bool addTimestamp = true)
		{
			// Worked example: "logs/app.txt" with addTimestamp and no DailyLogFiles, at 09:05:07,
			// gives Filename "logs/app_09-05-07.txt", LogFilename "app*.txt", ErrorSearchPattern
			// "app*_Error" and ErrorFilename "logs/app_09-05-07_Error", which has no extension.
			var logname = Path.GetFileNameWithoutExtension(filename);
			var extension = Path.GetExtension(filename);
			var dir = Path.GetDirectoryName(filename);
			// A bare name such as "app.txt" has no directory part, so the current directory is
			// used instead.
			if (string.IsNullOrEmpty(dir))
				dir = ".";
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			string str;
			if (!addTimestamp)
				str = string.Empty;
			else if (DailyLogFiles)
				str = "_" + DateTime.Now.ToString("yyyy-MM-dd");
			else
				str = "_" + DateTime.Now.ToString("hh-mm-ss");
			// LogFilename and ErrorSearchPattern are wildcard patterns for __Clean, not real
			// paths, so they match the files of earlier runs that carry other suffixes.
			LogFilename = logname + "*" + extension;
			Filename = dir + Path.DirectorySeparatorChar + logname + str + extension;
			ErrorSearchPattern = logname + "*_Error";
			ErrorFilename = dir + Path.DirectorySeparatorChar + logname + str + "_Error";
			Console.WriteLine("Using " + Filename);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartLogging(string fileName = null, bool OverwriteFile = false)
		{
			// With no name given, the Filename from an earlier SetFilename is reused; if Filename
			// was never set, FileInfo is built from null and throws.
			var hasFilename = !string.IsNullOrWhiteSpace(fileName);
			if (hasFilename)
				SetFilename(fileName, false, true);
			// Each call starts fresh in-memory logs, so text kept from an earlier session is
			// discarded.
			CurrentLog = new StringBuilder();
			ErrorLog = new StringBuilder();
			var fi = new FileInfo(Filename);
			var dir = fi.DirectoryName;
			var createDirectory = !Directory.Exists(dir);
			if (createDirectory)
				Directory.CreateDirectory(dir);
			// This is true only when the file did not exist and OverwriteFile was requested.
			isNewFile = new bool?(!File.Exists(Filename) & OverwriteFile);
			// The second argument means append unless OverwriteFile is set. AutoFlush pushes each
			// write to disk at once, so the file stays current even if the process stops without
			// calling EndLogging.
			logfile = new StreamWriter(Filename, !OverwriteFile);
			logfile.AutoFlush = true;
			isLogging = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EndLogging(int? CleanUpOlderThan = null)
		{
			// The writers are set back to null after closing, so the write methods stop touching
			// the files and a later WriteError opens the error file again.
			if (logfile != null)
			{
				logfile.Close();
				logfile = null;
			}
			if (errorfile != null)
			{
				errorfile.Close();
				errorfile = null;
			}
			// Cleanup runs after the writers are closed, so the files of this session are no
			// longer held open when deletion is tried.
			if (CleanUpOlderThan.HasValue)
				CleanupLogFiles(CleanUpOlderThan.Value);
			isLogging = false;
		}
		/// <summary>
		/// Deletes all logfiles older than CleanUpOlderThan days
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CleanupLogFiles(int OlderThanDays)
		{
			__Clean(Filename, LogFilename, OlderThanDays);
			__Clean(ErrorFilename, ErrorSearchPattern, OlderThanDays);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void __Clean(string currentfile, string search, int days)
		{
			// An empty pattern means SetFilename never ran, so there is nothing to search for.
			if (string.IsNullOrWhiteSpace(search))
				return;
			var fi = new FileInfo(currentfile);
			var di = new DirectoryInfo(fi.DirectoryName);
			var files = di.GetFiles(search, SearchOption.TopDirectoryOnly);
			var n = DateTime.UtcNow;
			// For days = 7 the cutoff is seven days before now in UTC. Any matching file created
			// before that is deleted. With days = 0, every matching file created before this
			// moment qualifies.
			var cutoff = n.AddDays(-1 * days);
			foreach (var f in files)
			{
				if (f.CreationTimeUtc < cutoff)
				{
					try
					{
						f.Delete();
					}
					catch { }
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string _Timestamped(string s, bool? timestamped)
		{
			// true always adds a timestamp and false never does. null defers to
			// DefaultIncludeTimestamp, and a null default counts as off.
			if (timestamped == true || (!timestamped.HasValue) && DefaultIncludeTimestamp == true)
			{
				s = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") + ">\t" + s;
			}
			return s;
		}
		/// <summary>
		/// writes to error file, ErrorLog and console
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteError(string text, bool? timestamped = null)
		{
			// The error file is opened with append false, so the first error after each open, or
			// after EndLogging, empties it.
			var x = (Logging.errorfile == null && !String.IsNullOrWhiteSpace(ErrorFilename));
			if (x)
			{
				Logging.errorfile = new StreamWriter(ErrorFilename, false);
				Logging.errorfile.AutoFlush = true;
			}
			var LOG = _Timestamped(text, timestamped);
			// ErrorLog keeps the bare text and the console line gets a "** " prefix, while only
			// the error file gets the timestamped form.
			if (storeErrorLog && ErrorLog != null)
				ErrorLog.AppendLine(text);
			if (WriteToConsole)
				Console.Out.WriteLine("** " + text);
			if (errorfile != null)
				errorfile.WriteLine(LOG);
		}
		/// <summary>
		/// writes to log, error (if IsError == true), and console; optionally stores text in CurrentLog
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Write(string text, bool? timestamped = null, bool? isError = false)
		{
			var x = _Timestamped(text, timestamped);
			if (logfile != null)
				logfile.Write(x);
			if (storeCurrentLog && CurrentLog != null)
				CurrentLog.Append(x);
			// The error copy is stamped again inside WriteError, so its timestamp can differ from
			// the one in the main log.
			if (isError == true)
				WriteError(text, timestamped);
			if (WriteToConsole)
				Console.Out.Write(text);
		}
		/// <summary>
		/// writes to log, error (if IsError == true), and console; optionally stores text in CurrentLog
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteLine(string text, bool? timestamped = null, bool includeInCurrentLog = true, bool? isError = false)
		{
			var ts = _Timestamped(text, timestamped);
			if (logfile != null)
				logfile.WriteLine(ts);
			// includeInCurrentLog lets a caller send a line to the file and console while keeping
			// it out of the in-memory log.
			if (storeCurrentLog && (CurrentLog != null) && includeInCurrentLog)
				CurrentLog.AppendLine(ts);
			if (isError == true)
				WriteError(text, timestamped);
			if (WriteToConsole)
				Console.Out.WriteLine(text);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteLine()
		{
			WriteLine("", false, true, false);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteLine(Exception ex, bool timestamped=true)
		{
			var s = _Timestamped(InnerExceptionMessage(ex), timestamped);
			if (logfile != null)
				logfile.WriteLine(s);
			if (storeCurrentLog && CurrentLog != null)
				CurrentLog.AppendLine(s);
			if (storeErrorLog && ErrorLog != null)
				ErrorLog.AppendLine(s);
			if (WriteToConsole)
				Console.Out.WriteLine(InnerExceptionMessage(ex));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Successful()
		{
			WriteLine("Successful", false, true, false);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Failed()
		{
			WriteLine("Failed", false, true, false);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string InnerExceptionMessage(Exception ex)
		{
			var sb = new StringBuilder();
			if (ex != null)
			{
				if (!string.IsNullOrWhiteSpace(ex.Message))
					sb.AppendLine(ex.Message);
				if (ex.InnerException != null)
				{
					var inner = GetExceptionDetails(ex.InnerException);
					if (!string.IsNullOrWhiteSpace(inner))
						sb.AppendLine(inner);
				}
			}
			return sb.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetExceptionDetails(Exception ex)
		{
			var sb = new StringBuilder();
			if (!string.IsNullOrWhiteSpace(ex.Message))
				sb.AppendLine(ex.Message);
			if (ex != null && ex.InnerException != null)
			{
				var inner = GetExceptionDetails(ex.InnerException);
				if (!string.IsNullOrWhiteSpace(inner))
					sb.AppendLine("[" + ex.InnerException.GetType().ToString() + "] " + inner);
			}
			return sb.ToString();
		}
	}
}
