/*
 * Drives MainForm against the five services that UiTest sets up. The tests check the German texts
 * and colours, prefix filtering and its recent-prefix history, refresh, start, stop and restart
 * with their dialogs, the buttons and title that follow checked or selected rows, sorting, and
 * settings kept across a restart. Lists and operations finish asynchronously, so each test waits
 * on the status line or a row before it asserts.
 */
using Xunit;

namespace Valreza.ServiceControl.Tests;

public class MainFormTests : UiTest
{
    private const string Title = "VALREZA Service Controller";

    [Fact]
    public void OpeningListsAllServicesWithGermanTextsAndColours()
    {
        var form = Open();

        Assert.Equal("5 Dienste gefunden (kein Prefix gesetzt).", Status(form));
        // The expected order follows the display names: Spooler's "App Druckdienst" sorts between
        // "Alpha Dienst" and "Beta Dienst".
        Assert.Equal(new[] { "AppAlpha", "Spooler", "AppBeta", "AppDelta", "AppGamma" }, ServiceNames(form));
        Assert.Equal(new[] { "Alpha Dienst", "AppAlpha", "Wird ausgeführt", "Automatisch" },
            Row(form, "AppAlpha").SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
        Assert.Equal(Color.ForestGreen, Row(form, "AppAlpha").SubItems[2].ForeColor);
        Assert.Equal(Color.Firebrick, Row(form, "AppBeta").SubItems[2].ForeColor);
        Assert.Equal(Color.DarkOrange, Row(form, "AppGamma").SubItems[2].ForeColor);
        // The name cell is grey only for AppDelta, the one service whose start type is Disabled;
        // AppBeta, Manual and stopped, keeps the normal text colour.
        Assert.Equal(SystemColors.GrayText, Row(form, "AppDelta").SubItems[0].ForeColor);
        Assert.Equal(SystemColors.WindowText, Row(form, "AppBeta").SubItems[0].ForeColor);
    }

    [Fact]
    public void FilterByButtonEnterAndRecentPickIgnoresCaseAndMovesPrefixToFront()
    {
        var form = Open();
        var prefix = Find<ComboBox>(form, "cboPrefix");

        // Service names are matched without case, so "APP" finds the four App services but not
        // Spooler, whose matching display name is not searched by default.
        prefix.Text = "APP";
        Click(form, "btnFilter", () => Status(form).Contains("APP"));
        Assert.Equal("4 Dienste mit Prefix \"APP\" gefunden.", Status(form));
        Assert.Equal(new[] { "AppAlpha", "AppBeta", "AppDelta", "AppGamma" }, ServiceNames(form));

        prefix.Text = "appb";
        Raise(prefix, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        Until(() => Status(form).Contains("appb"));
        Assert.Equal(new[] { "AppBeta" }, ServiceNames(form));

        // Recent prefixes are newest first, so after "APP" then "appb" index 1 holds "APP";
        // committing it filters again and moves it to the front.
        prefix.SelectedIndex = 1;
        Raise(prefix, "OnSelectionChangeCommitted", EventArgs.Empty);
        Until(() => Status(form).Contains("APP"));
        Assert.Equal(4, List(form).Items.Count);
        Assert.Equal(new object[] { "APP", "appb" }, prefix.Items.Cast<object>());
    }

    [Fact]
    public void RecentPrefixesKeepFifteenAndNoCaseDuplicates()
    {
        var form = Open();
        var prefix = Find<ComboBox>(form, "cboPrefix");

        // The trailing space keeps the box from picking the listed "p16" when the text is set.
        foreach (var text in Enumerable.Range(1, 16).Select(n => "p" + n).Concat(new[] { "P16 " }))
        {
            prefix.Text = text;
            Click(form, "btnFilter", () => Status(form).Contains($"\"{text.Trim()}\""));
        }

        // p1 to p16 overflow the limit of 15 and drop p1, leaving p16 down to p2; "P16 " trims to
        // "P16", matches p16 without case and replaces it at the front instead of adding an entry.
        Assert.Equal(15, prefix.Items.Count);
        Assert.Equal(new object[] { "P16", "p15" }, prefix.Items.Cast<object>().Take(2));
        Assert.Equal("p2", prefix.Items[14]);
    }

    [Fact]
    public void TickingDisplayNameRefiltersOnDisplayNamesToo()
    {
        var form = Open();
        // The text is only typed, not filtered; ticking the box below filters with it.
        Find<ComboBox>(form, "cboPrefix").Text = "app";

        Find<CheckBox>(form, "chkDisplayName").Checked = true;
        Until(() => Status(form).Contains("app"));

        // Spooler now counts because its display name "App Druckdienst" starts with "app".
        Assert.Equal("5 Dienste mit Prefix \"app\" gefunden.", Status(form));
        Assert.Contains("Spooler", ServiceNames(form));
    }

    [Fact]
    public void RefreshShowsNewStatusAndAutomaticRefreshKeepsChecksAndSelectionSilently()
    {
        var form = Open();
        // The file changes behind the form, which shows the change only after a refresh.
        ReplaceInFile("Beta Dienst\tStopped", "Beta Dienst\tRunning");
        // Clearing the status line gives the wait below a signal that the refresh has finished.
        Find<StatusStrip>(form, "statusStrip").Items["lblStatus"].Text = "";
        Click(form, "btnRefresh", () => Status(form).Length > 0);
        Assert.Equal("Wird ausgeführt", Row(form, "AppBeta").SubItems[2].Text);

        Row(form, "AppAlpha").Checked = true;
        Row(form, "AppGamma").Selected = true;
        Find<CheckBox>(form, "chkAutoRefresh").Checked = true;
        ReplaceInFile("Alpha Dienst\tRunning", "Alpha Dienst\tStopped");
        Until(() => Row(form, "AppAlpha").SubItems[2].Text == "Beendet");

        Assert.True(Row(form, "AppAlpha").Checked);
        Assert.True(Row(form, "AppGamma").Selected);
        Assert.Equal("5 Dienste gefunden (kein Prefix gesetzt).", Status(form));
    }

    [Fact]
    public void StartContinuesSelectedPausedServiceAndReportsDisabledOneAmongChecked()
    {
        var form = Open();
        // Every message box from here on is answered OK and its text collected; none is expected
        // for a success.
        var dialogs = AnswerDialogs(DialogResult.OK);

        Row(form, "AppGamma").Selected = true;
        Click(form, "btnStart", () => Status(form).StartsWith("1 von 1"));
        Assert.Equal("Running", StatusOf("AppGamma"));
        Assert.Equal("Wird ausgeführt", Row(form, "AppGamma").SubItems[2].Text);
        Assert.Empty(dialogs);

        // Once rows are checked they are the targets and the still-selected AppGamma is not
        // counted, hence 2 rather than 3.
        Row(form, "AppBeta").Checked = true;
        Row(form, "AppDelta").Checked = true;
        Click(form, "btnStart", () => Status(form).StartsWith("1 von 2"));
        Assert.Equal("1 von 2 Diensten gestartet. 1 Fehler.", Status(form));
        Assert.Equal("Running", StatusOf("AppBeta"));
        Assert.Equal("Stopped", StatusOf("AppDelta"));
        // The error box is awaited separately; its text begins with the display name, then the
        // error message.
        Until(() => dialogs.Count == 1);
        Assert.Contains("Delta Dienst: Der Dienst \"Delta Dienst\" ist deaktiviert", dialogs[0]);
    }

    [Fact]
    public void StopAsksForSeveralAndReportsServiceThatCannotBeStopped()
    {
        var form = Open();
        Row(form, "AppAlpha").Checked = true;
        Row(form, "Spooler").Checked = true;

        var dialogs = AnswerDialogs(DialogResult.No);
        Find<Button>(form, "btnStop").PerformClick();
        Until(() => dialogs.Count == 1);
        Assert.StartsWith("2 Dienste wirklich beenden?", dialogs[0]);
        Assert.Equal("Running", StatusOf("AppAlpha"));

        // A new collector starts a fresh list, so the confirmation is dialogs[0] and the error for
        // Spooler, still StartPending, is dialogs[1].
        dialogs = AnswerDialogs(DialogResult.Yes);
        Click(form, "btnStop", () => Status(form).StartsWith("1 von 2"));
        Assert.Equal("1 von 2 Diensten beendet. 1 Fehler.", Status(form));
        Assert.Equal("Stopped", StatusOf("AppAlpha"));
        Until(() => dialogs.Count == 2);
        Assert.Contains("kann im aktuellen Zustand nicht beendet werden", dialogs[1]);
    }

    [Fact]
    public void RestartLeavesRunningAndStoppedServicesRunning()
    {
        var form = Open();
        Row(form, "AppAlpha").Checked = true;
        Row(form, "AppBeta").Checked = true;

        // Both succeed although only AppAlpha was running, so restarting a stopped service simply
        // starts it.
        Click(form, "btnRestart", () => Status(form).StartsWith("2 von 2"));

        Assert.Equal("2 von 2 Diensten neu gestartet.", Status(form));
        Assert.Equal("Running", StatusOf("AppAlpha"));
        Assert.Equal("Running", StatusOf("AppBeta"));
    }

    [Fact]
    public void CheckAllAndNoneSetTitleAndButtonsFollowTheTargets()
    {
        var form = Open();

        Find<Button>(form, "btnCheckAll").PerformClick();
        Assert.Equal(Title + " – 5 markiert", form.Text);
        Assert.True(Find<Button>(form, "btnStart").Enabled);

        Find<Button>(form, "btnCheckNone").PerformClick();
        Assert.Equal(Title, form.Text);
        Assert.False(Find<Button>(form, "btnStop").Enabled);

        // With none checked the selection decides: AppDelta is stopped and disabled, so none of
        // the three buttons is enabled.
        Row(form, "AppDelta").Selected = true;
        Assert.Equal(Title + " – 1 ausgewählt", form.Text);
        Assert.Equal(new[] { false, false, false }, Enabled(form));

        Row(form, "AppDelta").Selected = false;
        Row(form, "AppAlpha").Selected = true;
        Assert.Equal(new[] { false, true, true }, Enabled(form));
    }

    private static bool[] Enabled(Form form) =>
        new[] { "btnStart", "btnStop", "btnRestart" }.Select(b => Find<Button>(form, b).Enabled).ToArray();

    [Fact]
    public void ColumnClickSortsByThatColumnAndAgainReverses()
    {
        var form = Open();
        var list = List(form);

        // Column 1 holds the service name; the first click sorts ascending, a second click on the
        // same column descending.
        Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
        Assert.Equal(new[] { "AppAlpha", "AppBeta", "AppDelta", "AppGamma", "Spooler" }, ServiceNames(form));

        Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
        Assert.Equal(new[] { "Spooler", "AppGamma", "AppDelta", "AppBeta", "AppAlpha" }, ServiceNames(form));
    }

    [Fact]
    public void ClosingSavesSettingsThatTheNextStartRestores()
    {
        var form = Open();
        Find<ComboBox>(form, "cboPrefix").Text = "app";
        Click(form, "btnFilter", () => Status(form).Contains("app"));
        Find<CheckBox>(form, "chkDisplayName").Checked = true;
        Find<CheckBox>(form, "chkAutoRefresh").Checked = true;
        // Closing saves the prefix, its history and both check boxes into this test's settings
        // folder, which the next form reads.
        form.Close();

        var next = Open();

        Assert.Equal("app", Find<ComboBox>(next, "cboPrefix").Text);
        Assert.Equal(new object[] { "app" }, Find<ComboBox>(next, "cboPrefix").Items.Cast<object>());
        Assert.True(Find<CheckBox>(next, "chkDisplayName").Checked);
        Assert.True(Find<CheckBox>(next, "chkAutoRefresh").Checked);
        // The restored display-name search lets Spooler match again, giving 5.
        Assert.Equal("5 Dienste mit Prefix \"app\" gefunden.", Status(next));
    }

    [Fact]
    public void ClosingDuringAnOperationAsksAndNoKeepsTheWindowOpen()
    {
        var form = Open();
        // Spooler is StartPending, so starting it waits for Running and the operation stays in
        // progress.
        Row(form, "Spooler").Selected = true;
        Find<Button>(form, "btnStart").PerformClick();
        Until(() => Status(form).StartsWith("Starten"));

        var dialogs = AnswerDialogs(DialogResult.No);
        form.Close();
        Assert.Single(dialogs);
        Assert.True(form.Visible);

        ReplaceInFile("Druckdienst\tStartPending", "Druckdienst\tRunning");
        Until(() => Status(form) == "1 von 1 Diensten gestartet.");
    }
}
