/*
 * Base fixture for the UI tests. The constructor fills a fresh folder with the services file,
 * points both environment variables at it and installs a Windows Forms synchronization context;
 * Open, Click, Raise and Until then drive MainForm by pumping messages on the test thread. Message
 * boxes are answered by a timer, and Dispose closes open forms, answering Yes to prompts, before
 * deleting the folder.
 */
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valreza.ServiceControl.Tests;

/// <summary>
/// Gives each test its own services file for the stand-in and its own settings folder, and drives
/// MainForm on the test's thread the way Application.Run would.
/// </summary>
public abstract class UiTest : IDisposable
{
    /// <summary>
    /// Covers Running, Stopped, Paused and StartPending, one Disabled service, and a Spooler whose
    /// display name begins with "App", so only display-name search matches it for "app".
    /// </summary>
    protected const string Services =
        "AppAlpha\tAlpha Dienst\tRunning\tAutomatic\n" +
        "AppBeta\tBeta Dienst\tStopped\tManual\n" +
        "AppGamma\tGamma Dienst\tPaused\tManual\n" +
        "AppDelta\tDelta Dienst\tStopped\tDisabled\n" +
        "Spooler\tApp Druckdienst\tStartPending\tManual\n";

    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private readonly List<Form> _forms = new();
    private System.Windows.Forms.Timer? _answerer;

    protected UiTest()
    {
        Directory.CreateDirectory(_folder);
        ServicesFile = Path.Combine(_folder, "services.txt");
        File.WriteAllText(ServicesFile, Services);
        // Environment variables are process-wide, which is why test parallelization is disabled
        // for the assembly.
        Environment.SetEnvironmentVariable("SCM_STUB_SERVICES", ServicesFile);
        // On Unix, .NET takes SpecialFolder.ApplicationData from XDG_CONFIG_HOME, so settings
        // saved by the form land in this folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
    }

    protected string ServicesFile { get; }

    protected string StatusOf(string serviceName) =>
        File.ReadAllLines(ServicesFile).Select(l => l.Split('\t')).Single(f => f[0] == serviceName)[2];

    /// <summary>
    /// Replaces every occurrence, so tests pass text that includes the display name to hit a single
    /// line.
    /// </summary>
    protected void ReplaceInFile(string from, string to) =>
        File.WriteAllText(ServicesFile, File.ReadAllText(ServicesFile).Replace(from, to));

    /// <summary>Shows a new MainForm and waits until its first listing is done.</summary>
    protected MainForm Open()
    {
        var form = new MainForm();
        _forms.Add(form);
        form.Show();
        Until(() => Status(form).Length > 0);
        return form;
    }

    protected static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    protected static string Status(Form form) => Find<StatusStrip>(form, "statusStrip").Items["lblStatus"].Text;

    protected static ListView List(Form form) => Find<ListView>(form, "lvServices");

    protected static ListViewItem Row(Form form, string serviceName) =>
        List(form).Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == serviceName);

    protected static string[] ServiceNames(Form form) =>
        List(form).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();

    /// <summary>Clicks a button and waits until the status line shows the outcome.</summary>
    protected static void Click(Form form, string button, Func<bool> done)
    {
        Find<Button>(form, button).PerformClick();
        Until(done);
    }

    /// <summary>Raises a control's event as user input would, through its protected On… method.</summary>
    protected static void Raise(Control control, string method, EventArgs e) =>
        control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(control, new object[] { e });

    /// <summary>Answers every message box from now on and collects their texts.</summary>
    protected List<string> AnswerDialogs(DialogResult answer)
    {
        var texts = new List<string>();
        _answerer?.Dispose();
        // A Windows Forms timer ticks on the UI thread, also while a modal message box runs its
        // own message loop, which is when the boxes are found.
        _answerer = new System.Windows.Forms.Timer { Interval = 50 };
        _answerer.Tick += (_, _) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f is not MainForm).ToList())
            {
                // Every open form other than MainForm is taken as a message box; setting
                // DialogResult closes the modal box with that answer.
                texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(box));
                box.DialogResult = answer;
            }
        };
        _answerer.Start();
        return texts;
    }

    protected static void Until(Func<bool> condition, int seconds = 10)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline) throw new Xunit.Sdk.XunitException("Condition not reached in time.");
            // DoEvents lets the form's handlers, timers and work posted to the synchronization
            // context run between checks; the default limit is 10 seconds.
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public void Dispose()
    {
        // Answering Yes first keeps a close prompt for a running operation from blocking the
        // close.
        AnswerDialogs(DialogResult.Yes);
        foreach (var form in _forms.Where(f => !f.IsDisposed)) form.Close();
        _answerer?.Dispose();
        Directory.Delete(_folder, true);
    }
}
