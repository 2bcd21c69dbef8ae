/*
 * Calls ServiceManager directly, without a form, on the seeded services and checks that refused
 * and timed-out commands leave each status in the file as it was.
 */
using Xunit;

namespace Valreza.ServiceControl.Tests;

public class ServiceManagerTests : UiTest
{
    [Fact]
    public void StartRefusesDisabledServiceEvenWhenPaused()
    {
        // AppGamma is paused; with start type Disabled the start is refused rather than continued.
        ReplaceInFile("Gamma Dienst\tPaused\tManual", "Gamma Dienst\tPaused\tDisabled");

        var error = Assert.Throws<InvalidOperationException>(() => ServiceManager.Start("AppGamma"));

        Assert.Equal("Der Dienst \"Gamma Dienst\" ist deaktiviert und kann nicht gestartet werden.", error.Message);
        Assert.Equal("Paused", StatusOf("AppGamma"));
    }

    [Fact]
    public void PendingServicesGetNoCommandAndTimeOut()
    {
        ReplaceInFile("Alpha Dienst\tRunning", "Alpha Dienst\tStopPending");

        // Neither service is sent a command: Spooler stays StartPending and AppAlpha StopPending
        // until the 300 ms wait runs out.
        Assert.Throws<System.ServiceProcess.TimeoutException>(() => ServiceManager.Start("Spooler", TimeSpan.FromMilliseconds(300)));
        Assert.Throws<System.ServiceProcess.TimeoutException>(() => ServiceManager.Stop("AppAlpha", TimeSpan.FromMilliseconds(300)));

        Assert.Equal("StartPending", StatusOf("Spooler"));
        Assert.Equal("StopPending", StatusOf("AppAlpha"));
    }

    [Fact]
    public void RestartDoesNotStartWhenStopFails()
    {
        ReplaceInFile("Gamma Dienst\tPaused", "Gamma Dienst\tPausePending");

        // A PausePending service cannot be stopped, and the failed stop ends the restart before
        // any start.
        Assert.Throws<InvalidOperationException>(() => ServiceManager.Restart("AppGamma"));

        Assert.Equal("PausePending", StatusOf("AppGamma"));
    }
}
