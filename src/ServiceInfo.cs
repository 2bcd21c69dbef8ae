using System.ServiceProcess;

namespace Valreza.ServiceControl;

/// <summary>
/// Eine schlanke Kopie der für die Anzeige relevanten Felder eines Windows-Dienstes.
/// </summary>
public sealed record ServiceInfo(
    string ServiceName,
    string DisplayName,
    ServiceControllerStatus Status,
    ServiceStartMode StartType,
    bool CanStop);
