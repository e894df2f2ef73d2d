using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace EvroLin.Tests
{
    public class FormTests : ProgramTest
    {
        [Fact]
        public void LoginStoresTheNewUserAndOpensTheSelection()
        {
            // Ben's cookie and a stored selection come first, so the login as anna is a change of
            // user and must clear ESIGS.
            Program.SetCustomerLoginID(LogIn("ben", "ben-pass"));
            Program.SetCustomerSelectedEsigs("MAIN");
            // Already open, so the login brings it to the front rather than waiting on a modal one.
            var selection = Program.formesig = new EsigSelectForm();
            // Shown modeless so that the test goes on; ShowDialog would block here.
            var form = Program.formLogin = new LoginForm();
            form.Show();
            Field<TextBox>(form, "textBoxUsername").Text = "anna";
            Field<TextBox>(form, "textBoxPassword").Text = "anna-pass";

            Field<Button>(form, "buttonLogin").PerformClick();

            Assert.Equal(LogIn("anna", "anna-pass"), Setting("CEID_CKIE"));
            Assert.Equal("anna", Setting("UN"));
            Assert.Equal("1001", Setting("CUSTID"));
            Assert.Equal("1", Setting("ADM"));
            Assert.Equal("", Setting("ESIGS"));
            Assert.Null(Program.formLogin);
            Assert.Same(selection, Program.formesig);
            Program.formesig = null;
        }

        [Fact]
        public void RefusedLoginStoresNothing()
        {
            var form = Program.formLogin = new LoginForm();
            form.Show();
            Field<TextBox>(form, "textBoxUsername").Text = "anna";
            Field<TextBox>(form, "textBoxPassword").Text = "wrong";
            // Started before the click, because the refusal's message box blocks inside
            // PerformClick until the timer closes it.
            CloseMessageBoxes();

            Field<Button>(form, "buttonLogin").PerformClick();

            Assert.Null(Setting("CEID_CKIE"));
            // A refused login leaves the form open and still registered.
            Assert.Same(form, Program.formLogin);
            form.Close();
            Assert.Null(Program.formLogin);
        }

        [Fact]
        public void SaveInstallsTheTickedSignaturesAndSetsTheDefault()
        {
            Program.SetCustomerLoginID(LogIn("anna", "anna-pass"));
            Program.SetCustomerSelectedEsigs("support");
            // A file of a signature that is not kept: the expected folder contents below no longer
            // hold it.
            File.WriteAllText(Signatures + "SyteNix-support.HTM", "old");
            // An account subkey under the older Outlook profile path, where the default signature
            // is expected.
            Registry.CurrentUser.CreateSubKey(OldProfile + @"\00000002").Close();
            var form = Program.formesig = new EsigSelectForm();
            form.Show();
            var list = Field<CheckedListBox>(form, "checkedListBoxEsigs");
            // The service sorts ids ordinally: '2' (50) before 'S' (83) before 's' (115).
            Assert.Equal(new[] { "2024", "SALES", "support" }, list.Items.Cast<string>());
            Assert.Equal(new[] { "support" }, list.CheckedItems.Cast<string>());
            list.SetItemChecked(0, true);
            list.SetItemChecked(1, true);
            list.SetItemChecked(2, false);
            Field<ComboBox>(form, "comboBoxDefault").SelectedItem = "SALES";

            Field<Button>(form, "buttonSave").PerformClick();

            Assert.Equal("2024,SALES", Setting("ESIGS"));
            Assert.Equal(new[] { "SyteNix-2024.HTM", "SyteNix-2024.TXT", "SyteNix-SALES.HTM", "SyteNix-SALES.TXT" }, SignatureFiles());
            using (RegistryKey account = Registry.CurrentUser.OpenSubKey(OldProfile + @"\00000002"))
            {
                Assert.Equal(OutlookName("SyteNix-SALES"), account.GetValue("New Signature"));
            }
            Assert.Null(Program.formesig);
        }

        [Fact]
        public void SelectionWithoutLoginClosesQuietly()
        {
            Program.SetCustomerLoginID("");
            var form = Program.formesig = new EsigSelectForm();
            // With an empty cookie the service knows no account, so Load shows its error box,
            // which the timer closes.
            CloseMessageBoxes();

            form.Show();

            Assert.Null(Program.formesig);
        }

        [Fact]
        public void ExitInTheTrayMenuEndsTheProgram()
        {
            bool timedOut = false;
            using (var icon = new ProcessIcon())
            {
                icon.Display();
                ToolStripItem exit = Field<NotifyIcon>(icon, "ni").ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Exit");
                // Exit ends Application.Run, so its click has to come from inside that loop; a
                // timer fires it once the loop is running.
                var click = new System.Windows.Forms.Timer { Interval = 200 };
                click.Tick += (sender, e) => { click.Stop(); exit.PerformClick(); };
                click.Start();
                // Ends the loop if the menu does not, so that a broken Exit fails rather than hangs.
                var watchdog = new System.Windows.Forms.Timer { Interval = 10000 };
                watchdog.Tick += (sender, e) => { timedOut = true; Application.ExitThread(); };
                watchdog.Start();

                Application.Run();

                watchdog.Stop();
            }
            // Only the watchdog sets timedOut, so it stays false when Exit ended the loop.
            Assert.False(timedOut);
        }
    }
}
