// Stand-in of Windows Task Scheduler for the setup program on machines without it: only the members
// TaskSchedulerHelper uses. Each registered task is kept as a file (trigger, principal, action path) in
// the folder TASK_SCHEDULER_FOLDER names, or /var/lib/task-scheduler.
using System.Diagnostics;

namespace Microsoft.Win32.TaskScheduler;

public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }

public enum TaskRunLevel { LUA, Highest }

public enum TaskCreation { Create = 2, Update = 4, CreateOrUpdate = 6 }

public abstract class Trigger
{
    public TimeSpan ExecutionTimeLimit { get; set; }
    public bool Enabled { get; set; } = true;
}

public class LogonTrigger : Trigger
{
}

public abstract class Action
{
}

public class ExecAction(string path, string? arguments, string? workingDirectory) : Action
{
    public string Path { get; } = path;
    public string? Arguments { get; } = arguments;
    public string? WorkingDirectory { get; } = workingDirectory;
}

public class RegistrationInfo
{
    public string? Description { get; set; }
}

public class TaskPrincipal
{
    public TaskLogonType LogonType { get; set; }
    public TaskRunLevel RunLevel { get; set; }
    public string? UserId { get; set; }
}

public class TaskSettings
{
    public bool DisallowStartIfOnBatteries { get; set; }
    public bool StopIfGoingOnBatteries { get; set; }
    public bool StartWhenAvailable { get; set; }
    public TimeSpan ExecutionTimeLimit { get; set; }
    public ProcessPriorityClass Priority { get; set; }
}

public class TaskDefinition
{
    public RegistrationInfo RegistrationInfo { get; } = new();
    public List<Trigger> Triggers { get; } = [];
    public TaskPrincipal Principal { get; } = new();
    public List<Action> Actions { get; } = [];
    public TaskSettings Settings { get; } = new();
}

public class Task(TaskDefinition definition)
{
    public TaskDefinition Definition { get; } = definition;
}

public class TaskFolder
{
    internal static string StoreFolder => Environment.GetEnvironmentVariable("TASK_SCHEDULER_FOLDER") ?? "/var/lib/task-scheduler";

    internal static string FileOf(string taskName) => System.IO.Path.Combine(StoreFolder, taskName + ".task");

    public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string? password, TaskLogonType logonType, string? sddl)
    {
        Directory.CreateDirectory(StoreFolder);
        File.WriteAllLines(FileOf(path),
        [
            "description=" + definition.RegistrationInfo.Description,
            "trigger=" + string.Join(",", definition.Triggers.Where(o => o.Enabled).Select(o => o.GetType().Name)),
            $"principal={userId};{logonType};{definition.Principal.RunLevel}",
            "action=" + string.Join(",", definition.Actions.OfType<ExecAction>().Select(o => o.Path)),
        ]);
        definition.Principal.UserId = userId;
        definition.Principal.LogonType = logonType;
        return new Task(definition);
    }
}

public class TaskService : IDisposable
{
    public TaskFolder RootFolder { get; } = new();

    public TaskDefinition NewTask() => new();

    /// <summary>
    /// The task registered under this name, read back from its file, or null.
    /// </summary>
    public Task? GetTask(string taskPath)
    {
        var file = TaskFolder.FileOf(taskPath);
        if (!File.Exists(file))
            return null;
        // Only the description, a LogonTrigger, the principal and the action paths come back;
        // arguments, working directory, settings and trigger time limits stay default, unlike Task
        // Scheduler, which returns the whole stored definition.
        var values = File.ReadAllLines(file).Select(o => o.Split(['='], 2)).ToDictionary(o => o[0], o => o[1]);
        var definition = new TaskDefinition();
        definition.RegistrationInfo.Description = values["description"];
        if (values["trigger"].Contains(nameof(LogonTrigger)))
            definition.Triggers.Add(new LogonTrigger());
        var principal = values["principal"].Split(';');
        definition.Principal.UserId = principal[0];
        definition.Principal.LogonType = (TaskLogonType)Enum.Parse(typeof(TaskLogonType), principal[1]);
        definition.Principal.RunLevel = (TaskRunLevel)Enum.Parse(typeof(TaskRunLevel), principal[2]);
        foreach (var path in values["action"].Split([','], StringSplitOptions.RemoveEmptyEntries))
            definition.Actions.Add(new ExecAction(path, null, null));
        return new Task(definition);
    }

    public void Dispose()
    {
    }
}
