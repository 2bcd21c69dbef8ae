/*
 * Sets up Windows Forms and runs the main window until it closes.
 */
namespace Valreza.ServiceControl;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        Application.Run(new MainForm());
    }
}
