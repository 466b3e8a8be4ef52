// Stand-in for the TaskScheduler package (Microsoft.Win32.TaskScheduler), the managed side of the Windows Task
// Scheduler, which this machine lacks: only what UpdateInfoPopup.RestartApp uses. Registering a task prints it,
// e.g. [task] RestartMAUIApp at 15:04:05: cmd.exe /c start "" "...appinstaller"
namespace Microsoft.Win32.TaskScheduler;

public sealed class TaskService : IDisposable
{
    public TaskFolder RootFolder { get; } = new();

    public TaskDefinition NewTask() => new();

    public void Dispose()
    {
    }
}

public sealed class TaskFolder
{
    public void RegisterTaskDefinition(string path, TaskDefinition definition) =>
        Console.WriteLine($"[task] {path} at {string.Join(", ", definition.Triggers.Select(t => t.StartBoundary.ToString("HH:mm:ss")))}: "
            + string.Join(" & ", definition.Actions.Select(a => $"{a.Path} {a.Arguments}")));
}

public sealed class TaskDefinition
{
    public TaskRegistrationInfo RegistrationInfo { get; } = new();

    public List<TimeTrigger> Triggers { get; } = new();

    public List<ExecAction> Actions { get; } = new();
}

public sealed class TaskRegistrationInfo
{
    public string Description { get; set; }
}

public sealed class TimeTrigger
{
    public DateTime StartBoundary { get; set; }
}

public sealed class ExecAction(string path, string arguments, string workingDirectory)
{
    public string Path { get; } = path;

    public string Arguments { get; } = arguments;
}
