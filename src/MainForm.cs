/*
 * Shows the local services that match a prefix in a ListView and starts, stops or restarts the
 * checked items, or the selected ones when nothing is checked. Settings are read when the form is
 * built, put into the controls on Load and written back on closing. Refreshes fetch services on a
 * worker thread and then update the list rows in place, so check marks and selection stay as they
 * were. Three flags work together: _loading keeps restored settings from firing filter events,
 * _refreshing drops refreshes that overlap, and _busy allows only one service operation at a time.
 */
using System.Collections;
using System.ComponentModel;
using System.ServiceProcess;

namespace Valreza.ServiceControl;

public partial class MainForm : Form
{
    private readonly AppSettings _settings = AppSettings.Load();
    private readonly ListViewColumnSorter _sorter = new();

    /// <summary>
    /// Stays true until Load has restored the controls, because chkDisplayName.CheckedChanged is
    /// wired to btnFilter_Click and would otherwise refresh the list and remember the prefix during
    /// restore.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// A refresh requested while another is still awaiting is dropped, not queued.
    /// </summary>
    private bool _refreshing;
    private bool _busy;
    /// <summary>
    /// One bold font is shared by every status cell and is disposed once, when the form closes.
    /// </summary>
    private Font? _boldFont;

    public MainForm()
    {
        InitializeComponent();
        lvServices.ListViewItemSorter = _sorter;
        _boldFont = new Font(lvServices.Font, FontStyle.Bold);
        FormClosed += (_, _) => _boldFont?.Dispose();
    }

    private async void MainForm_Load(object? sender, EventArgs e)
    {
        cboPrefix.Items.AddRange(_settings.RecentPrefixes.Cast<object>().ToArray());
        cboPrefix.Text = _settings.Prefix;
        chkDisplayName.Checked = _settings.SearchDisplayName;
        // If the saved setting is true, this fires chkAutoRefresh_CheckedChanged, which starts the
        // timer.
        chkAutoRefresh.Checked = _settings.AutoRefresh;
        _loading = false;

        UpdateButtons();
        // The startup prefix is not passed to RememberPrefix, so opening the form does not reorder
        // the recent list.
        await RefreshServicesAsync(rememberPrefix: false);
    }

    private void MainForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        if (_busy &&
            MessageBox.Show(this, "Es läuft noch ein Vorgang. Trotzdem beenden?",
                Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
        {
            e.Cancel = true;
            return;
        }

        // These are reached only when closing was not cancelled, so a cancelled close saves
        // nothing.
        _settings.Prefix = cboPrefix.Text.Trim();
        _settings.SearchDisplayName = chkDisplayName.Checked;
        _settings.AutoRefresh = chkAutoRefresh.Checked;
        _settings.Save();
    }

    // --- Filtern / Aktualisieren --------------------------------------------

    private async void btnFilter_Click(object? sender, EventArgs e)
    {
        if (_loading) return;
        await RefreshServicesAsync(rememberPrefix: true);
    }

    private async void cboPrefix_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Enter) return;
        // Marks the Enter key as handled so the combo box never receives that keystroke.
        e.SuppressKeyPress = true;
        await RefreshServicesAsync(rememberPrefix: true);
    }

    private void chkAutoRefresh_CheckedChanged(object? sender, EventArgs e)
    {
        // The timer ticks every 3000 ms only while this box is checked.
        refreshTimer.Enabled = chkAutoRefresh.Checked;
    }

    private async void refreshTimer_Tick(object? sender, EventArgs e)
    {
        // Runs silently so a timer tick never overwrites the status text, including the progress
        // of a running operation.
        await RefreshServicesAsync(rememberPrefix: false, silent: true);
    }

    private async Task RefreshServicesAsync(bool rememberPrefix, bool silent = false)
    {
        if (_refreshing) return;
        _refreshing = true;

        // Both inputs are read on the UI thread before Task.Run, because the worker must not touch
        // controls.
        var prefix = cboPrefix.Text.Trim();
        var includeDisplayName = chkDisplayName.Checked;

        try
        {
            if (rememberPrefix) RememberPrefix(prefix);

            var list = await Task.Run(() => ServiceManager.GetServices(prefix, includeDisplayName));
            // After the await, execution is back on the UI thread, so ApplyServices can change the
            // ListView.
            ApplyServices(list);

            // While _busy is set, the status line belongs to RunOperationAsync and keeps its
            // progress text.
            if (!silent && !_busy)
            {
                SetStatus(prefix.Length == 0
                    ? $"{list.Count} Dienste gefunden (kein Prefix gesetzt)."
                    : $"{list.Count} Dienste mit Prefix \"{prefix}\" gefunden.");
            }
        }
        catch (Exception ex)
        {
            if (!silent) SetStatus("Fehler beim Laden der Dienste: " + ex.Message);
        }
        finally
        {
            _refreshing = false;
        }
    }

    private void ApplyServices(List<ServiceInfo> services)
    {
        // Existing rows are matched by service name, ignoring case, so that a refresh updates each
        // row in place.
        var existing = lvServices.Items.Cast<ListViewItem>()
            .ToDictionary(i => ((ServiceInfo)i.Tag!).ServiceName, StringComparer.OrdinalIgnoreCase);
        var fresh = new HashSet<string>(services.Select(s => s.ServiceName), StringComparer.OrdinalIgnoreCase);

        lvServices.BeginUpdate();
        try
        {
            // Verschwundene Dienste entfernen
            foreach (var (name, item) in existing)
            {
                if (!fresh.Contains(name)) lvServices.Items.Remove(item);
            }

            // Neue hinzufügen / vorhandene aktualisieren
            foreach (var svc in services)
            {
                // The service-name cell is left alone because it is the matching key.
                if (existing.TryGetValue(svc.ServiceName, out var item))
                {
                    item.Tag = svc;
                    item.SubItems[0].Text = svc.DisplayName;
                    item.SubItems[2].Text = ServiceManager.StatusText(svc.Status);
                    item.SubItems[3].Text = ServiceManager.StartTypeText(svc.StartType);
                }
                else
                {
                    // This must be false, or the per-cell colours and font set in ApplyStatusColor
                    // would be ignored.
                    item = new ListViewItem(svc.DisplayName) { Tag = svc, UseItemStyleForSubItems = false };
                    item.SubItems.Add(svc.ServiceName);
                    item.SubItems.Add(ServiceManager.StatusText(svc.Status));
                    item.SubItems.Add(ServiceManager.StartTypeText(svc.StartType));
                    lvServices.Items.Add(item);
                }

                ApplyStatusColor(item, svc);
            }

            // Updated and appended rows do not move on their own, so the current sort is applied
            // again.
            lvServices.Sort();
        }
        finally
        {
            lvServices.EndUpdate();
        }

        // Status changes can change which buttons are enabled for the current targets.
        UpdateButtons();
    }

    private void ApplyStatusColor(ListViewItem item, ServiceInfo svc)
    {
        var statusItem = item.SubItems[2];
        // Any state other than Running or Stopped, such as a pending start, shows orange.
        statusItem.ForeColor = svc.Status switch
        {
            ServiceControllerStatus.Running => Color.ForestGreen,
            ServiceControllerStatus.Stopped => Color.Firebrick,
            _ => Color.DarkOrange,
        };
        statusItem.Font = _boldFont;

        // Deaktivierte Dienste ausgegraut
        var color = svc.StartType == ServiceStartMode.Disabled ? SystemColors.GrayText : SystemColors.WindowText;
        item.SubItems[0].ForeColor = color;
        item.SubItems[1].ForeColor = color;
        item.SubItems[3].ForeColor = color;
    }

    private void RememberPrefix(string prefix)
    {
        if (prefix.Length == 0) return;

        // Dedupes ignoring case, moves the prefix to the front and keeps at most 15; with 15
        // stored, a new prefix makes 16 and the oldest at index 15 is removed.
        _settings.RecentPrefixes.RemoveAll(p => string.Equals(p, prefix, StringComparison.OrdinalIgnoreCase));
        _settings.RecentPrefixes.Insert(0, prefix);
        if (_settings.RecentPrefixes.Count > 15)
            _settings.RecentPrefixes.RemoveRange(15, _settings.RecentPrefixes.Count - 15);

        // Dropdown neu aufbauen, ohne den aktuellen Text zu verlieren
        var current = cboPrefix.Text;
        cboPrefix.BeginUpdate();
        cboPrefix.Items.Clear();
        cboPrefix.Items.AddRange(_settings.RecentPrefixes.Cast<object>().ToArray());
        cboPrefix.EndUpdate();
        cboPrefix.Text = current;
        cboPrefix.SelectionStart = current.Length;
    }

    // --- Dienste starten / stoppen / neu starten -----------------------------

    private async void btnStart_Click(object? sender, EventArgs e)
    {
        await RunOperationAsync("Starten", "gestartet", s => ServiceManager.Start(s.ServiceName));
    }

    private async void btnStop_Click(object? sender, EventArgs e)
    {
        // The list is built once and passed on, so the services shown in the confirmation are
        // exactly the ones that get stopped. Only more than one target asks for confirmation.
        var targets = GetTargets();
        if (targets.Count > 1 &&
            MessageBox.Show(this, $"{targets.Count} Dienste wirklich beenden?\n\n" +
                                  string.Join("\n", targets.Select(t => "• " + t.DisplayName)),
                Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }

        await RunOperationAsync("Beenden", "beendet", s => ServiceManager.Stop(s.ServiceName), targets);
    }

    private async void btnRestart_Click(object? sender, EventArgs e)
    {
        await RunOperationAsync("Neustart", "neu gestartet", s => ServiceManager.Restart(s.ServiceName));
    }

    private async Task RunOperationAsync(string actionName, string pastTense, Action<ServiceInfo> action,
        List<ServiceInfo>? targets = null)
    {
        targets ??= GetTargets();
        // A second operation started while one runs is ignored.
        if (targets.Count == 0 || _busy) return;

        _busy = true;
        UpdateButtons();
        progressBar.Visible = true;

        var errors = new List<string>();
        var done = 0;

        foreach (var svc in targets)
        {
            SetStatus($"{actionName}: {svc.DisplayName} ({done + 1}/{targets.Count}) …");
            try
            {
                // Each action blocks a worker thread, not the UI. A failure is recorded and the
                // loop moves on to the next service.
                await Task.Run(() => action(svc));
            }
            catch (Exception ex)
            {
                errors.Add($"{svc.DisplayName}: {DescribeError(ex)}");
            }
            done++;
            // Refreshing after each service shows progress in the list. It is skipped if a timer
            // refresh is still running.
            await RefreshServicesAsync(rememberPrefix: false, silent: true);
        }

        progressBar.Visible = false;
        // _busy is cleared first so the final refresh and UpdateButtons see the idle state.
        _busy = false;
        await RefreshServicesAsync(rememberPrefix: false, silent: true);
        UpdateButtons();

        // With 3 targets and 1 error, the status reads "2 von 3" followed by "1 Fehler.".
        var okCount = targets.Count - errors.Count;
        SetStatus($"{okCount} von {targets.Count} Diensten {pastTense}." +
                  (errors.Count > 0 ? $" {errors.Count} Fehler." : ""));

        if (errors.Count > 0)
        {
            MessageBox.Show(this, actionName + " fehlgeschlagen für:\n\n" + string.Join("\n\n", errors),
                Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static string DescribeError(Exception ex)
    {
        // For a ServiceController error that wraps a Win32Exception, the inner message is shown
        // because it holds the system's reason.
        return ex switch
        {
            System.ServiceProcess.TimeoutException => "Zeitüberschreitung – der Dienst hat den Zielstatus nicht rechtzeitig erreicht.",
            InvalidOperationException ioe when ioe.InnerException is Win32Exception w => w.Message,
            _ => ex.Message,
        };
    }

    // --- Auswahl / Markierung -----------------------------------------------

    private List<ServiceInfo> GetTargets()
    {
        // Checked items take priority. The selection counts only when nothing is checked. Every
        // Tag is a ServiceInfo set in ApplyServices.
        IEnumerable<ListViewItem> source = lvServices.CheckedItems.Count > 0
            ? lvServices.CheckedItems.Cast<ListViewItem>()
            : lvServices.SelectedItems.Cast<ListViewItem>();

        return source.Select(i => (ServiceInfo)i.Tag!).ToList();
    }

    private void lvServices_ItemChecked(object? sender, ItemCheckedEventArgs e) => UpdateButtons();

    private void lvServices_SelectedIndexChanged(object? sender, EventArgs e) => UpdateButtons();

    private void lvServices_ColumnClick(object? sender, ColumnClickEventArgs e)
    {
        // Clicking the sorted column again flips the order; clicking another column sorts it
        // ascending.
        if (e.Column == _sorter.Column)
        {
            _sorter.Order = _sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        }
        else
        {
            _sorter.Column = e.Column;
            _sorter.Order = SortOrder.Ascending;
        }

        lvServices.Sort();
    }

    private void btnCheckAll_Click(object? sender, EventArgs e) => SetAllChecked(true);

    private void btnCheckNone_Click(object? sender, EventArgs e) => SetAllChecked(false);

    private void SetAllChecked(bool value)
    {
        lvServices.BeginUpdate();
        // Each change fires ItemChecked, so UpdateButtons runs once per item.
        foreach (ListViewItem item in lvServices.Items) item.Checked = value;
        lvServices.EndUpdate();
    }

    // --- Hilfsfunktionen -----------------------------------------------------

    private void UpdateButtons()
    {
        var targets = GetTargets();
        var any = targets.Count > 0;

        // A button is enabled if any target qualifies. For one running service and one stopped
        // disabled service, Start is off while Stop and Restart are on.
        btnStart.Enabled = !_busy && targets.Any(t => t.Status != ServiceControllerStatus.Running
                                                      && t.StartType != ServiceStartMode.Disabled);
        btnStop.Enabled = !_busy && targets.Any(t => t.Status != ServiceControllerStatus.Stopped);
        btnRestart.Enabled = !_busy && targets.Any(t => t.StartType != ServiceStartMode.Disabled);
        btnFilter.Enabled = !_busy;
        btnCheckAll.Enabled = btnCheckNone.Enabled = lvServices.Items.Count > 0;

        // The title shows whether the count comes from checked or from selected items, matching
        // how GetTargets chose.
        var mode = lvServices.CheckedItems.Count > 0 ? "markiert" : "ausgewählt";
        Text = any ? $"VALREZA Service Controller – {targets.Count} {mode}" : "VALREZA Service Controller";
    }

    private void SetStatus(string text)
    {
        lblStatus.Text = text;
    }
}

/// <summary>Sortierung der Spalten per Klick auf den Spaltenkopf.</summary>
internal sealed class ListViewColumnSorter : IComparer
{
    /// <summary>
    /// Index into SubItems. The default 0 sorts by display name.
    /// </summary>
    public int Column { get; set; }
    public SortOrder Order { get; set; } = SortOrder.Ascending;

    public int Compare(object? x, object? y)
    {
        if (x is not ListViewItem a || y is not ListViewItem b) return 0;

        // Compares the displayed text, so status and start type sort by their labels, ignoring
        // case in the current culture.
        int result = string.Compare(a.SubItems[Column].Text, b.SubItems[Column].Text,
            StringComparison.CurrentCultureIgnoreCase);

        // Descending order just negates the ascending result.
        return Order == SortOrder.Descending ? -result : result;
    }
}
