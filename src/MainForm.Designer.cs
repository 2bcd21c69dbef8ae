namespace Valreza.ServiceControl;

partial class MainForm
{
    private System.ComponentModel.IContainer? components = null;

    private System.Windows.Forms.FlowLayoutPanel topPanel;
    private System.Windows.Forms.Label lblPrefix;
    private System.Windows.Forms.ComboBox cboPrefix;
    private System.Windows.Forms.CheckBox chkDisplayName;
    private System.Windows.Forms.Button btnFilter;
    private System.Windows.Forms.CheckBox chkAutoRefresh;

    private System.Windows.Forms.ListView lvServices;
    private System.Windows.Forms.ColumnHeader colDisplayName;
    private System.Windows.Forms.ColumnHeader colServiceName;
    private System.Windows.Forms.ColumnHeader colStatus;
    private System.Windows.Forms.ColumnHeader colStartType;

    private System.Windows.Forms.FlowLayoutPanel bottomPanel;
    private System.Windows.Forms.Button btnStart;
    private System.Windows.Forms.Button btnStop;
    private System.Windows.Forms.Button btnRestart;
    private System.Windows.Forms.Button btnRefresh;
    private System.Windows.Forms.Button btnCheckAll;
    private System.Windows.Forms.Button btnCheckNone;

    private System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.ToolStripStatusLabel lblStatus;
    private System.Windows.Forms.ToolStripProgressBar progressBar;

    private System.Windows.Forms.Timer refreshTimer;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();

        topPanel = new System.Windows.Forms.FlowLayoutPanel();
        lblPrefix = new System.Windows.Forms.Label();
        cboPrefix = new System.Windows.Forms.ComboBox();
        chkDisplayName = new System.Windows.Forms.CheckBox();
        btnFilter = new System.Windows.Forms.Button();
        chkAutoRefresh = new System.Windows.Forms.CheckBox();

        lvServices = new System.Windows.Forms.ListView();
        colDisplayName = new System.Windows.Forms.ColumnHeader();
        colServiceName = new System.Windows.Forms.ColumnHeader();
        colStatus = new System.Windows.Forms.ColumnHeader();
        colStartType = new System.Windows.Forms.ColumnHeader();

        bottomPanel = new System.Windows.Forms.FlowLayoutPanel();
        btnStart = new System.Windows.Forms.Button();
        btnStop = new System.Windows.Forms.Button();
        btnRestart = new System.Windows.Forms.Button();
        btnRefresh = new System.Windows.Forms.Button();
        btnCheckAll = new System.Windows.Forms.Button();
        btnCheckNone = new System.Windows.Forms.Button();

        statusStrip = new System.Windows.Forms.StatusStrip();
        lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
        progressBar = new System.Windows.Forms.ToolStripProgressBar();

        refreshTimer = new System.Windows.Forms.Timer(components);

        topPanel.SuspendLayout();
        bottomPanel.SuspendLayout();
        statusStrip.SuspendLayout();
        SuspendLayout();

        //
        // topPanel
        //
        topPanel.Controls.Add(lblPrefix);
        topPanel.Controls.Add(cboPrefix);
        topPanel.Controls.Add(btnFilter);
        topPanel.Controls.Add(chkDisplayName);
        topPanel.Controls.Add(chkAutoRefresh);
        topPanel.Dock = System.Windows.Forms.DockStyle.Top;
        topPanel.AutoSize = true;
        topPanel.Padding = new System.Windows.Forms.Padding(8, 8, 8, 4);
        topPanel.Name = "topPanel";
        //
        // lblPrefix
        //
        lblPrefix.AutoSize = true;
        lblPrefix.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
        lblPrefix.Name = "lblPrefix";
        lblPrefix.Text = "Prefix:";
        //
        // cboPrefix
        //
        cboPrefix.Width = 240;
        cboPrefix.Name = "cboPrefix";
        cboPrefix.KeyDown += cboPrefix_KeyDown;
        cboPrefix.SelectionChangeCommitted += btnFilter_Click;
        //
        // btnFilter
        //
        btnFilter.AutoSize = true;
        btnFilter.Name = "btnFilter";
        btnFilter.Text = "&Filtern";
        btnFilter.Click += btnFilter_Click;
        //
        // chkDisplayName
        //
        chkDisplayName.AutoSize = true;
        chkDisplayName.Margin = new System.Windows.Forms.Padding(12, 6, 3, 3);
        chkDisplayName.Name = "chkDisplayName";
        chkDisplayName.Text = "Anzeigename einbeziehen";
        chkDisplayName.CheckedChanged += btnFilter_Click;
        //
        // chkAutoRefresh
        //
        chkAutoRefresh.AutoSize = true;
        chkAutoRefresh.Margin = new System.Windows.Forms.Padding(12, 6, 3, 3);
        chkAutoRefresh.Name = "chkAutoRefresh";
        chkAutoRefresh.Text = "Automatisch aktualisieren";
        chkAutoRefresh.CheckedChanged += chkAutoRefresh_CheckedChanged;

        //
        // lvServices
        //
        lvServices.CheckBoxes = true;
        lvServices.FullRowSelect = true;
        lvServices.GridLines = true;
        lvServices.HideSelection = false;
        lvServices.View = System.Windows.Forms.View.Details;
        lvServices.Dock = System.Windows.Forms.DockStyle.Fill;
        lvServices.Name = "lvServices";
        lvServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { colDisplayName, colServiceName, colStatus, colStartType });
        lvServices.ColumnClick += lvServices_ColumnClick;
        lvServices.ItemChecked += lvServices_ItemChecked;
        lvServices.SelectedIndexChanged += lvServices_SelectedIndexChanged;
        //
        // columns
        //
        colDisplayName.Text = "Anzeigename";
        colDisplayName.Width = 320;
        colServiceName.Text = "Dienstname";
        colServiceName.Width = 220;
        colStatus.Text = "Status";
        colStatus.Width = 130;
        colStartType.Text = "Starttyp";
        colStartType.Width = 110;

        //
        // bottomPanel
        //
        bottomPanel.Controls.Add(btnStart);
        bottomPanel.Controls.Add(btnStop);
        bottomPanel.Controls.Add(btnRestart);
        bottomPanel.Controls.Add(btnRefresh);
        bottomPanel.Controls.Add(btnCheckAll);
        bottomPanel.Controls.Add(btnCheckNone);
        bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        bottomPanel.AutoSize = true;
        bottomPanel.Padding = new System.Windows.Forms.Padding(8, 4, 8, 8);
        bottomPanel.Name = "bottomPanel";
        //
        // btnStart
        //
        btnStart.Name = "btnStart";
        btnStart.Text = "▶  &Starten";
        btnStart.Size = new System.Drawing.Size(110, 30);
        btnStart.Click += btnStart_Click;
        //
        // btnStop
        //
        btnStop.Name = "btnStop";
        btnStop.Text = "■  St&oppen";
        btnStop.Size = new System.Drawing.Size(110, 30);
        btnStop.Click += btnStop_Click;
        //
        // btnRestart
        //
        btnRestart.Name = "btnRestart";
        btnRestart.Text = "⟳  &Neu starten";
        btnRestart.Size = new System.Drawing.Size(110, 30);
        btnRestart.Click += btnRestart_Click;
        //
        // btnRefresh
        //
        btnRefresh.Margin = new System.Windows.Forms.Padding(24, 3, 3, 3);
        btnRefresh.Name = "btnRefresh";
        btnRefresh.Text = "&Aktualisieren";
        btnRefresh.Size = new System.Drawing.Size(110, 30);
        btnRefresh.Click += btnFilter_Click;
        //
        // btnCheckAll
        //
        btnCheckAll.Margin = new System.Windows.Forms.Padding(24, 3, 3, 3);
        btnCheckAll.Name = "btnCheckAll";
        btnCheckAll.Text = "Alle markieren";
        btnCheckAll.Size = new System.Drawing.Size(110, 30);
        btnCheckAll.Click += btnCheckAll_Click;
        //
        // btnCheckNone
        //
        btnCheckNone.Name = "btnCheckNone";
        btnCheckNone.Text = "Keine markieren";
        btnCheckNone.Size = new System.Drawing.Size(110, 30);
        btnCheckNone.Click += btnCheckNone_Click;

        //
        // statusStrip
        //
        statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { lblStatus, progressBar });
        statusStrip.Name = "statusStrip";
        //
        // lblStatus
        //
        lblStatus.Name = "lblStatus";
        lblStatus.Spring = true;
        lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // progressBar
        //
        progressBar.Name = "progressBar";
        progressBar.Size = new System.Drawing.Size(160, 16);
        progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        progressBar.Visible = false;

        //
        // refreshTimer
        //
        refreshTimer.Interval = 3000;
        refreshTimer.Tick += refreshTimer_Tick;

        //
        // MainForm
        //
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        MinimumSize = new System.Drawing.Size(720, 360);
        ClientSize = new System.Drawing.Size(900, 560);
        Controls.Add(lvServices);
        Controls.Add(topPanel);
        Controls.Add(bottomPanel);
        Controls.Add(statusStrip);
        Name = "MainForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        Text = "VALREZA Service Controller";
        Load += MainForm_Load;
        FormClosing += MainForm_FormClosing;

        topPanel.ResumeLayout(false);
        topPanel.PerformLayout();
        bottomPanel.ResumeLayout(false);
        statusStrip.ResumeLayout(false);
        statusStrip.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
