/*
 * Drives the profile dialogs through their controls and checks what reaches the saved profile. The
 * first test edits a fresh default profile in MainDlg. A ModalDriver handler acts on the
 * AdvancedForm that the test expects the collection button to open. The test then reloads the
 * profile to check its fields, and reopens it to check that Cancel leaves the settings file as it
 * was. The second test sets a configuration on AdvancedForm directly and checks that each Logon
 * row reads and writes its own boxes.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LogonReporter.Tests
{
    public class ConfiguratorTests
    {
        /// <summary>
        /// The left box (Successful) of the row that the Logon tab labels with the text.
        /// </summary>
        static CheckBox SuccessfulBoxOfLogonRow(Form form, string label)
        {
            TabPage logonTab = TestData.Field<TabPage>(form, "logonTab");
            // Single throws unless exactly one label on the tab has this text, so a renamed or
            // repeated label fails here instead of picking a wrong row.
            Label rowLabel = logonTab.Controls.OfType<Label>().Single(control => control.Text == label);
            // A box is matched to the label only by an equal Top, so a row's boxes must share the
            // label's top edge; ordering by Left makes the first one the leftmost.
            return logonTab.Controls.OfType<CheckBox>().Where(box => box.Top == rowLabel.Top).OrderBy(box => box.Left).First();
        }

        [Fact]
        public void OkSavesTheEditedProfileAndCancelLeavesItAsItWas()
        {
            // A new folder for each run means no settings file from an earlier run is there when
            // the profile is loaded.
            TaskInfo.SettingsFolder = Path.Combine(TestData.NewFolder(), "Settings");
            string settingsFile = Path.Combine(TaskInfo.SettingsFolder, "default", "settings.xml");
            using (new ModalDriver().On("AdvancedForm", form =>
            {
                SuccessfulBoxOfLogonRow(form, "CachedInteractive").Checked = false;
                TestData.Field<Button>(form, "okButton").PerformClick();
            }))
            using (MainDlg dialog = new MainDlg(TaskInfo.Load("default")))
            {
                dialog.Show();
                TestData.Field<TextBox>(dialog, "domainTextBox").Text = "corp.test";
                TestData.Field<CheckBox>(dialog, "workstationCheckBox").Checked = true;
                // The empty line between the two addresses is expected to be dropped, as the
                // Emails assertion below shows.
                TestData.Field<TextBox>(dialog, "emailsTextBox").Text = "a@corp.test\r\n\r\nb@corp.test";
                TestData.Field<Button>(dialog, "collectionButton").PerformClick();
                TestData.Field<Button>(dialog, "okButton").PerformClick();
            }

            TaskInfo saved = TaskInfo.Load("default");
            Assert.Equal("corp.test", saved.Domain);
            // Only the workstation box is set here, so DomainController and Server are expected to
            // come from the default profile.
            Assert.Equal(ComputerType.DomainController | ComputerType.Server | ComputerType.Workstation, saved.ComputerType);
            Assert.Equal(new[] { "a@corp.test", "b@corp.test" }, saved.Emails);
            // Only the Successful box of this row was cleared, so Failure is expected to remain;
            // NewCredentials keeping both shows that the other row was untouched.
            Assert.Equal(AuditType.Failure, saved.CollectConfiguration.Logon.CachedInteractive);
            Assert.Equal(AuditType.Successful | AuditType.Failure, saved.CollectConfiguration.Logon.NewCredentials);

            // The text written by OK is kept so that the Cancel path below can be compared with it
            // exactly.
            string written = File.ReadAllText(settingsFile);
            using (MainDlg dialog = new MainDlg(saved))
            {
                dialog.Show();
                Assert.Equal("corp.test", TestData.Field<TextBox>(dialog, "domainTextBox").Text);
                TestData.Field<TextBox>(dialog, "domainTextBox").Text = "other.test";
                TestData.Field<Button>(dialog, "cancelButton").PerformClick();
            }
            Assert.Equal(written, File.ReadAllText(settingsFile));
        }

        [Fact]
        public void AdvancedFormShowsEachLogonRowInItsOwnBoxes()
        {
            CollectConfiguration configuration = new CollectConfiguration();
            configuration.Logon.CachedInteractive = AuditType.None;
            configuration.Logon.NewCredentials = AuditType.Successful;
            using (AdvancedForm form = new AdvancedForm())
            {
                form.Configuration = configuration;
                Assert.False(SuccessfulBoxOfLogonRow(form, "CachedInteractive").Checked);
                Assert.True(SuccessfulBoxOfLogonRow(form, "NewCredentials").Checked);

                SuccessfulBoxOfLogonRow(form, "CachedInteractive").Checked = true;
                SuccessfulBoxOfLogonRow(form, "NewCredentials").Checked = false;
                // The test expects Configuration, read after the boxes change, to give their new
                // states rather than the object set before.
                Assert.Equal(AuditType.Successful, form.Configuration.Logon.CachedInteractive);
                Assert.Equal(AuditType.None, form.Configuration.Logon.NewCredentials);
            }
        }
    }
}
