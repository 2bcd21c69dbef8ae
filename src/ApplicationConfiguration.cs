/*
 * What the SDK generates for Program.Main from .NET 6 on, written out for net48: visual styles on,
 * compatible text rendering off.
 */
namespace Valreza.ServiceControl;

internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
