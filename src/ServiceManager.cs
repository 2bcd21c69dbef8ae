/*
 * Reads and controls Windows services through ServiceController and turns their state into German
 * display texts. GetServices copies every service on the machine into ServiceInfo records, filters
 * them by a name prefix and sorts them by display name. Start and Stop each open their own
 * controller and refresh it. They send a command only when the current state needs one, then block
 * until the target state or the timeout is reached. Restart chains Stop and Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

namespace Valreza.ServiceControl;

/// <summary>
/// Statische Hilfsmethoden rund um das Windows-Dienst-Management.
/// </summary>
public static class ServiceManager
{
    /// <summary>
    /// Standard-Wartezeit, in der ein Dienst seinen neuen Zustand erreichen soll.
    /// </summary>
    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Listet Dienste auf, optional gefiltert nach Name-Prefix (Case-insensitive).
    /// </summary>
    /// <param name="prefix">Filter-Start; leer = keine Filterung.</param>
    /// <param name="includeDisplayName">
    /// true = Filter wird zusätzlich auf den Anzeigenamen angewendet
    /// (z. B. <c>gld</c> findet alle Schlüssebox-Dienste);
    /// false = nur der technische Name wird geprüft.
    /// </param>
    public static List<ServiceInfo> GetServices(string prefix, bool includeDisplayName, string machineName = ".")
    {
        // Trimming makes a prefix of only spaces count as empty, which turns the filter off.
        prefix = prefix.Trim();

        var list = new List<ServiceInfo>();

        foreach (var c in ServiceController.GetServices(machineName))
        {
            // Disposes every controller returned by GetServices, also when the loop skips it
            // through continue or the caught exception.
            using (c)
            {
                // The catch also covers the name reads and the property copy below, so a service
                // that vanishes mid-loop is dropped instead of ending the whole listing.
                try
                {
                    // Status kann bei Race Conditions (Dienst wird gerade gelöscht)
                    // eine InvalidOperationException werfen — in dem Fall Dienst überspringen.
                    bool matches = prefix.Length == 0
                        || c.ServiceName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                        || (includeDisplayName && c.DisplayName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

                    if (!matches) continue;

                    list.Add(new ServiceInfo(c.ServiceName, c.DisplayName, c.Status, c.StartType, c.CanStop));
                }
                catch (InvalidOperationException)
                {
                    // Dienst existiert nicht mehr — einfach ignorieren.
                }
            }
        }

        // Sorting by the current culture and ignoring case keeps names such as "apache" and
        // "Apache" together, instead of ordering them by character code.
        return list
            .OrderBy(s => s.DisplayName, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Startet einen Dienst und wartet bis zum Zustand "Running".
    /// Angehaltene Dienste (Paused) werden per <see cref="ServiceController.Continue"/> fortgesetzt.
    /// </summary>
    public static void Start(string serviceName, TimeSpan? timeout = null, string machineName = ".")
    {
        using var sc = new ServiceController(serviceName, machineName);
        // Rereads the state so the checks below see the service as it is now.
        sc.Refresh();

        if (sc.Status == ServiceControllerStatus.Running) return;

        // This is checked before the paused case, so a disabled service throws even when it is
        // paused.
        if (sc.StartType == ServiceStartMode.Disabled)
            throw new InvalidOperationException(
                $"Der Dienst \"{sc.DisplayName}\" ist deaktiviert und kann nicht gestartet werden.");

        // A service that is already in StartPending gets no new command and goes straight to the
        // wait below.
        if (sc.Status == ServiceControllerStatus.Paused)
            sc.Continue();
        else if (sc.Status != ServiceControllerStatus.StartPending)
            sc.Start();

        // WaitForStatus throws System.ServiceProcess.TimeoutException when Running isn't reached
        // in time, and the service stays in whatever state it has reached.
        sc.WaitForStatus(ServiceControllerStatus.Running, timeout ?? DefaultTimeout);
    }

    /// <summary>
    /// Beendet einen Dienst (samt abhängiger Dienste) und wartet bis zum Zustand "Stopped".
    /// </summary>
    public static void Stop(string serviceName, TimeSpan? timeout = null, string machineName = ".")
    {
        using var sc = new ServiceController(serviceName, machineName);
        sc.Refresh();

        if (sc.Status == ServiceControllerStatus.Stopped) return;

        // A service that is already stopping passes even with CanStop false, so the method only
        // waits for it.
        if (!sc.CanStop && sc.Status != ServiceControllerStatus.StopPending)
            throw new InvalidOperationException(
                $"Der Dienst \"{sc.DisplayName}\" kann im aktuellen Zustand nicht beendet werden.");

        // Passing true also stops the services that depend on this one.
        if (sc.Status != ServiceControllerStatus.StopPending)
            sc.Stop(true);

        sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout ?? DefaultTimeout);
    }

    /// <summary>
    /// Startet den Dienst neu (Stop + Start). Nutzt dafür <see cref="ServiceController.Refresh"/>,
    /// damit <see cref="ServiceController.CanStop"/> nicht aus dem Cache kommt.
    /// </summary>
    public static void Restart(string serviceName, TimeSpan? timeout = null, string machineName = ".")
    {
        // Start runs only after Stop returns, so any exception from Stop skips the start. Each
        // call gets the full timeout, so a restart with 60 seconds may block for up to 120
        // seconds.
        Stop(serviceName, timeout, machineName);
        Start(serviceName, timeout, machineName);
    }

    /// <summary>
    /// Deutsche Anzeige-Texte für <see cref="ServiceControllerStatus"/>.
    /// </summary>
    public static string StatusText(ServiceControllerStatus status) => status switch
    {
        ServiceControllerStatus.Running         => "Wird ausgeführt",
        ServiceControllerStatus.Stopped         => "Beendet",
        ServiceControllerStatus.StartPending    => "Wird gestartet…",
        ServiceControllerStatus.StopPending     => "Wird beendet…",
        ServiceControllerStatus.Paused          => "Angehalten",
        ServiceControllerStatus.PausePending    => "Wird angehalten…",
        ServiceControllerStatus.ContinuePending => "Wird fortgesetzt…",
        _                                       => status.ToString(),
    };

    /// <summary>
    /// Deutsche Anzeige-Texte für <see cref="ServiceStartMode"/>.
    /// </summary>
    public static string StartTypeText(ServiceStartMode mode) => mode switch
    {
        ServiceStartMode.Automatic => "Automatisch",
        ServiceStartMode.Manual    => "Manuell",
        ServiceStartMode.Disabled  => "Deaktiviert",
        ServiceStartMode.Boot      => "Boot",
        ServiceStartMode.System    => "System",
        _                          => mode.ToString(),
    };
}
