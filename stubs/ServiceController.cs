/*
 * Stand-in for System.ServiceProcess.ServiceController: the Windows Service Control Manager is not
 * on these machines. Its state is a text file, one service a line: service name, display name,
 * status and start type (the enums' names), tab-separated. The environment variable
 * SCM_STUB_SERVICES names the file; without it, services.txt beside the program is used. The machine
 * name is not used and dependent services are not modelled.
 */
namespace System.ServiceProcess;

public class ServiceController : IDisposable
{
    private static readonly object FileLock = new();

    private ServiceController(string[] fields)
    {
        ServiceName = fields[0];
        Apply(fields);
    }

    public ServiceController(string name, string machineName)
    {
        ServiceName = name;
        Refresh();
    }

    // The properties keep what the last read of the file gave, as the real class caches them.
    public string ServiceName { get; private set; }
    public string DisplayName { get; private set; } = "";
    public ServiceControllerStatus Status { get; private set; }
    public ServiceStartMode StartType { get; private set; }
    public bool CanStop => Status is ServiceControllerStatus.Running or ServiceControllerStatus.Paused;

    public static ServiceController[] GetServices(string machineName) =>
        ReadServices().Select(f => new ServiceController(f)).ToArray();

    public void Refresh() => Apply(FindIn(ReadServices()));

    public void Start() => WriteStatus(ServiceControllerStatus.Running);

    public void Continue() => WriteStatus(ServiceControllerStatus.Running);

    public void Stop(bool stopDependentServices) => WriteStatus(ServiceControllerStatus.Stopped);

    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        for (Refresh(); Status != desiredStatus; Refresh())
        {
            if (DateTime.UtcNow >= deadline)
                throw new TimeoutException($"Der Dienst \"{ServiceName}\" hat den Status {desiredStatus} nicht erreicht.");
            Thread.Sleep(100);
        }
    }

    public void Dispose()
    {
    }

    private static string FilePath =>
        Environment.GetEnvironmentVariable("SCM_STUB_SERVICES") is { Length: > 0 } path
            ? path
            : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "services.txt");

    private static List<string[]> ReadServices()
    {
        // The program reads on a worker thread while an operation writes, so reads and writes share
        // one lock.
        lock (FileLock)
        {
            return File.ReadAllLines(FilePath).Where(l => l.Trim().Length > 0)
                .Select(l => l.Split('\t')).ToList();
        }
    }

    private string[] FindIn(List<string[]> services) =>
        services.FirstOrDefault(f => string.Equals(f[0], ServiceName, StringComparison.OrdinalIgnoreCase))
        ?? throw new InvalidOperationException($"Der Dienst \"{ServiceName}\" ist nicht installiert.");

    private void Apply(string[] fields)
    {
        DisplayName = fields[1];
        Status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), fields[2]);
        StartType = (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), fields[3]);
    }

    private void WriteStatus(ServiceControllerStatus status)
    {
        lock (FileLock)
        {
            var services = ReadServices();
            FindIn(services)[2] = status.ToString();
            File.WriteAllLines(FilePath, services.Select(f => string.Join("\t", f)));
        }
    }
}
