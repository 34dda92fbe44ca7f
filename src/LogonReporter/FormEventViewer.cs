/*
 * Shows a dialog for exporting events from one category folder under a repository path into an
 * .xlsx report, which is then opened in Excel. The constructor fills the category combo box with
 * subfolder names from FolderScanner and records in EventsFound whether any were found. The Create
 * click handler, wired inside InitializeComponent, turns the picked dates into whole days and asks
 * for a save path. It then converts each file in the chosen subfolder into an EventFileInfo and
 * hands them to LogFileReportTask. The other handlers open a report-manager page or the
 * release-notes address, and catch the system-menu command that shows the About box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;
using NetWrixLib;
using EllaVanLib;

namespace LogonReporter
{
    public class FormEventViewer : Form
    {
        #region Members
        
        /// <summary>
        /// Becomes true only when the constructor adds at least one category, and is read back
        /// through EventsFound.
        /// </summary>
        private bool m_EventsFound = false;
        private string m_RepositoryPath = string.Empty;
        private string m_Profile = string.Empty;
        #endregion


        public FormEventViewer(string path, string profile)
        {            
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            //insert 'About' menu item into the form's system menu
            About.AppendSystemMenu(this.Handle.ToInt32());

            m_Profile = profile; 
            
            m_RepositoryPath = path;

            // A scanning failure is logged and swallowed, which leaves the combo box empty and
            // leads into the warning branch below.
            try
            {
                FolderScanner scanner = new FolderScanner(m_RepositoryPath);

                foreach (string year in scanner.ListSubfolderNames())
                {
                    m_cmbSource.Items.Add(year);
                }
            }
            catch (Exception ex)
            {   
                Trace.TraceError(ex.ToString());
            }
            
            // Selecting index 0 gives the Create handler a non-null SelectedItem to read, because
            // the list style is DropDownList.
            if (m_cmbSource.Items.Count > 0)
            {
                m_cmbSource.SelectedIndex = 0;
                m_EventsFound = true;
            }
            else
            {

                string msg = string.Format(ResourceStrings.GetMessage19(), StringDecoder.LookupString(732138097));
                MessageBox.Show(msg, Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.TraceInformation("FormEventViewer: Log file " + m_RepositoryPath);
            }           
        }    

        #region Properties

        public bool EventsFound
        {
            get { return m_EventsFound;}
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Stops with a message when the Windows major version is below 6. The path is wrapped in
        /// quotes so that a path containing spaces reaches Excel as a single argument.
        /// </summary>
        private void OpenExcel(string filePath)
        {
            //verify OS version
            int osMajorVersion = System.Environment.OSVersion.Version.Major;
            //if the OS is too old then report the requirement
            if (osMajorVersion < 6)
            {
                MessageBox.Show(ResourceStrings.GetMessage24(), ResourceStrings.GetMessage30(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string args = "\"" + filePath + "\"" + " /embedding";
            Process.Start("EXCEL.EXE", args);
  
        }
       
        #endregion
    
        #region Event handlers

        void OnFormLoad(object sender, EventArgs e)
        {
            m_PictureBox.Image = ResourceStrings.GetIcon().ToBitmap();
        }

        /// <summary>
        /// In the full version, the link opens only if DB_Utils reports the feature enabled for the
        /// "Business Recorder" database. The page address is the report manager base URL with
        /// "Online/GeneratedReports.aspx" appended. Otherwise a message is shown, and the link is
        /// disabled so it cannot be clicked again.
        /// </summary>
        private void OnOpenGeneratedReports(object sender, LinkLabelLinkClickedEventArgs e)
        {                       
            m_Link_Open_EV.LinkVisited = true;
            try
            {    
                string repmanUrl;
                
                if (Program.IsFullVersion)
                {
                    string db = @"Business Recorder";

                    if (DB_Utils.GetAREnabled(db, Program.ProductCode))
                    {
                        repmanUrl = DB_Utils.GetDBReportManager(db, Program.ProductCode) + @"Online/GeneratedReports.aspx";

                        System.Diagnostics.Process.Start(repmanUrl);
                    }
                    else
                    {
                        string msg = ResourceStrings.GetMessage07();
                        MessageBox.Show(msg, ResourceStrings.GetMessage34(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                }
                else
                {
                    string msg = ResourceStrings.GetMessage35();
                    MessageBox.Show(msg, ResourceStrings.GetMessage34(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    m_Link_Open_EV.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                Trace.TraceError(ex.ToString());
            }

        }                      

        /// <summary>
        /// base.WndProc runs first so every message keeps its default handling. Only a
        /// WM_SYSCOMMAND with a wParam of 775 additionally opens the About box. Errors here are
        /// shown but not traced.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            //handle About menu command
            try
            {
                base.WndProc(ref m);
                if (m.Msg == 0x0112) // WM_SYSCOMMAND
                {
                    // Execute the appropriate code here   
                    IntPtr wParam = m.WParam;
                    
                    if (((int)wParam) == 775)
                    {
                        About.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }     

        /// <summary>
        /// Hands the address from resource message 58 to the shell; a failure only shows a message
        /// box.
        /// </summary>
        private void OnOpenLog2009(object sender, LinkLabelLinkClickedEventArgs e)
        {
            m_Link_Open_EV_Professional.LinkVisited = true;
            try
            {
                Process.Start(ResourceStrings.GetMessage58());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }   
        }
        
        #endregion

        
        #region Windows Forms Designer

        // required designer variable
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DateTimePicker m_DateTime_start;
        private System.Windows.Forms.Label mLabel1;
        private System.Windows.Forms.Label mLabel2;
        private System.Windows.Forms.DateTimePicker m_DateTime_end;
        private System.Windows.Forms.Button m_Btn_Cancel;
        private System.Windows.Forms.Button m_Btn_Create;
        private System.Windows.Forms.PictureBox m_PictureBox;
        private System.Windows.Forms.Label mLabel4;
        private System.Windows.Forms.Label mLabel5;
        private System.Windows.Forms.LinkLabel m_Link_Open_EV;
        private System.Windows.Forms.LinkLabel m_Link_Open_EV_Professional;
        private System.Windows.Forms.Label mLabel6;
        private System.Windows.Forms.ComboBox m_cmbSource;
        private System.Windows.Forms.Label mLabel3;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The Create handler writes the normalized range back into the pickers. For example, a
        /// start of day D at 15:20 becomes D 00:00:00, and an end on day E becomes E 23:59:59. An
        /// end earlier than the start stops with a message. The slashes in the short dates become
        /// dashes because '/' is not allowed in file names, and the suggested file sits in the
        /// Personal folder. Excel is opened only if the task returns true and the file exists.
        /// Errors show their message and trace the stack, and the dialog is disposed in both cases.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEventViewer));
            this.m_DateTime_start = new System.Windows.Forms.DateTimePicker();
            this.mLabel1 = new System.Windows.Forms.Label();
            this.mLabel2 = new System.Windows.Forms.Label();
            this.m_DateTime_end = new System.Windows.Forms.DateTimePicker();
            this.m_Btn_Cancel = new System.Windows.Forms.Button();
            this.m_Btn_Create = new System.Windows.Forms.Button();
            this.m_PictureBox = new System.Windows.Forms.PictureBox();
            this.mLabel4 = new System.Windows.Forms.Label();
            this.mLabel5 = new System.Windows.Forms.Label();
            this.m_Link_Open_EV = new System.Windows.Forms.LinkLabel();
            this.m_Link_Open_EV_Professional = new System.Windows.Forms.LinkLabel();
            this.mLabel3 = new System.Windows.Forms.Label();
            this.m_cmbSource = new System.Windows.Forms.ComboBox();
            this.mLabel6 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_DateTime_start
            // 
            this.m_DateTime_start.Location = new System.Drawing.Point(101, 85);
            this.m_DateTime_start.Name = "m_DateTime_start";
            this.m_DateTime_start.Size = new System.Drawing.Size(200, 20);
            this.m_DateTime_start.TabIndex = 4;
            // 
            // mLabel1
            // 
            this.mLabel1.AutoSize = true;
            this.mLabel1.Location = new System.Drawing.Point(9, 85);
            this.mLabel1.Name = "mLabel1";
            this.mLabel1.Size = new System.Drawing.Size(56, 13);
            this.mLabel1.TabIndex = 3;
            this.mLabel1.Text = "From date";
            // 
            // mLabel2
            // 
            this.mLabel2.AutoSize = true;
            this.mLabel2.Location = new System.Drawing.Point(9, 114);
            this.mLabel2.Name = "mLabel2";
            this.mLabel2.Size = new System.Drawing.Size(45, 13);
            this.mLabel2.TabIndex = 5;
            this.mLabel2.Text = "To date";
            // 
            // m_DateTime_end
            // 
            this.m_DateTime_end.Location = new System.Drawing.Point(101, 114);
            this.m_DateTime_end.Name = "m_DateTime_end";
            this.m_DateTime_end.Size = new System.Drawing.Size(200, 20);
            this.m_DateTime_end.TabIndex = 6;
            // 
            // m_Btn_Cancel
            // 
            this.m_Btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Btn_Cancel.Location = new System.Drawing.Point(226, 187);
            this.m_Btn_Cancel.Name = "m_Btn_Cancel";
            this.m_Btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.m_Btn_Cancel.TabIndex = 10;
            this.m_Btn_Cancel.Text = "Cancel";
            this.m_Btn_Cancel.UseVisualStyleBackColor = true;
            this.m_Btn_Cancel.Click += new System.EventHandler(delegate(object sender, System.EventArgs e)
            {
                this.Close();
            });
            // 
            // m_Btn_Create
            // 
            this.m_Btn_Create.Location = new System.Drawing.Point(226, 140);
            this.m_Btn_Create.Name = "m_Btn_Create";
            this.m_Btn_Create.Size = new System.Drawing.Size(75, 23);
            this.m_Btn_Create.TabIndex = 8;
            this.m_Btn_Create.Tag = "Create";
            this.m_Btn_Create.Text = "Create";
            this.m_Btn_Create.UseVisualStyleBackColor = true;
            this.m_Btn_Create.Click += new System.EventHandler(delegate(object sender, System.EventArgs e)
            {
                DateTime start = this.m_DateTime_start.Value;
                DateTime end = this.m_DateTime_end.Value;

                //prepare datetime range    
                this.m_DateTime_start.Value = start.Date;
                this.m_DateTime_end.Value = end.Date.AddDays(1).Subtract(new TimeSpan(0, 0, 1));

                TimeSpan ts = this.m_DateTime_end.Value - this.m_DateTime_start.Value;

                if (ts.Ticks < 0)
                {
                    MessageBox.Show(ResourceStrings.GetMessage14(), ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                //Fill event data           
                string selectedSource = m_cmbSource.SelectedItem.ToString();

                string suggestedFilename = string.Format("Events From Event Viewer ({0}) {1} - {2}.xlsx", selectedSource, this.m_DateTime_start.Value.ToShortDateString().Replace("/", "-"), this.m_DateTime_end.Value.ToShortDateString().Replace("/", "-"));

                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = @"Excel file (*.xlsx)|*.xlsx";
                dialog.Title = StringDecoder.LookupString(732138648);
                dialog.FileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), suggestedFilename);


                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {                        
                        FolderScanner scanner = new FolderScanner(m_RepositoryPath);

                        List<string> events = scanner.ListFilesInSubfolder(selectedSource);

                        List<EventFileInfo> eventFiles =
                          events.ConvertAll(new Converter<string, EventFileInfo>(CreateEventFileInfo));

                        LogFileReportTask reportTask = new LogFileReportTask(eventFiles, dialog.FileName, m_DateTime_start.Value, m_DateTime_end.Value);

                        bool created = reportTask.RunWithProgress();
                        
                        if (created && File.Exists(dialog.FileName))
                        {
                            OpenExcel(dialog.FileName);
                        }  
                            
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        Trace.TraceError(ex.StackTrace);
                    }
                }
                dialog.Dispose();
            });
            // 
            // m_PictureBox
            // 
            this.m_PictureBox.Image = ((System.Drawing.Image)(resources.GetObject("m_PictureBox.Image")));
            this.m_PictureBox.Location = new System.Drawing.Point(13, 13);
            this.m_PictureBox.Name = "m_PictureBox";
            this.m_PictureBox.Size = new System.Drawing.Size(32, 32);
            this.m_PictureBox.TabIndex = 11;
            this.m_PictureBox.TabStop = false;
            // 
            // mLabel4
            // 
            this.mLabel4.AutoSize = true;
            this.mLabel4.Location = new System.Drawing.Point(9, 145);
            this.mLabel4.Name = "mLabel4";
            this.mLabel4.Size = new System.Drawing.Size(184, 13);
            this.mLabel4.TabIndex = 7;
            this.mLabel4.Text = "Excel is required to complete this task.";
            // 
            // mLabel5
            // 
            this.mLabel5.Location = new System.Drawing.Point(61, 13);
            this.mLabel5.Name = "mLabel5";
            this.mLabel5.Size = new System.Drawing.Size(251, 32);
            this.mLabel5.TabIndex = 0;
            this.mLabel5.Text = "This command creates event reports in XLSX format. All selected messages defined " +
                "by report dates will be converted.";
            // 
            // m_Link_Open_EV
            // 
            this.m_Link_Open_EV.AutoSize = true;
            this.m_Link_Open_EV.Location = new System.Drawing.Point(9, 170);
            this.m_Link_Open_EV.Name = "m_Link_Open_EV";
            this.m_Link_Open_EV.Size = new System.Drawing.Size(161, 13);
            this.m_Link_Open_EV.TabIndex = 9;
            this.m_Link_Open_EV.TabStop = true;
            this.m_Link_Open_EV.Text = "Windows event log management";
            this.m_Link_Open_EV.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOpenGeneratedReports);
            // 
            // m_Link_Open_EV_Professional
            // 
            this.m_Link_Open_EV_Professional.LinkArea = new System.Windows.Forms.LinkArea(48, 25);
            this.m_Link_Open_EV_Professional.Location = new System.Drawing.Point(12, 213);
            this.m_Link_Open_EV_Professional.Name = "m_Link_Open_EV_Professional";
            this.m_Link_Open_EV_Professional.Size = new System.Drawing.Size(222, 29);
            this.m_Link_Open_EV_Professional.TabIndex = 11;
            this.m_Link_Open_EV_Professional.TabStop = true;
            this.m_Link_Open_EV_Professional.Text = "http://updates.example/logon_reporter_release_notes_2009.html";
            this.m_Link_Open_EV_Professional.UseCompatibleTextRendering = true;
            this.m_Link_Open_EV_Professional.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOpenLog2009);
            // 
            // mLabel3
            // 
            this.mLabel3.AutoSize = true;
            this.mLabel3.Location = new System.Drawing.Point(10, 247);
            this.mLabel3.Name = "mLabel3";
            this.mLabel3.Size = new System.Drawing.Size(195, 13);
            this.mLabel3.TabIndex = 12;
            this.mLabel3.Text = "New release notes are available at:";
            // 
            // m_cmbSource
            // 
            this.m_cmbSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbSource.FormattingEnabled = true;
            this.m_cmbSource.Location = new System.Drawing.Point(101, 58);
            this.m_cmbSource.Name = "m_cmbSource";
            this.m_cmbSource.Size = new System.Drawing.Size(200, 21);
            this.m_cmbSource.TabIndex = 2;
            // 
            // mLabel6
            // 
            this.mLabel6.AutoSize = true;
            this.mLabel6.Location = new System.Drawing.Point(9, 61);
            this.mLabel6.Name = "mLabel6";
            this.mLabel6.Size = new System.Drawing.Size(84, 13);
            this.mLabel6.TabIndex = 1;
            this.mLabel6.Text = "Event category";
            // 
            // FormEventViewer
            // 
            this.AcceptButton = this.m_Btn_Create;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_Btn_Cancel;
            this.ClientSize = new System.Drawing.Size(315, 274);
            this.Controls.Add(this.mLabel6);
            this.Controls.Add(this.m_cmbSource);
            this.Controls.Add(this.m_Link_Open_EV_Professional);
            this.Controls.Add(this.mLabel3);
            this.Controls.Add(this.m_Link_Open_EV);
            this.Controls.Add(this.mLabel5);
            this.Controls.Add(this.mLabel4);
            this.Controls.Add(this.m_PictureBox);
            this.Controls.Add(this.m_Btn_Create);
            this.Controls.Add(this.m_Btn_Cancel);
            this.Controls.Add(this.m_DateTime_end);
            this.Controls.Add(this.mLabel2);
            this.Controls.Add(this.mLabel1);
            this.Controls.Add(this.m_DateTime_start);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormEventViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Event Viewer Data Management";
            this.Load += new System.EventHandler(this.OnFormLoad);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion




        /// <summary>
        /// Used as the ConvertAll converter, producing one EventFileInfo per listed path in the
        /// same order.
        /// </summary>
        private static EventFileInfo CreateEventFileInfo(string str) { return new EventFileInfo(str); }
        #endregion

    }


    /// <summary>
    /// Pairs a string with an integer index; the Serializable attribute lets .NET serializers
    /// persist it.
    /// </summary>
    [Serializable]
    public struct InsertionString
    {
        public string String;
        public int Index;

        public InsertionString(string str, int index)
        {
            String = str;
            Index = index;
        }
    }

}
