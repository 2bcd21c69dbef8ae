/*
 * Stand-in for the enums and the exception of System.ServiceProcess that the program uses, with the
 * numeric values Windows gives the enums. Part of the stand-in for the Windows Service Control
 * Manager, which is not on these machines.
 */
namespace System.ServiceProcess;

public enum ServiceControllerStatus
{
    Stopped = 1,
    StartPending = 2,
    StopPending = 3,
    Running = 4,
    ContinuePending = 5,
    PausePending = 6,
    Paused = 7,
}

public enum ServiceStartMode
{
    Boot = 0,
    System = 1,
    Automatic = 2,
    Manual = 3,
    Disabled = 4,
}

public class TimeoutException : SystemException
{
    public TimeoutException(string message) : base(message)
    {
    }
}
