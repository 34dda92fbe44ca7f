/*
 * A dialog that imports stored logon event files for a chosen year and date range into a database.
 * The constructor fills the year list from the repository's subfolders and checks the database
 * version, which turns Import on or off; Configure repeats that check after the database settings
 * change. Import turns the picked dates into a UTC day range, keeps the files whose time span
 * overlaps it, and hands them to a saver that runs under a progress form. The form is passed to
 * the progress form as an ILongTask: RunTask runs the saver, errors are kept in strErrMsg, and
 * cancellation is a flag on the saver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using NetWrixLib;
using EllaVanLib;
using RepositoryLib;
using System.Data.SqlClient;
using System.Diagnostics;

namespace LogonReporter
{
    public class DBImporter : Form, ILongTask
    {
        #region State

        /// <summary>
        /// Holds the message of an exception thrown by saver.Run in RunTask; ImportWrapper shows it
        /// once after the progress form returns and then clears it.
        /// </summary>
        string strErrMsg = string.Empty;

        /// <summary>
        /// Import range, set in UTC by btnSave_Click before ImportWrapper runs, and used both to
        /// pick files and as the saver's date filter.
        /// </summary>
        DateTime dateFrom;
        DateTime dateTo;

        /// <summary>
        /// Created by the first import and reused afterwards. IsCanceled, CancelTask and RunTask
        /// dereference it directly, so they must only be called once an import has created it.
        /// </summary>
        ELM_DBSaver saver;

        TaskInfo ti;
        /// <summary>
        /// Set only when the repository has at least one subfolder and the database can be reached,
        /// so callers can read EventsFound to decide whether to show the dialog.
        /// </summary>
        bool eventsFound = false;

        /// <summary>
        /// Passed as the mode argument to DB_Utils.ConfigureDB by the Configure button.
        /// </summary>
        int nMode = 2;

        /// <summary>
        /// Window message for system menu commands; WndProc shows the About box when such a message
        /// carries the IDM_ABOUT command id.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int IDM_ABOUT = 775;

        public bool EventsFound { get { return eventsFound; } }

        #endregion

        public DBImporter(TaskInfo taskInfo)
        {
            InitializeComponent();
            pictureBox1.Image = ResourceStrings.GetIcon().ToBitmap();

            // add to the system menu a menu item with "About..." 
            About.AppendSystemMenu(Handle.ToInt32());
            ti = taskInfo;

            try
            {
                // Each subfolder name in the repository becomes a year choice. If listing fails,
                // the error is traced and the list stays empty, which leads to the warning below.
                FolderScanner scanner = new FolderScanner(ti.FullRepositoryPath);

                foreach (string year in scanner.ListSubfolderNames())
                {
                    cbYear.Items.Add(year);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
            // Selecting the first year makes sure cbYear.SelectedItem is set when GetLogFileList
            // reads it.
            if (cbYear.Items.Count > 0)
            {
                cbYear.SelectedIndex = 0;
                eventsFound = true;
            }
            else
            {
                string message = string.Format(ResourceStrings.GetMessage19(), "Logon");

                MessageBox.Show(message, Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                Trace.TraceInformation("There are no data in the  report directory:" + ti.FullRepositoryPath);
                // Returns with the form still open and EventsFound false.
                return;
            }

            // If the database cannot be reached, the error is shown and the dialog closes, with
            // EventsFound false so that the caller does not show it.
            try
            {
                CheckProductVersion();
            }
            catch (Exception ex)
            {//error on open db connection
                string message = string.Format(ResourceStrings.GetMessage15(),
                    Environment.UserDomainName, ex.Message);
                MessageBox.Show(message, Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Trace.TraceError("Unable to establish a connection to DB, exception cached: {0}", ex);
                eventsFound = false;
                Close();
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnConfigure;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label helpLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label description;
        private System.Windows.Forms.DateTimePicker dtpFrom;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.DateTimePicker dtpTo;
        private System.Windows.Forms.LinkLabel IDL;
        private System.Windows.Forms.Label lbYear;
        private System.Windows.Forms.ComboBox cbYear;



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires Import and Close to their handlers and lets Enter and Escape
        /// trigger them. It also attaches inline handlers: Configure opens the database settings
        /// and then rechecks the version, and the link starts a resource address in the shell,
        /// showing any failure in a message box.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DBImporter));
            btnSave = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            btnConfigure = new System.Windows.Forms.Button();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            label3 = new System.Windows.Forms.Label();
            description = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            helpLabel = new System.Windows.Forms.Label();
            dtpFrom = new System.Windows.Forms.DateTimePicker();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            dtpTo = new System.Windows.Forms.DateTimePicker();
            IDL = new System.Windows.Forms.LinkLabel();
            lbYear = new System.Windows.Forms.Label();
            cbYear = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            btnSave.Location = new System.Drawing.Point(238, 189);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(75, 23);
            btnSave.TabIndex = 10;
            btnSave.Text = "Import";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(238, 218);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 11;
            btnCancel.Text = "Close";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnConfigure
            // 
            btnConfigure.Location = new System.Drawing.Point(238, 160);
            btnConfigure.Name = "btnConfigure";
            btnConfigure.Size = new System.Drawing.Size(75, 23);
            btnConfigure.TabIndex = 8;
            btnConfigure.Text = "Configure...";
            btnConfigure.UseVisualStyleBackColor = true;
            btnConfigure.Click += new EventHandler( (m,args) => 
            {
                DB_Utils.SetScriptName( "selectdevtinfo" );
                DB_Utils.ConfigureDB("selectdevtinfo", Program.ProductCode + "_SVRprprt", false, Program.ProductId, nMode , this, true);
                try
                {
                    CheckProductVersion();
                }
                catch (Exception ex)
                {
                    // An unreachable database leaves Import off until Configure reaches one.
                    btnSave.Enabled = false;
                    MessageBox.Show(string.Format(ResourceStrings.GetMessage15(), Environment.UserDomainName, ex.Message), Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Trace.TraceError("Unable to establish a connection to DB, exception cached: {0}", ex);
                }
            } );
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = System.Drawing.SystemColors.Control;
            pictureBox1.Location = new System.Drawing.Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(32, 32);
            pictureBox1.TabIndex = 32;
            pictureBox1.TabStop = false;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(13, 194);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(122, 13);
            label3.TabIndex = 9;
            label3.Text = "Configure database...";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(13, 165);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(219, 13);
            label1.TabIndex = 7;
            label1.Text = "Configure database connection settings.";
            // 
            // helpLabel
            // 
            helpLabel.AutoSize = true;
            helpLabel.Location = new System.Drawing.Point(13, 279);
            helpLabel.Name = "helpLabel";
            helpLabel.Size = new System.Drawing.Size(195, 13);
            helpLabel.TabIndex = 13;
            helpLabel.Text = "For more information please refer to the";
            // 
            // label2
            // 
            description.Location = new System.Drawing.Point(50, 12);
            description.Name = "label2";
            description.Size = new System.Drawing.Size(283, 45);
            description.TabIndex = 0;
            description.Text = "Import configuration options";
            // 
            // dtpFrom
            // 
            dtpFrom.Checked = false;
            dtpFrom.Location = new System.Drawing.Point(113, 96);
            dtpFrom.Name = "dtpFrom";
            dtpFrom.Size = new System.Drawing.Size(200, 20);
            dtpFrom.TabIndex = 4;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(12, 100);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(56, 13);
            label4.TabIndex = 3;
            label4.Text = "Date from";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(12, 126);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(45, 13);
            label5.TabIndex = 5;
            label5.Text = "Date To";
            // 
            // dtpTo
            // 
            dtpTo.Location = new System.Drawing.Point(113, 122);
            dtpTo.Name = "dtpTo";
            dtpTo.Size = new System.Drawing.Size(200, 20);
            dtpTo.TabIndex = 6;
            // 
            // IDL
            // 
            IDL.LinkArea = new System.Windows.Forms.LinkArea(48, 25);
            IDL.Location = new System.Drawing.Point(15, 245);
            IDL.Name = "IDL";
            IDL.Size = new System.Drawing.Size(222, 29);
            IDL.TabIndex = 12;
            IDL.TabStop = true;
            IDL.Text = "Lightweight Operating System Security Auditing for Microsoft Windows 2000 through 2008";
            IDL.UseCompatibleTextRendering = true;
            IDL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler((m, args) =>
            {
                IDL.LinkVisited = true;
                try
                {
                    Process.Start(ResourceStrings.GetMessage58());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
            // 
            // lbYear
            // 
            lbYear.AutoSize = true;
            lbYear.Location = new System.Drawing.Point(12, 72);
            lbYear.Name = "lbYear";
            lbYear.Size = new System.Drawing.Size(84, 13);
            lbYear.TabIndex = 1;
            lbYear.Text = "Import Data for";
            cbYear.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // cbYear
            // 
            cbYear.FormattingEnabled = true;
            cbYear.Location = new System.Drawing.Point(113, 69);
            cbYear.Name = "cbYear";
            cbYear.Size = new System.Drawing.Size(200, 21);
            cbYear.TabIndex = 2;
            // 
            // DBImporter
            // 
            AcceptButton = btnSave;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(327, 309);
            Controls.Add(lbYear);
            Controls.Add(cbYear);
            Controls.Add(IDL);
            Controls.Add(dtpTo);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(dtpFrom);
            Controls.Add(label3);
            Controls.Add(label1);
            Controls.Add(helpLabel);
            Controls.Add(description);
            Controls.Add(pictureBox1);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            Controls.Add(btnConfigure);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            Name = "DBImporter";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Import Logon Events Options";
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        
        // save database information
        private void btnSave_Click(object sender, EventArgs e)
        {
            // Subtracting TimeOfDay truncates the picked value to local midnight before it is
            // converted to UTC.
            dateFrom = dtpFrom.Value.Subtract(dtpFrom.Value.TimeOfDay);
            dateFrom = dateFrom.ToUniversalTime();

            dateTo = dtpTo.Value.Subtract(dtpTo.Value.TimeOfDay);
            // The end day is stretched to 23:59:59 so the whole last day is covered. For example,
            // picking the same day for both gives a span of 23:59:59, while a To day earlier than
            // From gives a negative span, which is rejected below.
            dateTo = dateTo.Add(new TimeSpan(0, 23, 59, 59));
            dateTo = dateTo.ToUniversalTime();
            /// compare dates 
            TimeSpan tmspan = dateTo - dateFrom;
            if (tmspan.Ticks < 0)
            {
                MessageBox.Show(ResourceStrings.GetMessage14(), ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The database version is checked again just before importing. If it is not accepted,
            // a warning is shown that also lists DB_Utils.UncompatibleDB when that text is not
            // empty.
            bool canSave = DB_Utils.CheckDBVersionBeforeSaveProductChanges("selectdevtinfo", Program.ProductCode + "_SVRprprt", Program.ProductId);

            if (canSave)
            {
                try
                {
                    ImportWrapper();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                string msg = DB_Utils.UncompatibleDB;

                if (!string.IsNullOrEmpty(msg))
                {
                    MessageBox.Show(ResourceStrings.GetMessage29() +
                                    " List of incompatible database objects:" + msg,
                                    "Logon Events Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    MessageBox.Show(ResourceStrings.GetMessage29(), "Logon Events Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
            

        // Check database version command
        private void CheckProductVersion()
        {
            // Import is enabled only when DB_Utils accepts the database version. An exception from
            // the check propagates, and both callers report it.
            bool canSave = DB_Utils.CheckDBVersionBeforeSaveProductChanges("selectdevtinfo", Program.ProductCode + "_SVRprprt", Program.ProductId);

            btnSave.Enabled = canSave;
        }

        // Get adevt log file names
        List<string> GetLogFileList()
        {
            // Depends on btnSave_Click having set dateFrom and dateTo and on a year being
            // selected.
            FolderScanner scanner = new FolderScanner(ti.FullRepositoryPath);
            List<string> lstall = scanner.ListFilesInSubfolder(cbYear.SelectedItem.ToString());
            // A file is kept when its start or end time falls within dateFrom..dateTo, or it spans
            // the whole range. Files that cannot be read are traced and left out.
            List<string> lst = lstall.FindAll(delegate(string p)
            {
                EventFileInfo lobj;
                bool fDateIsBetween;
                try
                {
                    lobj = new EventFileInfo(p);
                
                    // Example for a range of days 10 to 20: a file from day 5 to 12 passes on its
                    // end time, one from day 1 to 30 passes on the last test, and one from day 1
                    // to 8 is excluded.
                    fDateIsBetween =
                        Repository.IsDateBetween(lobj.StartTime, dateFrom, dateTo) ||
                        Repository.IsDateBetween(lobj.EndTime, dateFrom, dateTo) ||
                        (lobj.StartTime <= dateFrom && lobj.EndTime >= dateTo);
                    
                    string msg = fDateIsBetween ? "Selected" : "Excluded as date not in range";
                    Trace.TraceInformation("{0}: {1}", msg, p);

                    return fDateIsBetween;
                }
                catch (Exception)
                {
                    // A failure to build EventFileInfo drops only this file instead of aborting
                    // the whole list.
                    Trace.TraceInformation("Cannot read: " + p);
                    return false;
                }
            });
            return lst;
        }
        void ImportWrapper()
        {
            Trace.TraceInformation("Importing data between: " + dateFrom.ToString() + " AND " + dateTo.ToString());

            try
            {
                List<string> lst = GetLogFileList();
                if (lst.Count > 0)
                {
                    // The saver is built from the task's profile and domain on the first import.
                    // Later imports clear the previous file list before adding the new one.
                    if (saver == null)
                    {
                        saver = new ELM_DBSaver(ti.Profile, ti.Domain);
                    }
                    else
                    {
                        saver.ClearLogPaths();
                    }
                    saver.AddLogPaths(lst);
                    saver.SetDateFilter(dateFrom, dateTo);

                    // RunTask calls Complete on this pBar when the run ends, and the progress form
                    // is disposed after Do returns. The results below are read only after that.
                    using (ProgressBarF pbar = new ProgressBarF())
                    {
                        saver.pBar = pbar;
                        pbar.Do(this);
                    }

                    // A stored error takes precedence over cancellation, and success is reported
                    // only when neither occurred.
                    if (strErrMsg.Length > 0)
                    {
                        MessageBox.Show(strErrMsg, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        strErrMsg = string.Empty;
                    }
                    else if (IsCanceled())
                    {
                        MessageBox.Show(ResourceStrings.GetMessage29(), ResourceStrings.GetMessage30(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        Trace.TraceInformation("Number of records created: {0}", saver.TotalRecordsImported);
                        MessageBox.Show(ResourceStrings.GetMessage09(), Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    // No file overlaps the range, so nothing is imported.
                    MessageBox.Show(ResourceStrings.GetMessage26(), ResourceStrings.GetMessage30(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception e1)
            {
                Trace.TraceError(e1.StackTrace);
                MessageBox.Show(e1.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// CancelTask sets the saver's flag, and ImportWrapper reads it through here after the run
        /// to choose the cancelled message.
        /// </summary>
        public bool IsCanceled()
        {
            return saver.bCancel;
        }
        public void CancelTask()
        {
            saver.bCancel = true;
        }
        /// <summary>
        /// Turns any exception from the saver into strErrMsg instead of letting it escape. The
        /// finally block completes the progress form whether the run succeeded or failed.
        /// </summary>
        public void RunTask()
        {
            try
            {
                saver.Run();
            }
            catch (Exception e)
            {
                strErrMsg = e.Message;
                // The exception type is matched by name before the cast; for SQL error number
                // 1105, a resource message replaces the raw exception text.
                if (e.GetType().Name == "SqlException")
                {
                    if (((System.Data.SqlClient.SqlException)e).Number == 1105)
                    {
                        strErrMsg = ResourceStrings.GetMessage60();
                    }
                }
            }
            finally
            {
                saver.pBar.Complete();
            }
        }
        /// <summary>
        /// Every message goes through the base handler first; a system command whose WParam equals
        /// IDM_ABOUT then opens the About box. Exceptions from either step are shown in a message
        /// box rather than propagating.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                base.WndProc(ref m);
                if (m.Msg == WM_SYSCOMMAND)
                {
                    IntPtr sysCommand = m.WParam;
                    if (sysCommand.ToInt32() == IDM_ABOUT)
                    {
                        About.Show();
                    }
                }
            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show(e1.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
    
}
