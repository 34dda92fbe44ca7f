/*
 * Shows a fixed-size modal dialog where the user picks which logon, session-end and
 * password-management events go into a report, and converts those choices to and from a
 * CollectConfiguration. The caller assigns Configuration before showing the dialog, which ticks
 * boxes from the stored audit flags. After the dialog closes with OK, the caller reads
 * Configuration, which builds a fresh object from the boxes. Logon types and password changes or
 * resets use success and failure pairs, merged by ToAuditType and split by HasAudit. Session-end
 * types carry only a success flag, and lock-out, unlock and user-initiated logoff are plain
 * booleans.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EllaVanLib;
using RepositoryLib;

namespace LogonReporter
{
    /// <summary>
    /// The form keeps no state of its own beyond its controls, so while it is open the checkbox
    /// states are the only copy of the configuration.
    /// </summary>
    public class AdvancedForm : Form
    {
        /// <summary>
        /// Stays null unless something else assigns it; Dispose checks for null before releasing
        /// it.
        /// </summary>
        private IContainer components;

        private Label label1;
        private Label label4;
        private CheckBox interactiveSuccesfulCheckBox;
        private CheckBox interactiveFailureCheckBox;
        private Label label5;
        private CheckBox networkFailureCheckBox;
        private CheckBox networkSuccesfulCheckBox;
        private Label label6;
        private CheckBox batchFailureCheckBox;
        private CheckBox batchSuccesfulCheckBox;
        private Label label7;
        private CheckBox serviceFailureCheckBox;
        private CheckBox serviceSuccessfulCheckBox;
        private Label label8;
        private CheckBox unlockFailureCheckBox;
        private CheckBox unlockSuccesfulCheckBox;
        private Label label9;
        private CheckBox networkCleartextFailureCheckBox;
        private CheckBox networkCleartextSuccesfulCheckBox;
        private Label label10;
        private CheckBox newCredentialsFailureCheckBox;
        private CheckBox newCredentialsSuccesfulCheckBox;
        private Label label11;
        private CheckBox remoteInteractiveFailureCheckBox;
        private CheckBox remoteInteractiveSuccesfulCheckBox;
        private Label label12;
        private CheckBox cachedInteractiveFailureCheckBox;
        private CheckBox cachedInteractiveSuccesfulCheckBox;
        private Label label13;
        private Button okButton;
        private Button cancelButton;
        private TabControl tabControl2;
        private TabPage logonTab;
        private TabPage tabPage1;
        private Label label19;
        private Label label22;
        private Label label23;
        private Label label24;
        private Label label26;
        private CheckBox lockedOutSuccesfulCheckBox;
        private CheckBox resetPassFailureCheckBox;
        private CheckBox resetPassSuccessfulCheckBox;
        private CheckBox unlockedSuccesfulCheckBox;
        private CheckBox changePassFailureCheckBox;
        private CheckBox changePassSuccessfulCheckBox;
        private Label label20;
        private Label label49;
        private Label label48;
        private Label label47;
        private Label label46;
        private TabPage logoffTab;
        private Label label21;
        private CheckBox logoffUserInitiatedCheckBox;
        /// <summary>
        /// Separates the per-type rows on the session-end tab from the user-initiated logoff row
        /// below it (y 236 against 254).
        /// </summary>
        private HLine hLine1;
        private Label label18;
        private Label label17;
        private Label label16;
        private CheckBox logoffUnlockSuccesfulCheckBox;
        private Label label30;
        private CheckBox logoffInteractiveSuccesfulCheckBox;
        private Label label15;
        private CheckBox logoffNetworkCleartextSuccesfulCheckBox;
        private CheckBox logoffServiceSuccessfulCheckBox;
        private CheckBox logoffCachedInteractiveSuccesfulCheckBox;
        private Label loffLockedOutLbl;
        private Label label27;
        private Label label36;
        private Label label32;
        private CheckBox logoffNewCredentialsSuccesfulCheckBox;
        private CheckBox logoffNetworkSuccesfulCheckBox;
        private CheckBox logoffBatchSuccesfulCheckBox;
        private CheckBox logoffRemoteInteractiveSuccesfulCheckBox;
        private Label label37;
        private Label label29;
        private Label label34;

        /// <summary>
        /// Every checkbox starts unchecked, so reading Configuration before it is set yields
        /// default(AuditType) for every audit value and false for every boolean.
        /// </summary>
        public AdvancedForm()
        {
            InitializeComponent();
        }

        #region Dispose

        /// <summary>
        /// disposing is true when called through Dispose() and false from the finalizer, and
        /// managed components are released only in the first case.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        #endregion
        

        /// <summary>
        /// Builds the three tab pages while layout is suspended, so the many property changes lead
        /// to one layout pass at the end. AcceptButton and CancelButton make Enter run
        /// OkButton_Click and Escape close the dialog with DialogResult.Cancel. Two session-end
        /// checkboxes and two labels are created with Visible false, but those checkboxes still
        /// take part in Configuration.
        /// </summary>
        private void InitializeComponent( )
        {
            var resources = new System.ComponentModel.ComponentResourceManager( typeof( AdvancedForm ) );
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.interactiveSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.interactiveFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.networkFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.networkSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.batchFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.batchSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.serviceFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.serviceSuccessfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.unlockFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.unlockSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.networkCleartextFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.networkCleartextSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.newCredentialsFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.newCredentialsSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.remoteInteractiveFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.remoteInteractiveSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cachedInteractiveFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.cachedInteractiveSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.logonTab = new System.Windows.Forms.TabPage();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.logoffTab = new System.Windows.Forms.TabPage();
            this.label34 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.logoffUserInitiatedCheckBox = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.logoffUnlockSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label30 = new System.Windows.Forms.Label();
            this.logoffInteractiveSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.logoffNetworkCleartextSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.logoffServiceSuccessfulCheckBox = new System.Windows.Forms.CheckBox();
            this.logoffCachedInteractiveSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.loffLockedOutLbl = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.logoffNewCredentialsSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.logoffNetworkSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.logoffBatchSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.logoffRemoteInteractiveSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.label37 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.hLine1 = new EllaVanLib.HLine();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label49 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.lockedOutSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.resetPassFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.resetPassSuccessfulCheckBox = new System.Windows.Forms.CheckBox();
            this.unlockedSuccesfulCheckBox = new System.Windows.Forms.CheckBox();
            this.changePassFailureCheckBox = new System.Windows.Forms.CheckBox();
            this.changePassSuccessfulCheckBox = new System.Windows.Forms.CheckBox();
            this.tabControl2.SuspendLayout();
            this.logonTab.SuspendLayout();
            this.logoffTab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 85);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Interactive";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.Location = new System.Drawing.Point(113, 58);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Successful";
            // 
            // interactiveSuccesfulCheckBox
            // 
            this.interactiveSuccesfulCheckBox.AutoSize = true;
            this.interactiveSuccesfulCheckBox.Location = new System.Drawing.Point(139, 85);
            this.interactiveSuccesfulCheckBox.Name = "interactiveSuccesfulCheckBox";
            this.interactiveSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.interactiveSuccesfulCheckBox.TabIndex = 5;
            this.interactiveSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // interactiveFailureCheckBox
            // 
            this.interactiveFailureCheckBox.AutoSize = true;
            this.interactiveFailureCheckBox.Location = new System.Drawing.Point(204, 85);
            this.interactiveFailureCheckBox.Name = "interactiveFailureCheckBox";
            this.interactiveFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.interactiveFailureCheckBox.TabIndex = 6;
            this.interactiveFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label5.Location = new System.Drawing.Point(191, 58);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(45, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Failure";
            // 
            // networkFailureCheckBox
            // 
            this.networkFailureCheckBox.AutoSize = true;
            this.networkFailureCheckBox.Location = new System.Drawing.Point(204, 105);
            this.networkFailureCheckBox.Name = "networkFailureCheckBox";
            this.networkFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.networkFailureCheckBox.TabIndex = 9;
            this.networkFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // networkSuccesfulCheckBox
            // 
            this.networkSuccesfulCheckBox.AutoSize = true;
            this.networkSuccesfulCheckBox.Location = new System.Drawing.Point(139, 105);
            this.networkSuccesfulCheckBox.Name = "networkSuccesfulCheckBox";
            this.networkSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.networkSuccesfulCheckBox.TabIndex = 8;
            this.networkSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(19, 105);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(47, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "Network";
            // 
            // batchFailureCheckBox
            // 
            this.batchFailureCheckBox.AutoSize = true;
            this.batchFailureCheckBox.Location = new System.Drawing.Point(204, 125);
            this.batchFailureCheckBox.Name = "batchFailureCheckBox";
            this.batchFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.batchFailureCheckBox.TabIndex = 12;
            this.batchFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // batchSuccesfulCheckBox
            // 
            this.batchSuccesfulCheckBox.AutoSize = true;
            this.batchSuccesfulCheckBox.Location = new System.Drawing.Point(139, 125);
            this.batchSuccesfulCheckBox.Name = "batchSuccesfulCheckBox";
            this.batchSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.batchSuccesfulCheckBox.TabIndex = 11;
            this.batchSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(19, 125);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(35, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Batch";
            // 
            // serviceFailureCheckBox
            // 
            this.serviceFailureCheckBox.AutoSize = true;
            this.serviceFailureCheckBox.Location = new System.Drawing.Point(204, 145);
            this.serviceFailureCheckBox.Name = "serviceFailureCheckBox";
            this.serviceFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.serviceFailureCheckBox.TabIndex = 15;
            this.serviceFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // serviceSuccessfulCheckBox
            // 
            this.serviceSuccessfulCheckBox.AutoSize = true;
            this.serviceSuccessfulCheckBox.Location = new System.Drawing.Point(139, 145);
            this.serviceSuccessfulCheckBox.Name = "serviceSuccessfulCheckBox";
            this.serviceSuccessfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.serviceSuccessfulCheckBox.TabIndex = 14;
            this.serviceSuccessfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(19, 145);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(43, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "Service";
            // 
            // unlockFailureCheckBox
            // 
            this.unlockFailureCheckBox.AutoSize = true;
            this.unlockFailureCheckBox.Location = new System.Drawing.Point(204, 165);
            this.unlockFailureCheckBox.Name = "unlockFailureCheckBox";
            this.unlockFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.unlockFailureCheckBox.TabIndex = 18;
            this.unlockFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // unlockSuccesfulCheckBox
            // 
            this.unlockSuccesfulCheckBox.AutoSize = true;
            this.unlockSuccesfulCheckBox.Location = new System.Drawing.Point(139, 165);
            this.unlockSuccesfulCheckBox.Name = "unlockSuccesfulCheckBox";
            this.unlockSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.unlockSuccesfulCheckBox.TabIndex = 17;
            this.unlockSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(19, 165);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(41, 13);
            this.label9.TabIndex = 16;
            this.label9.Text = "Unlock";
            // 
            // networkCleartextFailureCheckBox
            // 
            this.networkCleartextFailureCheckBox.AutoSize = true;
            this.networkCleartextFailureCheckBox.Location = new System.Drawing.Point(204, 185);
            this.networkCleartextFailureCheckBox.Name = "networkCleartextFailureCheckBox";
            this.networkCleartextFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.networkCleartextFailureCheckBox.TabIndex = 21;
            this.networkCleartextFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // networkCleartextSuccesfulCheckBox
            // 
            this.networkCleartextSuccesfulCheckBox.AutoSize = true;
            this.networkCleartextSuccesfulCheckBox.Location = new System.Drawing.Point(139, 185);
            this.networkCleartextSuccesfulCheckBox.Name = "networkCleartextSuccesfulCheckBox";
            this.networkCleartextSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.networkCleartextSuccesfulCheckBox.TabIndex = 20;
            this.networkCleartextSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(19, 185);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(93, 13);
            this.label10.TabIndex = 19;
            this.label10.Text = "NetworkCleartext";
            // 
            // newCredentialsFailureCheckBox
            // 
            this.newCredentialsFailureCheckBox.AutoSize = true;
            this.newCredentialsFailureCheckBox.Location = new System.Drawing.Point(204, 245);
            this.newCredentialsFailureCheckBox.Name = "newCredentialsFailureCheckBox";
            this.newCredentialsFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.newCredentialsFailureCheckBox.TabIndex = 30;
            this.newCredentialsFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // newCredentialsSuccesfulCheckBox
            // 
            this.newCredentialsSuccesfulCheckBox.AutoSize = true;
            this.newCredentialsSuccesfulCheckBox.Location = new System.Drawing.Point(139, 245);
            this.newCredentialsSuccesfulCheckBox.Name = "newCredentialsSuccesfulCheckBox";
            this.newCredentialsSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.newCredentialsSuccesfulCheckBox.TabIndex = 29;
            this.newCredentialsSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(19, 245);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(96, 13);
            this.label11.TabIndex = 28;
            this.label11.Text = "NewCredentials";
            // 
            // remoteInteractiveFailureCheckBox
            // 
            this.remoteInteractiveFailureCheckBox.AutoSize = true;
            this.remoteInteractiveFailureCheckBox.Location = new System.Drawing.Point(204, 225);
            this.remoteInteractiveFailureCheckBox.Name = "remoteInteractiveFailureCheckBox";
            this.remoteInteractiveFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.remoteInteractiveFailureCheckBox.TabIndex = 27;
            this.remoteInteractiveFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // remoteInteractiveSuccesfulCheckBox
            // 
            this.remoteInteractiveSuccesfulCheckBox.AutoSize = true;
            this.remoteInteractiveSuccesfulCheckBox.Location = new System.Drawing.Point(139, 225);
            this.remoteInteractiveSuccesfulCheckBox.Name = "remoteInteractiveSuccesfulCheckBox";
            this.remoteInteractiveSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.remoteInteractiveSuccesfulCheckBox.TabIndex = 26;
            this.remoteInteractiveSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(19, 225);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(96, 13);
            this.label12.TabIndex = 25;
            this.label12.Text = "RemoteInteractive";
            // 
            // cachedInteractiveFailureCheckBox
            // 
            this.cachedInteractiveFailureCheckBox.AutoSize = true;
            this.cachedInteractiveFailureCheckBox.Location = new System.Drawing.Point(204, 205);
            this.cachedInteractiveFailureCheckBox.Name = "cachedInteractiveFailureCheckBox";
            this.cachedInteractiveFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.cachedInteractiveFailureCheckBox.TabIndex = 24;
            this.cachedInteractiveFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // cachedInteractiveSuccesfulCheckBox
            // 
            this.cachedInteractiveSuccesfulCheckBox.AutoSize = true;
            this.cachedInteractiveSuccesfulCheckBox.Location = new System.Drawing.Point(139, 205);
            this.cachedInteractiveSuccesfulCheckBox.Name = "cachedInteractiveSuccesfulCheckBox";
            this.cachedInteractiveSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.cachedInteractiveSuccesfulCheckBox.TabIndex = 23;
            this.cachedInteractiveSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(19, 205);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(83, 13);
            this.label13.TabIndex = 22;
            this.label13.Text = "CachedInteractive";
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(131, 362);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(212, 362);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.logonTab);
            this.tabControl2.Controls.Add(this.logoffTab);
            this.tabControl2.Controls.Add(this.tabPage1);
            this.tabControl2.Location = new System.Drawing.Point(7, 6);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(280, 350);
            this.tabControl2.TabIndex = 0;
            // 
            // logonTab
            // 
            this.logonTab.Controls.Add(this.label20);
            this.logonTab.Controls.Add(this.label19);
            this.logonTab.Controls.Add(this.label4);
            this.logonTab.Controls.Add(this.unlockFailureCheckBox);
            this.logonTab.Controls.Add(this.label1);
            this.logonTab.Controls.Add(this.unlockSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.label10);
            this.logonTab.Controls.Add(this.interactiveSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.label9);
            this.logonTab.Controls.Add(this.networkCleartextSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.interactiveFailureCheckBox);
            this.logonTab.Controls.Add(this.serviceFailureCheckBox);
            this.logonTab.Controls.Add(this.newCredentialsFailureCheckBox);
            this.logonTab.Controls.Add(this.networkCleartextFailureCheckBox);
            this.logonTab.Controls.Add(this.label5);
            this.logonTab.Controls.Add(this.serviceSuccessfulCheckBox);
            this.logonTab.Controls.Add(this.newCredentialsSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.label13);
            this.logonTab.Controls.Add(this.label6);
            this.logonTab.Controls.Add(this.label8);
            this.logonTab.Controls.Add(this.label11);
            this.logonTab.Controls.Add(this.cachedInteractiveSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.networkSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.batchFailureCheckBox);
            this.logonTab.Controls.Add(this.remoteInteractiveFailureCheckBox);
            this.logonTab.Controls.Add(this.cachedInteractiveFailureCheckBox);
            this.logonTab.Controls.Add(this.networkFailureCheckBox);
            this.logonTab.Controls.Add(this.batchSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.remoteInteractiveSuccesfulCheckBox);
            this.logonTab.Controls.Add(this.label12);
            this.logonTab.Controls.Add(this.label7);
            this.logonTab.Location = new System.Drawing.Point(4, 22);
            this.logonTab.Name = "logonTab";
            this.logonTab.Padding = new System.Windows.Forms.Padding(3);
            this.logonTab.Size = new System.Drawing.Size(272, 324);
            this.logonTab.TabIndex = 0;
            this.logonTab.Text = "Logon Types";
            this.logonTab.UseVisualStyleBackColor = true;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label20.Location = new System.Drawing.Point(19, 58);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(74, 13);
            this.label20.TabIndex = 1;
            this.label20.Text = "Logon Type";
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(19, 9);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(233, 41);
            this.label19.TabIndex = 0;
            this.label19.Text = "Choose which events are reported. You may decide that some events such as network" +
    " logons are to noisy and would like them excluded from your report.";
            // 
            // logoffTab
            // 
            this.logoffTab.Controls.Add(this.label34);
            this.logoffTab.Controls.Add(this.label21);
            this.logoffTab.Controls.Add(this.logoffUserInitiatedCheckBox);
            this.logoffTab.Controls.Add(this.label18);
            this.logoffTab.Controls.Add(this.label17);
            this.logoffTab.Controls.Add(this.label16);
            this.logoffTab.Controls.Add(this.logoffUnlockSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.label30);
            this.logoffTab.Controls.Add(this.logoffInteractiveSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.label15);
            this.logoffTab.Controls.Add(this.logoffNetworkCleartextSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.logoffServiceSuccessfulCheckBox);
            this.logoffTab.Controls.Add(this.logoffCachedInteractiveSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.loffLockedOutLbl);
            this.logoffTab.Controls.Add(this.label27);
            this.logoffTab.Controls.Add(this.label36);
            this.logoffTab.Controls.Add(this.label32);
            this.logoffTab.Controls.Add(this.logoffNewCredentialsSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.logoffNetworkSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.logoffBatchSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.logoffRemoteInteractiveSuccesfulCheckBox);
            this.logoffTab.Controls.Add(this.label37);
            this.logoffTab.Controls.Add(this.label29);
            this.logoffTab.Controls.Add(this.hLine1);
            this.logoffTab.Location = new System.Drawing.Point(4, 22);
            this.logoffTab.Name = "logoffTab";
            this.logoffTab.Padding = new System.Windows.Forms.Padding(3);
            this.logoffTab.Size = new System.Drawing.Size(272, 324);
            this.logoffTab.TabIndex = 2;
            this.logoffTab.Text = "Session End";
            this.logoffTab.UseVisualStyleBackColor = true;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label34.Location = new System.Drawing.Point(173, 58);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(69, 13);
            this.label34.TabIndex = 2;
            this.label34.Text = "Successful";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(19, 254);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(165, 13);
            this.label21.TabIndex = 22;
            this.label21.Text = "Account logon and logoff success";
            // 
            // logoffUserInitiatedCheckBox
            // 
            this.logoffUserInitiatedCheckBox.AutoSize = true;
            this.logoffUserInitiatedCheckBox.Location = new System.Drawing.Point(204, 254);
            this.logoffUserInitiatedCheckBox.Name = "logoffUserInitiatedCheckBox";
            this.logoffUserInitiatedCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffUserInitiatedCheckBox.TabIndex = 23;
            this.logoffUserInitiatedCheckBox.UseVisualStyleBackColor = true;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label18.Location = new System.Drawing.Point(19, 58);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(75, 13);
            this.label18.TabIndex = 1;
            this.label18.Text = "Account type";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(19, 9);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(233, 41);
            this.label17.TabIndex = 0;
            this.label17.Text = "Choose which events are reported. You may decide that some events such as network" +
    " logons are to noisy and would like them excluded from your report.";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(19, 85);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(57, 13);
            this.label16.TabIndex = 3;
            this.label16.Text = "Interactive";
            // 
            // logoffUnlockSuccesfulCheckBox
            // 
            this.logoffUnlockSuccesfulCheckBox.AutoSize = true;
            this.logoffUnlockSuccesfulCheckBox.Location = new System.Drawing.Point(251, 52);
            this.logoffUnlockSuccesfulCheckBox.Name = "logoffUnlockSuccesfulCheckBox";
            this.logoffUnlockSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffUnlockSuccesfulCheckBox.TabIndex = 12;
            this.logoffUnlockSuccesfulCheckBox.UseVisualStyleBackColor = true;
            this.logoffUnlockSuccesfulCheckBox.Visible = false;
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(19, 168);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(93, 13);
            this.label30.TabIndex = 13;
            this.label30.Text = "NetworkCleartext";
            // 
            // logoffInteractiveSuccesfulCheckBox
            // 
            this.logoffInteractiveSuccesfulCheckBox.AutoSize = true;
            this.logoffInteractiveSuccesfulCheckBox.Location = new System.Drawing.Point(204, 85);
            this.logoffInteractiveSuccesfulCheckBox.Name = "logoffInteractiveSuccesfulCheckBox";
            this.logoffInteractiveSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffInteractiveSuccesfulCheckBox.TabIndex = 4;
            this.logoffInteractiveSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(225, 23);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(41, 13);
            this.label15.TabIndex = 11;
            this.label15.Text = "Unlock";
            this.label15.Visible = false;
            // 
            // logoffNetworkCleartextSuccesfulCheckBox
            // 
            this.logoffNetworkCleartextSuccesfulCheckBox.AutoSize = true;
            this.logoffNetworkCleartextSuccesfulCheckBox.Location = new System.Drawing.Point(204, 165);
            this.logoffNetworkCleartextSuccesfulCheckBox.Name = "logoffNetworkCleartextSuccesfulCheckBox";
            this.logoffNetworkCleartextSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffNetworkCleartextSuccesfulCheckBox.TabIndex = 14;
            this.logoffNetworkCleartextSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // logoffServiceSuccessfulCheckBox
            // 
            this.logoffServiceSuccessfulCheckBox.AutoSize = true;
            this.logoffServiceSuccessfulCheckBox.Location = new System.Drawing.Point(204, 145);
            this.logoffServiceSuccessfulCheckBox.Name = "logoffServiceSuccessfulCheckBox";
            this.logoffServiceSuccessfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffServiceSuccessfulCheckBox.TabIndex = 10;
            this.logoffServiceSuccessfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // logoffCachedInteractiveSuccesfulCheckBox
            // 
            this.logoffCachedInteractiveSuccesfulCheckBox.AutoSize = true;
            this.logoffCachedInteractiveSuccesfulCheckBox.Location = new System.Drawing.Point(204, 205);
            this.logoffCachedInteractiveSuccesfulCheckBox.Name = "logoffCachedInteractiveSuccesfulCheckBox";
            this.logoffCachedInteractiveSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffCachedInteractiveSuccesfulCheckBox.TabIndex = 20;
            this.logoffCachedInteractiveSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // loffLockedOutLbl
            // 
            this.loffLockedOutLbl.AutoSize = true;
            this.loffLockedOutLbl.Location = new System.Drawing.Point(173, 36);
            this.loffLockedOutLbl.Name = "loffLockedOutLbl";
            this.loffLockedOutLbl.Size = new System.Drawing.Size(83, 13);
            this.loffLockedOutLbl.TabIndex = 15;
            this.loffLockedOutLbl.Text = "CachedInteractive";
            this.loffLockedOutLbl.Visible = false;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(19, 105);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(47, 13);
            this.label27.TabIndex = 5;
            this.label27.Text = "Network";
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(19, 145);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(43, 13);
            this.label36.TabIndex = 9;
            this.label36.Text = "Service";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(19, 207);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(96, 13);
            this.label32.TabIndex = 19;
            this.label32.Text = "NewCredentials";
            // 
            // logoffNewCredentialsSuccesfulCheckBox
            // 
            this.logoffNewCredentialsSuccesfulCheckBox.AutoSize = true;
            this.logoffNewCredentialsSuccesfulCheckBox.Location = new System.Drawing.Point(251, 92);
            this.logoffNewCredentialsSuccesfulCheckBox.Name = "logoffNewCredentialsSuccesfulCheckBox";
            this.logoffNewCredentialsSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffNewCredentialsSuccesfulCheckBox.TabIndex = 16;
            this.logoffNewCredentialsSuccesfulCheckBox.UseVisualStyleBackColor = true;
            this.logoffNewCredentialsSuccesfulCheckBox.Visible = false;
            // 
            // logoffNetworkSuccesfulCheckBox
            // 
            this.logoffNetworkSuccesfulCheckBox.AutoSize = true;
            this.logoffNetworkSuccesfulCheckBox.Location = new System.Drawing.Point(204, 105);
            this.logoffNetworkSuccesfulCheckBox.Name = "logoffNetworkSuccesfulCheckBox";
            this.logoffNetworkSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffNetworkSuccesfulCheckBox.TabIndex = 6;
            this.logoffNetworkSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // logoffBatchSuccesfulCheckBox
            // 
            this.logoffBatchSuccesfulCheckBox.AutoSize = true;
            this.logoffBatchSuccesfulCheckBox.Location = new System.Drawing.Point(204, 125);
            this.logoffBatchSuccesfulCheckBox.Name = "logoffBatchSuccesfulCheckBox";
            this.logoffBatchSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffBatchSuccesfulCheckBox.TabIndex = 8;
            this.logoffBatchSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // logoffRemoteInteractiveSuccesfulCheckBox
            // 
            this.logoffRemoteInteractiveSuccesfulCheckBox.AutoSize = true;
            this.logoffRemoteInteractiveSuccesfulCheckBox.Location = new System.Drawing.Point(204, 185);
            this.logoffRemoteInteractiveSuccesfulCheckBox.Name = "logoffRemoteInteractiveSuccesfulCheckBox";
            this.logoffRemoteInteractiveSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.logoffRemoteInteractiveSuccesfulCheckBox.TabIndex = 18;
            this.logoffRemoteInteractiveSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(19, 187);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(96, 13);
            this.label37.TabIndex = 17;
            this.label37.Text = "RemoteInteractive";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(19, 125);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(35, 13);
            this.label29.TabIndex = 7;
            this.label29.Text = "Batch";
            // 
            // hLine1
            // 
            this.hLine1.Location = new System.Drawing.Point(12, 236);
            this.hLine1.Name = "hLine1";
            this.hLine1.Size = new System.Drawing.Size(236, 2);
            this.hLine1.TabIndex = 21;
            this.hLine1.Tag = "";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label49);
            this.tabPage1.Controls.Add(this.label48);
            this.tabPage1.Controls.Add(this.label47);
            this.tabPage1.Controls.Add(this.label46);
            this.tabPage1.Controls.Add(this.label22);
            this.tabPage1.Controls.Add(this.label23);
            this.tabPage1.Controls.Add(this.label24);
            this.tabPage1.Controls.Add(this.label26);
            this.tabPage1.Controls.Add(this.lockedOutSuccesfulCheckBox);
            this.tabPage1.Controls.Add(this.resetPassFailureCheckBox);
            this.tabPage1.Controls.Add(this.resetPassSuccessfulCheckBox);
            this.tabPage1.Controls.Add(this.unlockedSuccesfulCheckBox);
            this.tabPage1.Controls.Add(this.changePassFailureCheckBox);
            this.tabPage1.Controls.Add(this.changePassSuccessfulCheckBox);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(272, 324);
            this.tabPage1.TabIndex = 1;
            this.tabPage1.Text = "Password Management";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label49.Location = new System.Drawing.Point(19, 58);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(46, 13);
            this.label49.TabIndex = 1;
            this.label49.Text = "Action:";
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label48.Location = new System.Drawing.Point(113, 58);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(69, 13);
            this.label48.TabIndex = 2;
            this.label48.Text = "Successful";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label47.Location = new System.Drawing.Point(191, 58);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(45, 13);
            this.label47.TabIndex = 3;
            this.label47.Text = "Failure";
            // 
            // label46
            // 
            this.label46.Location = new System.Drawing.Point(19, 9);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(233, 41);
            this.label46.TabIndex = 0;
            this.label46.Text = "Choose which events are reported. You may decide that some events such as network" +
    " logons are to noisy and would like them excluded from your report.";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(19, 125);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(106, 13);
            this.label22.TabIndex = 10;
            this.label22.Text = "Chage user\'s password";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(19, 145);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(96, 13);
            this.label23.TabIndex = 12;
            this.label23.Text = "Account lock out";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(19, 105);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(79, 13);
            this.label24.TabIndex = 7;
            this.label24.Text = "Lock/unlock PC";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(19, 85);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(92, 13);
            this.label26.TabIndex = 4;
            this.label26.Text = "Manual logoff/out";
            // 
            // lockedOutSuccesfulCheckBox
            // 
            this.lockedOutSuccesfulCheckBox.AutoSize = true;
            this.lockedOutSuccesfulCheckBox.Location = new System.Drawing.Point(139, 125);
            this.lockedOutSuccesfulCheckBox.Name = "lockedOutSuccesfulCheckBox";
            this.lockedOutSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.lockedOutSuccesfulCheckBox.TabIndex = 11;
            this.lockedOutSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // resetPassFailureCheckBox
            // 
            this.resetPassFailureCheckBox.AutoSize = true;
            this.resetPassFailureCheckBox.Location = new System.Drawing.Point(204, 105);
            this.resetPassFailureCheckBox.Name = "resetPassFailureCheckBox";
            this.resetPassFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.resetPassFailureCheckBox.TabIndex = 9;
            this.resetPassFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // resetPassSuccessfulCheckBox
            // 
            this.resetPassSuccessfulCheckBox.AutoSize = true;
            this.resetPassSuccessfulCheckBox.Location = new System.Drawing.Point(139, 105);
            this.resetPassSuccessfulCheckBox.Name = "resetPassSuccessfulCheckBox";
            this.resetPassSuccessfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.resetPassSuccessfulCheckBox.TabIndex = 8;
            this.resetPassSuccessfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // unlockedSuccesfulCheckBox
            // 
            this.unlockedSuccesfulCheckBox.AutoSize = true;
            this.unlockedSuccesfulCheckBox.Location = new System.Drawing.Point(139, 145);
            this.unlockedSuccesfulCheckBox.Name = "unlockedSuccesfulCheckBox";
            this.unlockedSuccesfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.unlockedSuccesfulCheckBox.TabIndex = 13;
            this.unlockedSuccesfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // changePassFailureCheckBox
            // 
            this.changePassFailureCheckBox.AutoSize = true;
            this.changePassFailureCheckBox.Location = new System.Drawing.Point(204, 85);
            this.changePassFailureCheckBox.Name = "changePassFailureCheckBox";
            this.changePassFailureCheckBox.Size = new System.Drawing.Size(15, 14);
            this.changePassFailureCheckBox.TabIndex = 6;
            this.changePassFailureCheckBox.UseVisualStyleBackColor = true;
            // 
            // changePassSuccessfulCheckBox
            // 
            this.changePassSuccessfulCheckBox.AutoSize = true;
            this.changePassSuccessfulCheckBox.Location = new System.Drawing.Point(139, 85);
            this.changePassSuccessfulCheckBox.Name = "changePassSuccessfulCheckBox";
            this.changePassSuccessfulCheckBox.Size = new System.Drawing.Size(15, 14);
            this.changePassSuccessfulCheckBox.TabIndex = 5;
            this.changePassSuccessfulCheckBox.UseVisualStyleBackColor = true;
            // 
            // AdvancedForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(294, 393);
            this.Controls.Add(this.tabControl2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced configuration";
            this.tabControl2.ResumeLayout(false);
            this.logonTab.ResumeLayout(false);
            this.logonTab.PerformLayout();
            this.logoffTab.ResumeLayout(false);
            this.logoffTab.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each get builds a new object from the current checkbox states, so editing the returned
        /// object does not change the form. Each set overwrites every checkbox it covers.
        /// </summary>
        public CollectConfiguration Configuration
        {
            get
            {
                // Members not assigned below keep whatever the CollectConfiguration constructor
                // gives them.
                CollectConfiguration configuration = new CollectConfiguration();

                // With both Interactive boxes ticked, Interactive becomes Successful | Failure;
                // with neither ticked, it becomes default(AuditType).
                MultiAudit logon = new MultiAudit();
                logon.Interactive = ToAuditType(interactiveSuccesfulCheckBox.Checked, interactiveFailureCheckBox.Checked);
                logon.Network = ToAuditType(networkSuccesfulCheckBox.Checked, networkFailureCheckBox.Checked);
                logon.Batch = ToAuditType(batchSuccesfulCheckBox.Checked, batchFailureCheckBox.Checked);
                logon.Service = ToAuditType(serviceSuccessfulCheckBox.Checked, serviceFailureCheckBox.Checked);
                logon.Unlock = ToAuditType(unlockSuccesfulCheckBox.Checked, unlockFailureCheckBox.Checked);
                logon.NetworkCleartext = ToAuditType(networkCleartextSuccesfulCheckBox.Checked, networkCleartextFailureCheckBox.Checked);
                logon.NewCredentials = ToAuditType(newCredentialsSuccesfulCheckBox.Checked, newCredentialsFailureCheckBox.Checked);
                logon.RemoteInteractive = ToAuditType(remoteInteractiveSuccesfulCheckBox.Checked, remoteInteractiveFailureCheckBox.Checked);
                logon.CachedInteractive = ToAuditType(cachedInteractiveSuccesfulCheckBox.Checked, cachedInteractiveFailureCheckBox.Checked);
                configuration.Logon = logon;

                // Session-end types have no failure column, so each value is either Successful or
                // default(AuditType) and never includes Failure.
                MultiAudit logoff = new MultiAudit();
                logoff.Interactive = logoffInteractiveSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                logoff.Network = logoffNetworkSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                logoff.Batch = logoffBatchSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                logoff.Service = logoffServiceSuccessfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                // This box and the new-credentials one are hidden, so the user cannot change them,
                // and they pass on whatever the setter last wrote.
                logoff.Unlock = logoffUnlockSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                logoff.NetworkCleartext = logoffNetworkCleartextSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                logoff.NewCredentials = logoffNewCredentialsSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                logoff.RemoteInteractive = logoffRemoteInteractiveSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                logoff.CachedInteractive = logoffCachedInteractiveSuccesfulCheckBox.Checked ? AuditType.Successful : default(AuditType);
                configuration.Logoff = logoff;

                // These three settings are plain booleans rather than audit flags.
                configuration.LogoffUserInitiated = logoffUserInitiatedCheckBox.Checked;
                configuration.LockedOut = lockedOutSuccesfulCheckBox.Checked;
                configuration.Unlocked = unlockedSuccesfulCheckBox.Checked;
                configuration.ChangePassword = ToAuditType(changePassSuccessfulCheckBox.Checked, changePassFailureCheckBox.Checked);
                configuration.ResetPassword = ToAuditType(resetPassSuccessfulCheckBox.Checked, resetPassFailureCheckBox.Checked);
                return configuration;
            }
            // value, value.Logon and value.Logoff must be non-null. A null in any of them throws
            // NullReferenceException partway through, and the boxes assigned before that point
            // stay updated.
            set
            {
                // Each audit value is split across two boxes: Successful | Failure ticks both, and
                // Failure alone ticks only the failure box.
                interactiveSuccesfulCheckBox.Checked = HasAudit(value.Logon.Interactive, AuditType.Successful);
                interactiveFailureCheckBox.Checked = HasAudit(value.Logon.Interactive, AuditType.Failure);
                networkSuccesfulCheckBox.Checked = HasAudit(value.Logon.Network, AuditType.Successful);
                networkFailureCheckBox.Checked = HasAudit(value.Logon.Network, AuditType.Failure);
                batchSuccesfulCheckBox.Checked = HasAudit(value.Logon.Batch, AuditType.Successful);
                batchFailureCheckBox.Checked = HasAudit(value.Logon.Batch, AuditType.Failure);
                serviceSuccessfulCheckBox.Checked = HasAudit(value.Logon.Service, AuditType.Successful);
                serviceFailureCheckBox.Checked = HasAudit(value.Logon.Service, AuditType.Failure);
                unlockSuccesfulCheckBox.Checked = HasAudit(value.Logon.Unlock, AuditType.Successful);
                unlockFailureCheckBox.Checked = HasAudit(value.Logon.Unlock, AuditType.Failure);
                networkCleartextSuccesfulCheckBox.Checked = HasAudit(value.Logon.NetworkCleartext, AuditType.Successful);
                networkCleartextFailureCheckBox.Checked = HasAudit(value.Logon.NetworkCleartext, AuditType.Failure);
                cachedInteractiveSuccesfulCheckBox.Checked = HasAudit(value.Logon.CachedInteractive, AuditType.Successful);
                cachedInteractiveFailureCheckBox.Checked = HasAudit(value.Logon.CachedInteractive, AuditType.Failure);
                remoteInteractiveSuccesfulCheckBox.Checked = HasAudit(value.Logon.RemoteInteractive, AuditType.Successful);
                remoteInteractiveFailureCheckBox.Checked = HasAudit(value.Logon.RemoteInteractive, AuditType.Failure);
                newCredentialsSuccesfulCheckBox.Checked = HasAudit(value.Logon.NewCredentials, AuditType.Successful);
                newCredentialsFailureCheckBox.Checked = HasAudit(value.Logon.NewCredentials, AuditType.Failure);

                // Only the Successful bit is read here, so a Failure bit in a Logoff value has no
                // box and is lost on the next get.
                logoffInteractiveSuccesfulCheckBox.Checked = HasAudit(value.Logoff.Interactive, AuditType.Successful);
                logoffNetworkSuccesfulCheckBox.Checked = HasAudit(value.Logoff.Network, AuditType.Successful);
                logoffBatchSuccesfulCheckBox.Checked = HasAudit(value.Logoff.Batch, AuditType.Successful);
                logoffServiceSuccessfulCheckBox.Checked = HasAudit(value.Logoff.Service, AuditType.Successful);
                logoffUnlockSuccesfulCheckBox.Checked = HasAudit(value.Logoff.Unlock, AuditType.Successful);
                logoffNetworkCleartextSuccesfulCheckBox.Checked = HasAudit(value.Logoff.NetworkCleartext, AuditType.Successful);
                logoffNewCredentialsSuccesfulCheckBox.Checked = HasAudit(value.Logoff.NewCredentials, AuditType.Successful);
                logoffRemoteInteractiveSuccesfulCheckBox.Checked = HasAudit(value.Logoff.RemoteInteractive, AuditType.Successful);
                logoffCachedInteractiveSuccesfulCheckBox.Checked = HasAudit(value.Logoff.CachedInteractive, AuditType.Successful);

                logoffUserInitiatedCheckBox.Checked = value.LogoffUserInitiated;
                lockedOutSuccesfulCheckBox.Checked = value.LockedOut;
                unlockedSuccesfulCheckBox.Checked = value.Unlocked;
                changePassSuccessfulCheckBox.Checked = HasAudit(value.ChangePassword, AuditType.Successful);
                changePassFailureCheckBox.Checked = HasAudit(value.ChangePassword, AuditType.Failure);
                resetPassSuccessfulCheckBox.Checked = HasAudit(value.ResetPassword, AuditType.Successful);
                resetPassFailureCheckBox.Checked = HasAudit(value.ResetPassword, AuditType.Failure);
            }
        }

        /// <summary>
        /// Starts from the zero value and ORs in one flag for each ticked box: (true, false) gives
        /// Successful, (true, true) gives Successful | Failure, and (false, false) stays zero. The
        /// two flags must be distinct bits so that HasAudit can later test them separately.
        /// </summary>
        private static AuditType ToAuditType(bool successful, bool failure)
        {
            AuditType result = default(AuditType);
            if (successful)
            {
                result |= AuditType.Successful;
            }
            if (failure)
            {
                result |= AuditType.Failure;
            }
            return result;
        }

        /// <summary>
        /// True only when every bit of flag is set in value. For example, with value Successful |
        /// Failure both flags return true, while with value Successful a test for Failure returns
        /// false.
        /// </summary>
        private static bool HasAudit(AuditType value, AuditType flag)
        {
            return (value & flag) == flag;
        }

        /// <summary>
        /// A caller of ShowDialog sees the OK result as confirmation, and Close ends the modal
        /// loop. The cancel path needs no handler, because cancelButton already carries
        /// DialogResult.Cancel.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
