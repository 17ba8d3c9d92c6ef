// Stand-in for the Windows Task Scheduler library (namespace Microsoft.Win32.TaskScheduler), with the members
// that 003's SettingsForm calls. There is no Windows scheduler here: a registered task is an entry in one XML
// file, tasks.xml, in the folder named by the environment variable TASKSCHEDULER_DIR (default:
// %APPDATA%/TaskScheduler). Registering writes the entry, Enabled changes it, DeleteTask removes it.
// Nothing runs the tasks on a schedule, so a task is never Running.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64
    }

    public enum TaskState { Disabled, Ready, Running }

    public enum TaskCreation { CreateOrUpdate }

    public enum TaskLogonType { None, Password }

    /// <summary>The connection to the scheduler: here, the tasks file.</summary>
    public partial class TaskService : IDisposable
    {
        internal static string StorePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("TASKSCHEDULER_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TaskScheduler");
                return Path.Combine(dir, "tasks.xml");
            }
        }

        internal static XDocument Load()
        {
            string path = StorePath;
            return File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("tasks"));
        }

        internal static void Save(XDocument store)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            store.Save(StorePath);
        }

        internal static XElement Find(XDocument store, string name)
        {
            return store.Root.Elements("task").FirstOrDefault(t => string.Equals((string)t.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        public TaskFolder RootFolder { get { return new TaskFolder(); } }

        public TaskDefinition NewTask() { return new TaskDefinition(); }

        /// <summary>The registered task of that name, or null when there is none.</summary>
        public Task GetTask(string taskPath)
        {
            XElement entry = Find(Load(), taskPath);
            return entry == null ? null : new Task((string)entry.Attribute("name"));
        }

        public void Dispose() { }
    }

    public partial class TaskFolder
    {
        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            return RegisterTaskDefinition(path, definition, TaskCreation.CreateOrUpdate, null, null, TaskLogonType.None, null);
        }

        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password, TaskLogonType logonType, string sddl)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("A task needs a name.", "path");
            if (logonType == TaskLogonType.Password && string.IsNullOrEmpty(userId))
                throw new ArgumentException("A task that logs on with a password needs a user.", "userId");
            XDocument store = TaskService.Load();
            TaskService.Find(store, path)?.Remove();
            XElement entry = definition.ToXml(path);
            if (!string.IsNullOrEmpty(userId)) entry.Add(new XAttribute("user", userId), new XAttribute("logonType", logonType));
            store.Root.Add(entry);
            TaskService.Save(store);
            return new Task(path);
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            XDocument store = TaskService.Load();
            XElement entry = TaskService.Find(store, name);
            if (entry == null)
            {
                if (exceptionOnNotExists) throw new FileNotFoundException("The task " + name + " does not exist.");
                return;
            }
            entry.Remove();
            TaskService.Save(store);
        }
    }

    /// <summary>A registered task, read from and written to its entry.</summary>
    public partial class Task
    {
        internal Task(string name) { Name = name; }

        public string Name { get; private set; }

        XElement Entry(XDocument store)
        {
            XElement entry = TaskService.Find(store, Name);
            if (entry == null) throw new FileNotFoundException("The task " + Name + " does not exist.");
            return entry;
        }

        public bool Enabled
        {
            get { return (bool)Entry(TaskService.Load()).Attribute("enabled"); }
            set
            {
                XDocument store = TaskService.Load();
                Entry(store).SetAttributeValue("enabled", value);
                TaskService.Save(store);
            }
        }

        public TaskState State { get { return Enabled ? TaskState.Ready : TaskState.Disabled; } }

        /// <summary>A copy of the registered definition; changes count once it is registered again.</summary>
        public TaskDefinition Definition { get { return TaskDefinition.FromXml(Entry(TaskService.Load())); } }

        /// <summary>Nothing runs a task here, so there is nothing to stop.</summary>
        public void Stop() { }
    }

    public partial class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public TaskSettings Settings { get; } = new TaskSettings();
        public TriggerCollection Triggers { get; } = new TriggerCollection();
        public ActionCollection Actions { get; } = new ActionCollection();

        internal XElement ToXml(string name)
        {
            return new XElement("task", new XAttribute("name", name), new XAttribute("enabled", Settings.Enabled),
                new XAttribute("hidden", Settings.Hidden), new XAttribute("priority", Settings.Priority),
                new XElement("author", RegistrationInfo.Author), new XElement("description", RegistrationInfo.Description),
                Triggers.items.Select(t => t.ToXml()), Actions.items.Select(a => a.ToXml()));
        }

        internal static TaskDefinition FromXml(XElement e)
        {
            var d = new TaskDefinition();
            d.Settings.Enabled = (bool)e.Attribute("enabled");
            d.Settings.Hidden = (bool?)e.Attribute("hidden") ?? false;
            d.Settings.Priority = (ProcessPriorityClass)Enum.Parse(typeof(ProcessPriorityClass), (string)e.Attribute("priority") ?? "Normal");
            d.RegistrationInfo.Author = (string)e.Element("author");
            d.RegistrationInfo.Description = (string)e.Element("description");
            foreach (XElement t in e.Elements("weeklyTrigger")) d.Triggers.Add(WeeklyTrigger.FromXml(t));
            foreach (XElement a in e.Elements("exec")) d.Actions.Add(new ExecAction((string)a.Attribute("path"), (string)a.Attribute("arguments"), (string)a.Attribute("workingDirectory")));
            return d;
        }
    }

    public partial class RegistrationInfo
    {
        public string Author { get; set; }
        public string Description { get; set; }
    }

    public partial class TaskSettings
    {
        public bool Enabled { get; set; } = true;
        public bool Hidden { get; set; }
        public ProcessPriorityClass Priority { get; set; } = ProcessPriorityClass.Normal;
    }

    public partial class RepetitionPattern
    {
        public TimeSpan Duration { get; set; }
        public TimeSpan Interval { get; set; }
    }

    public abstract partial class Trigger
    {
        public DateTime StartBoundary { get; set; } = DateTime.Now;
        public RepetitionPattern Repetition { get; } = new RepetitionPattern();
        internal abstract XElement ToXml();
    }

    public partial class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(DaysOfTheWeek daysOfWeek = DaysOfTheWeek.Sunday, short weeksInterval = 1)
        {
            DaysOfWeek = daysOfWeek;
            WeeksInterval = weeksInterval;
        }

        internal DaysOfTheWeek DaysOfWeek { get; set; }
        internal short WeeksInterval { get; set; }

        internal override XElement ToXml()
        {
            return new XElement("weeklyTrigger", new XAttribute("days", DaysOfWeek), new XAttribute("weeksInterval", WeeksInterval),
                new XAttribute("start", StartBoundary), new XAttribute("repeatInterval", Repetition.Interval),
                new XAttribute("repeatDuration", Repetition.Duration));
        }

        internal static WeeklyTrigger FromXml(XElement e)
        {
            var t = new WeeklyTrigger((DaysOfTheWeek)Enum.Parse(typeof(DaysOfTheWeek), (string)e.Attribute("days")), (short)(int)e.Attribute("weeksInterval"));
            t.StartBoundary = (DateTime)e.Attribute("start");
            t.Repetition.Interval = (TimeSpan)e.Attribute("repeatInterval");
            t.Repetition.Duration = (TimeSpan)e.Attribute("repeatDuration");
            return t;
        }
    }

    public partial class TriggerCollection
    {
        internal readonly List<Trigger> items = new List<Trigger>();
        public Trigger Add(Trigger trigger) { items.Add(trigger); return trigger; }
        public void Clear() { items.Clear(); }
    }

    /// <summary>Starts a program: its path, arguments and working folder.</summary>
    public partial class ExecAction
    {
        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        internal string Path { get; set; }
        internal string Arguments { get; set; }
        internal string WorkingDirectory { get; set; }

        internal XElement ToXml()
        {
            return new XElement("exec", new XAttribute("path", Path ?? ""), new XAttribute("arguments", Arguments ?? ""),
                new XAttribute("workingDirectory", WorkingDirectory ?? ""));
        }
    }

    public partial class ActionCollection
    {
        internal readonly List<ExecAction> items = new List<ExecAction>();
        public ExecAction Add(ExecAction action) { items.Add(action); return action; }
    }
}
