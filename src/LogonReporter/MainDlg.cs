/*
 * Loads a TaskInfo profile into the form's controls in the constructor and holds the two
 * CollectConfiguration values in fields. The Collection and Reporting buttons pass those fields
 * through AdvancedForm and store what it returns. OkButton_Click reads every control back into the
 * same profile, stores the two configuration fields and calls Save. Cancel writes nothing to the
 * profile. WndProc watches system menu commands and shows the About box when its item is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EllaVanLib;

namespace LogonReporter
{
    /// <summary>
    /// Configurator window. It edits the profile that the notifier reads; only OK writes the
    /// profile back and saves it, Cancel leaves the settings file unchanged.
    /// </summary>
    public class MainDlg : Form
    {
        #region Members

        /// <summary>
        /// Windows message for system menu commands; WndProc checks each message against it.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// WndProc compares a system command's WParam with this value to decide whether to show
        /// About.
        /// </summary>
        private const int IDM_ABOUT = 775;

        /// <summary>
        /// The profile given to the constructor; nothing is written to it until OK.
        /// </summary>
        private TaskInfo m_Profile;

        /// <summary>
        /// Copies kept until OK, so that Cancel discards what the advanced dialogs returned.
        /// </summary>
        private CollectConfiguration m_CollectConfiguration;
        /// <summary>
        /// Handled like m_CollectConfiguration, through ReportingButton_Click.
        /// </summary>
        private CollectConfiguration m_ReportingConfiguration;

        #endregion

        public MainDlg(TaskInfo profile)
        {
            // Must run first, because every control field is null until InitializeComponent
            // creates it.
            InitializeComponent();
            Icon = ResourceStrings.GetIcon();
            Text = Program.Title;

            // add to the system menu a menu item with "About..."
            About.AppendSystemMenu(Handle.ToInt32());

            m_Profile = profile;
            m_CollectConfiguration = profile.CollectConfiguration;
            m_ReportingConfiguration = profile.ReportingConfiguration;

            domainTextBox.Text = profile.Domain;
            // Each box shows one flag bit; for DomainController | Workstation the first and third
            // boxes are checked and Server is not.
            domainControllerCheckBox.Checked = (profile.ComputerType & ComputerType.DomainController) == ComputerType.DomainController;
            serverCheckBox.Checked = (profile.ComputerType & ComputerType.Server) == ComputerType.Server;
            workstationCheckBox.Checked = (profile.ComputerType & ComputerType.Workstation) == ComputerType.Workstation;
            repositoryPathTextBox.Text = profile.RepositoryPath;
            useAgentsCheckBox.Checked = profile.UseAgents;
            granularAuditCheckBox.Checked = profile.IsGranularAudit;
            fromOuOnlyCheckBox.Checked = profile.FromOuOnly;
            // JoinLines turns a null list into empty text, so a profile without these lists still
            // loads.
            ousTextBox.Text = JoinLines(profile.Ous);
            excludedComputersCheckBox.Checked = profile.IsExcludedComputers;
            excludedComputersTextBox.Text = JoinLines(profile.ExcludedComputerSIDs);
            longArchivingCheckBox.Checked = profile.UseLongArchiving;
            // NumericUpDown throws for a value outside its range, so a stored value is clamped.
            longArchivingPeriodUpDown.Value = Clamp(profile.LongArchivingPeriod, longArchivingPeriodUpDown);
            emailsTextBox.Text = JoinLines(profile.Emails);
            smtpServerTextBox.Text = profile.SmtpServer;
            smtpPortUpDown.Value = Clamp(profile.SmtpPort, smtpPortUpDown);
            smtpFromTextBox.Text = profile.SmtpFrom;
            sendMailCheckBox.Checked = profile.SendMail;
            // DailyReportTime is added to today's midnight, so 08:30 shows as today 08:30; the
            // HH:mm format hides the date.
            dailyReportTimePicker.Value = DateTime.Today.Add(profile.DailyReportTime);
            resolveIPCheckBox.Checked = profile.ResolveIP;
        }

        #region Methods

        /// <summary>
        /// Joins with Environment.NewLine, one item a line, which SplitLines splits again on OK.
        /// </summary>
        private static string JoinLines(List<string> items)
        {
            return items == null ? string.Empty : string.Join(Environment.NewLine, items.ToArray());
        }

        /// <summary>
        /// Splits on line breaks, trims each line and drops the empty ones.
        /// </summary>
        private static List<string> SplitLines(string text)
        {
            List<string> result = new List<string>();
            // RemoveEmptyEntries drops the empty piece between \r and \n, so "a\r\n\r\n  b \r\n"
            // gives "a" and "  b ", trimmed to "a" and "b"; the length check also drops lines of
            // spaces only.
            foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string item = line.Trim();
                if (item.Length > 0)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        private static decimal Clamp(int value, NumericUpDown upDown)
        {
            // With the archiving range 1 to 100, a stored 0 becomes 1, 250 becomes 100 and 5 stays
            // 5.
            return Math.Min(Math.Max((decimal)value, upDown.Minimum), upDown.Maximum);
        }

        /// <summary>
        /// Shows AdvancedForm on configuration; returns the edited copy on OK, otherwise the
        /// configuration passed in.
        /// </summary>
        private CollectConfiguration EditConfiguration(CollectConfiguration configuration)
        {
            // The using block disposes the form, so its Configuration is read inside the block.
            using (AdvancedForm form = new AdvancedForm())
            {
                form.Configuration = configuration;
                // Any result other than OK, such as Cancel or closing the window, returns the
                // value passed in.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    return form.Configuration;
                }
            }
            return configuration;
        }

        #endregion

        #region Event handlers

        private void CollectionButton_Click(object sender, EventArgs e)
        {
            // Only this field changes here; the profile gets it when OK runs.
            m_CollectConfiguration = EditConfiguration(m_CollectConfiguration);
        }

        private void ReportingButton_Click(object sender, EventArgs e)
        {
            m_ReportingConfiguration = EditConfiguration(m_ReportingConfiguration);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Built from None, so only boxes checked now set bits: Server and Workstation give
            // Server | Workstation, and no boxes give None.
            ComputerType computerType = ComputerType.None;
            if (domainControllerCheckBox.Checked)
                computerType |= ComputerType.DomainController;
            if (serverCheckBox.Checked)
                computerType |= ComputerType.Server;
            if (workstationCheckBox.Checked)
                computerType |= ComputerType.Workstation;

            // Single-line text is trimmed; the multiline lists go through SplitLines, so blank and
            // space-only lines are not stored.
            m_Profile.Domain = domainTextBox.Text.Trim();
            m_Profile.ComputerType = computerType;
            m_Profile.RepositoryPath = repositoryPathTextBox.Text.Trim();
            m_Profile.UseAgents = useAgentsCheckBox.Checked;
            m_Profile.IsGranularAudit = granularAuditCheckBox.Checked;
            m_Profile.FromOuOnly = fromOuOnlyCheckBox.Checked;
            m_Profile.Ous = SplitLines(ousTextBox.Text);
            m_Profile.IsExcludedComputers = excludedComputersCheckBox.Checked;
            m_Profile.ExcludedComputerSIDs = SplitLines(excludedComputersTextBox.Text);
            m_Profile.UseLongArchiving = longArchivingCheckBox.Checked;
            // The up-down ranges of 1 to 100 and 1 to 65535 fit in int.
            m_Profile.LongArchivingPeriod = (int)longArchivingPeriodUpDown.Value;
            m_Profile.Emails = SplitLines(emailsTextBox.Text);
            m_Profile.SmtpServer = smtpServerTextBox.Text.Trim();
            m_Profile.SmtpPort = (int)smtpPortUpDown.Value;
            m_Profile.SmtpFrom = smtpFromTextBox.Text.Trim();
            m_Profile.SendMail = sendMailCheckBox.Checked;
            // Only the time of day is kept; the picker's date is dropped.
            m_Profile.DailyReportTime = dailyReportTimePicker.Value.TimeOfDay;
            m_Profile.ResolveIP = resolveIPCheckBox.Checked;
            // Each field still holds the value read in the constructor unless AdvancedForm
            // returned OK.
            m_Profile.CollectConfiguration = m_CollectConfiguration;
            m_Profile.ReportingConfiguration = m_ReportingConfiguration;

            // If Save throws, the two lines below are not reached and the dialog stays open.
            m_Profile.Save();

            // Tells the code that showed this dialog that the profile was saved.
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void WndProc(ref Message m)
        {
            try
            {
                // Every message gets the normal handling first; only then is the About command
                // checked.
                base.WndProc(ref m);
                if (m.Msg == WM_SYSCOMMAND)
                {
                    IntPtr sysCommand = m.WParam;
                    // WParam is compared whole, with no masking of its bits.
                    if (sysCommand.ToInt32() == IDM_ABOUT)
                    {
                        About.Show();
                    }
                }
            }
            catch (Exception e1)
            {
                // An exception from message handling or from About.Show is shown in a message box
                // rather than leaving WndProc.
                MessageBox.Show(e1.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Windows Forms Designer

        // required designer variable
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label domainLabel;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.Label computersLabel;
        private System.Windows.Forms.CheckBox domainControllerCheckBox;
        private System.Windows.Forms.CheckBox serverCheckBox;
        private System.Windows.Forms.CheckBox workstationCheckBox;
        private System.Windows.Forms.Label repositoryPathLabel;
        private System.Windows.Forms.TextBox repositoryPathTextBox;
        private System.Windows.Forms.CheckBox useAgentsCheckBox;
        private System.Windows.Forms.CheckBox granularAuditCheckBox;
        private System.Windows.Forms.CheckBox fromOuOnlyCheckBox;
        private System.Windows.Forms.TextBox ousTextBox;
        private System.Windows.Forms.CheckBox excludedComputersCheckBox;
        private System.Windows.Forms.TextBox excludedComputersTextBox;
        private System.Windows.Forms.CheckBox longArchivingCheckBox;
        private System.Windows.Forms.NumericUpDown longArchivingPeriodUpDown;
        private System.Windows.Forms.Button collectionButton;
        private System.Windows.Forms.Label emailsLabel;
        private System.Windows.Forms.TextBox emailsTextBox;
        private System.Windows.Forms.Label smtpServerLabel;
        private System.Windows.Forms.TextBox smtpServerTextBox;
        private System.Windows.Forms.Label smtpPortLabel;
        private System.Windows.Forms.NumericUpDown smtpPortUpDown;
        private System.Windows.Forms.Label smtpFromLabel;
        private System.Windows.Forms.TextBox smtpFromTextBox;
        private System.Windows.Forms.CheckBox sendMailCheckBox;
        private System.Windows.Forms.Label dailyReportTimeLabel;
        private System.Windows.Forms.DateTimePicker dailyReportTimePicker;
        private System.Windows.Forms.CheckBox resolveIPCheckBox;
        private System.Windows.Forms.Button reportingButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless designer code creates it, hence the check.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. cancelButton is both CancelButton and set to DialogResult.Cancel, so
        /// Cancel or Esc closes the form without running any handler. okButton is AcceptButton, so
        /// Enter runs OkButton_Click, except in the multiline boxes, where AcceptsReturn makes
        /// Enter add a new line.
        /// </summary>
        private void InitializeComponent()
        {
            this.domainLabel = new System.Windows.Forms.Label();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.computersLabel = new System.Windows.Forms.Label();
            this.domainControllerCheckBox = new System.Windows.Forms.CheckBox();
            this.serverCheckBox = new System.Windows.Forms.CheckBox();
            this.workstationCheckBox = new System.Windows.Forms.CheckBox();
            this.repositoryPathLabel = new System.Windows.Forms.Label();
            this.repositoryPathTextBox = new System.Windows.Forms.TextBox();
            this.useAgentsCheckBox = new System.Windows.Forms.CheckBox();
            this.granularAuditCheckBox = new System.Windows.Forms.CheckBox();
            this.fromOuOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.ousTextBox = new System.Windows.Forms.TextBox();
            this.excludedComputersCheckBox = new System.Windows.Forms.CheckBox();
            this.excludedComputersTextBox = new System.Windows.Forms.TextBox();
            this.longArchivingCheckBox = new System.Windows.Forms.CheckBox();
            this.longArchivingPeriodUpDown = new System.Windows.Forms.NumericUpDown();
            this.collectionButton = new System.Windows.Forms.Button();
            this.emailsLabel = new System.Windows.Forms.Label();
            this.emailsTextBox = new System.Windows.Forms.TextBox();
            this.smtpServerLabel = new System.Windows.Forms.Label();
            this.smtpServerTextBox = new System.Windows.Forms.TextBox();
            this.smtpPortLabel = new System.Windows.Forms.Label();
            this.smtpPortUpDown = new System.Windows.Forms.NumericUpDown();
            this.smtpFromLabel = new System.Windows.Forms.Label();
            this.smtpFromTextBox = new System.Windows.Forms.TextBox();
            this.sendMailCheckBox = new System.Windows.Forms.CheckBox();
            this.dailyReportTimeLabel = new System.Windows.Forms.Label();
            this.dailyReportTimePicker = new System.Windows.Forms.DateTimePicker();
            this.resolveIPCheckBox = new System.Windows.Forms.CheckBox();
            this.reportingButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.longArchivingPeriodUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smtpPortUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // domainLabel
            // 
            this.domainLabel.AutoSize = true;
            this.domainLabel.Location = new System.Drawing.Point(12, 15);
            this.domainLabel.Name = "domainLabel";
            this.domainLabel.Size = new System.Drawing.Size(46, 13);
            this.domainLabel.TabIndex = 0;
            this.domainLabel.Text = "Domain:";
            // 
            // domainTextBox
            // 
            this.domainTextBox.Location = new System.Drawing.Point(110, 12);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new System.Drawing.Size(230, 20);
            this.domainTextBox.TabIndex = 1;
            // 
            // computersLabel
            // 
            this.computersLabel.AutoSize = true;
            this.computersLabel.Location = new System.Drawing.Point(12, 41);
            this.computersLabel.Name = "computersLabel";
            this.computersLabel.Size = new System.Drawing.Size(60, 13);
            this.computersLabel.TabIndex = 2;
            this.computersLabel.Text = "Computers:";
            // 
            // domainControllerCheckBox
            // 
            this.domainControllerCheckBox.AutoSize = true;
            this.domainControllerCheckBox.Location = new System.Drawing.Point(110, 40);
            this.domainControllerCheckBox.Name = "domainControllerCheckBox";
            this.domainControllerCheckBox.Size = new System.Drawing.Size(114, 17);
            this.domainControllerCheckBox.TabIndex = 3;
            this.domainControllerCheckBox.Text = "Domain controllers";
            this.domainControllerCheckBox.UseVisualStyleBackColor = true;
            // 
            // serverCheckBox
            // 
            this.serverCheckBox.AutoSize = true;
            this.serverCheckBox.Location = new System.Drawing.Point(110, 63);
            this.serverCheckBox.Name = "serverCheckBox";
            this.serverCheckBox.Size = new System.Drawing.Size(62, 17);
            this.serverCheckBox.TabIndex = 4;
            this.serverCheckBox.Text = "Servers";
            this.serverCheckBox.UseVisualStyleBackColor = true;
            // 
            // workstationCheckBox
            // 
            this.workstationCheckBox.AutoSize = true;
            this.workstationCheckBox.Location = new System.Drawing.Point(110, 86);
            this.workstationCheckBox.Name = "workstationCheckBox";
            this.workstationCheckBox.Size = new System.Drawing.Size(88, 17);
            this.workstationCheckBox.TabIndex = 5;
            this.workstationCheckBox.Text = "Workstations";
            this.workstationCheckBox.UseVisualStyleBackColor = true;
            // 
            // repositoryPathLabel
            // 
            this.repositoryPathLabel.AutoSize = true;
            this.repositoryPathLabel.Location = new System.Drawing.Point(12, 115);
            this.repositoryPathLabel.Name = "repositoryPathLabel";
            this.repositoryPathLabel.Size = new System.Drawing.Size(84, 13);
            this.repositoryPathLabel.TabIndex = 6;
            this.repositoryPathLabel.Text = "Repository path:";
            // 
            // repositoryPathTextBox
            // 
            this.repositoryPathTextBox.Location = new System.Drawing.Point(110, 112);
            this.repositoryPathTextBox.Name = "repositoryPathTextBox";
            this.repositoryPathTextBox.Size = new System.Drawing.Size(230, 20);
            this.repositoryPathTextBox.TabIndex = 7;
            // 
            // useAgentsCheckBox
            // 
            this.useAgentsCheckBox.AutoSize = true;
            this.useAgentsCheckBox.Location = new System.Drawing.Point(12, 140);
            this.useAgentsCheckBox.Name = "useAgentsCheckBox";
            this.useAgentsCheckBox.Size = new System.Drawing.Size(79, 17);
            this.useAgentsCheckBox.TabIndex = 8;
            this.useAgentsCheckBox.Text = "Use agents";
            this.useAgentsCheckBox.UseVisualStyleBackColor = true;
            // 
            // granularAuditCheckBox
            // 
            this.granularAuditCheckBox.AutoSize = true;
            this.granularAuditCheckBox.Location = new System.Drawing.Point(110, 140);
            this.granularAuditCheckBox.Name = "granularAuditCheckBox";
            this.granularAuditCheckBox.Size = new System.Drawing.Size(92, 17);
            this.granularAuditCheckBox.TabIndex = 9;
            this.granularAuditCheckBox.Text = "Granular audit";
            this.granularAuditCheckBox.UseVisualStyleBackColor = true;
            // 
            // fromOuOnlyCheckBox
            // 
            this.fromOuOnlyCheckBox.AutoSize = true;
            this.fromOuOnlyCheckBox.Location = new System.Drawing.Point(12, 165);
            this.fromOuOnlyCheckBox.Name = "fromOuOnlyCheckBox";
            this.fromOuOnlyCheckBox.Size = new System.Drawing.Size(233, 17);
            this.fromOuOnlyCheckBox.TabIndex = 10;
            this.fromOuOnlyCheckBox.Text = "Collect from these OUs only (one a line):";
            this.fromOuOnlyCheckBox.UseVisualStyleBackColor = true;
            // 
            // ousTextBox
            // 
            this.ousTextBox.AcceptsReturn = true;
            this.ousTextBox.Location = new System.Drawing.Point(12, 188);
            this.ousTextBox.Multiline = true;
            this.ousTextBox.Name = "ousTextBox";
            this.ousTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ousTextBox.Size = new System.Drawing.Size(328, 56);
            this.ousTextBox.TabIndex = 11;
            // 
            // excludedComputersCheckBox
            // 
            this.excludedComputersCheckBox.AutoSize = true;
            this.excludedComputersCheckBox.Location = new System.Drawing.Point(12, 252);
            this.excludedComputersCheckBox.Name = "excludedComputersCheckBox";
            this.excludedComputersCheckBox.Size = new System.Drawing.Size(233, 17);
            this.excludedComputersCheckBox.TabIndex = 12;
            this.excludedComputersCheckBox.Text = "Exclude these computers (one a line):";
            this.excludedComputersCheckBox.UseVisualStyleBackColor = true;
            // 
            // excludedComputersTextBox
            // 
            this.excludedComputersTextBox.AcceptsReturn = true;
            this.excludedComputersTextBox.Location = new System.Drawing.Point(12, 275);
            this.excludedComputersTextBox.Multiline = true;
            this.excludedComputersTextBox.Name = "excludedComputersTextBox";
            this.excludedComputersTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.excludedComputersTextBox.Size = new System.Drawing.Size(328, 56);
            this.excludedComputersTextBox.TabIndex = 13;
            // 
            // longArchivingCheckBox
            // 
            this.longArchivingCheckBox.AutoSize = true;
            this.longArchivingCheckBox.Location = new System.Drawing.Point(12, 340);
            this.longArchivingCheckBox.Name = "longArchivingCheckBox";
            this.longArchivingCheckBox.Size = new System.Drawing.Size(160, 17);
            this.longArchivingCheckBox.TabIndex = 14;
            this.longArchivingCheckBox.Text = "Long-term archiving, years:";
            this.longArchivingCheckBox.UseVisualStyleBackColor = true;
            // 
            // longArchivingPeriodUpDown
            // 
            this.longArchivingPeriodUpDown.Location = new System.Drawing.Point(180, 339);
            this.longArchivingPeriodUpDown.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.longArchivingPeriodUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.longArchivingPeriodUpDown.Name = "longArchivingPeriodUpDown";
            this.longArchivingPeriodUpDown.Size = new System.Drawing.Size(60, 20);
            this.longArchivingPeriodUpDown.TabIndex = 15;
            this.longArchivingPeriodUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // collectionButton
            // 
            this.collectionButton.Location = new System.Drawing.Point(12, 370);
            this.collectionButton.Name = "collectionButton";
            this.collectionButton.Size = new System.Drawing.Size(90, 23);
            this.collectionButton.TabIndex = 16;
            this.collectionButton.Text = "Collection...";
            this.collectionButton.UseVisualStyleBackColor = true;
            this.collectionButton.Click += new System.EventHandler(this.CollectionButton_Click);
            // 
            // emailsLabel
            // 
            this.emailsLabel.AutoSize = true;
            this.emailsLabel.Location = new System.Drawing.Point(360, 15);
            this.emailsLabel.Name = "emailsLabel";
            this.emailsLabel.Size = new System.Drawing.Size(160, 13);
            this.emailsLabel.TabIndex = 17;
            this.emailsLabel.Text = "Email recipients (one a line):";
            // 
            // emailsTextBox
            // 
            this.emailsTextBox.AcceptsReturn = true;
            this.emailsTextBox.Location = new System.Drawing.Point(360, 35);
            this.emailsTextBox.Multiline = true;
            this.emailsTextBox.Name = "emailsTextBox";
            this.emailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.emailsTextBox.Size = new System.Drawing.Size(250, 60);
            this.emailsTextBox.TabIndex = 18;
            // 
            // smtpServerLabel
            // 
            this.smtpServerLabel.AutoSize = true;
            this.smtpServerLabel.Location = new System.Drawing.Point(360, 106);
            this.smtpServerLabel.Name = "smtpServerLabel";
            this.smtpServerLabel.Size = new System.Drawing.Size(72, 13);
            this.smtpServerLabel.TabIndex = 19;
            this.smtpServerLabel.Text = "SMTP server:";
            // 
            // smtpServerTextBox
            // 
            this.smtpServerTextBox.Location = new System.Drawing.Point(460, 103);
            this.smtpServerTextBox.Name = "smtpServerTextBox";
            this.smtpServerTextBox.Size = new System.Drawing.Size(150, 20);
            this.smtpServerTextBox.TabIndex = 20;
            // 
            // smtpPortLabel
            // 
            this.smtpPortLabel.AutoSize = true;
            this.smtpPortLabel.Location = new System.Drawing.Point(360, 132);
            this.smtpPortLabel.Name = "smtpPortLabel";
            this.smtpPortLabel.Size = new System.Drawing.Size(62, 13);
            this.smtpPortLabel.TabIndex = 21;
            this.smtpPortLabel.Text = "SMTP port:";
            // 
            // smtpPortUpDown
            // 
            this.smtpPortUpDown.Location = new System.Drawing.Point(460, 129);
            this.smtpPortUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.smtpPortUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.smtpPortUpDown.Name = "smtpPortUpDown";
            this.smtpPortUpDown.Size = new System.Drawing.Size(70, 20);
            this.smtpPortUpDown.TabIndex = 22;
            this.smtpPortUpDown.Value = new decimal(new int[] { 25, 0, 0, 0 });
            // 
            // smtpFromLabel
            // 
            this.smtpFromLabel.AutoSize = true;
            this.smtpFromLabel.Location = new System.Drawing.Point(360, 158);
            this.smtpFromLabel.Name = "smtpFromLabel";
            this.smtpFromLabel.Size = new System.Drawing.Size(74, 13);
            this.smtpFromLabel.TabIndex = 23;
            this.smtpFromLabel.Text = "From address:";
            // 
            // smtpFromTextBox
            // 
            this.smtpFromTextBox.Location = new System.Drawing.Point(460, 155);
            this.smtpFromTextBox.Name = "smtpFromTextBox";
            this.smtpFromTextBox.Size = new System.Drawing.Size(150, 20);
            this.smtpFromTextBox.TabIndex = 24;
            // 
            // sendMailCheckBox
            // 
            this.sendMailCheckBox.AutoSize = true;
            this.sendMailCheckBox.Location = new System.Drawing.Point(360, 183);
            this.sendMailCheckBox.Name = "sendMailCheckBox";
            this.sendMailCheckBox.Size = new System.Drawing.Size(72, 17);
            this.sendMailCheckBox.TabIndex = 25;
            this.sendMailCheckBox.Text = "Send mail";
            this.sendMailCheckBox.UseVisualStyleBackColor = true;
            // 
            // dailyReportTimeLabel
            // 
            this.dailyReportTimeLabel.AutoSize = true;
            this.dailyReportTimeLabel.Location = new System.Drawing.Point(360, 210);
            this.dailyReportTimeLabel.Name = "dailyReportTimeLabel";
            this.dailyReportTimeLabel.Size = new System.Drawing.Size(90, 13);
            this.dailyReportTimeLabel.TabIndex = 26;
            this.dailyReportTimeLabel.Text = "Daily report time:";
            // 
            // dailyReportTimePicker
            // 
            this.dailyReportTimePicker.CustomFormat = "HH:mm";
            this.dailyReportTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dailyReportTimePicker.Location = new System.Drawing.Point(460, 207);
            this.dailyReportTimePicker.Name = "dailyReportTimePicker";
            this.dailyReportTimePicker.ShowUpDown = true;
            this.dailyReportTimePicker.Size = new System.Drawing.Size(70, 20);
            this.dailyReportTimePicker.TabIndex = 27;
            // 
            // resolveIPCheckBox
            // 
            this.resolveIPCheckBox.AutoSize = true;
            this.resolveIPCheckBox.Location = new System.Drawing.Point(360, 236);
            this.resolveIPCheckBox.Name = "resolveIPCheckBox";
            this.resolveIPCheckBox.Size = new System.Drawing.Size(125, 17);
            this.resolveIPCheckBox.TabIndex = 28;
            this.resolveIPCheckBox.Text = "Resolve IP addresses";
            this.resolveIPCheckBox.UseVisualStyleBackColor = true;
            // 
            // reportingButton
            // 
            this.reportingButton.Location = new System.Drawing.Point(360, 262);
            this.reportingButton.Name = "reportingButton";
            this.reportingButton.Size = new System.Drawing.Size(90, 23);
            this.reportingButton.TabIndex = 29;
            this.reportingButton.Text = "Reporting...";
            this.reportingButton.UseVisualStyleBackColor = true;
            this.reportingButton.Click += new System.EventHandler(this.ReportingButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(454, 370);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 30;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(535, 370);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 31;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // MainDlg
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(622, 405);
            this.Controls.Add(this.domainLabel);
            this.Controls.Add(this.domainTextBox);
            this.Controls.Add(this.computersLabel);
            this.Controls.Add(this.domainControllerCheckBox);
            this.Controls.Add(this.serverCheckBox);
            this.Controls.Add(this.workstationCheckBox);
            this.Controls.Add(this.repositoryPathLabel);
            this.Controls.Add(this.repositoryPathTextBox);
            this.Controls.Add(this.useAgentsCheckBox);
            this.Controls.Add(this.granularAuditCheckBox);
            this.Controls.Add(this.fromOuOnlyCheckBox);
            this.Controls.Add(this.ousTextBox);
            this.Controls.Add(this.excludedComputersCheckBox);
            this.Controls.Add(this.excludedComputersTextBox);
            this.Controls.Add(this.longArchivingCheckBox);
            this.Controls.Add(this.longArchivingPeriodUpDown);
            this.Controls.Add(this.collectionButton);
            this.Controls.Add(this.emailsLabel);
            this.Controls.Add(this.emailsTextBox);
            this.Controls.Add(this.smtpServerLabel);
            this.Controls.Add(this.smtpServerTextBox);
            this.Controls.Add(this.smtpPortLabel);
            this.Controls.Add(this.smtpPortUpDown);
            this.Controls.Add(this.smtpFromLabel);
            this.Controls.Add(this.smtpFromTextBox);
            this.Controls.Add(this.sendMailCheckBox);
            this.Controls.Add(this.dailyReportTimeLabel);
            this.Controls.Add(this.dailyReportTimePicker);
            this.Controls.Add(this.resolveIPCheckBox);
            this.Controls.Add(this.reportingButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.longArchivingPeriodUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smtpPortUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
