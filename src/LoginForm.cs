/*
 * Logs the user in to the signature service and stores the account it answers with. The button
 * posts the user name and password and parses the name=value reply with
 * Program.ParseNameValueString. On logincode "1" it stores the cookie, user name, customer id and
 * admin flag, then closes and opens the selection dialog. On "0" it shows the service's message
 * and leaves the form open. While open the form sits in Program.formLogin, which FormClosed
 * clears.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace EvroLin
{
    public partial class LoginForm : Form
    {
        public LoginForm()
        {
            InitializeComponent();
            // Prefills the user name stored by the last successful login.
            textBoxUsername.Text = Program.GetCustomerUsername();
        }

        // Opens the login dialog as Program.Main does, or brings the open one to the front.
        public static void Open()
        {
            if (Program.formLogin != null)
            {
                Program.formLogin.BringToFront();
            }
            else
            {
                Program.formLogin = new LoginForm();
                Program.formLogin.ShowDialog();
            }
        }

        private void buttonLogin_Click(object sender, EventArgs e)
        {
            using (var client = new System.Net.WebClient())
            {
                string fullurl = Constants.url_esig + "?action=login";
                NameValueCollection parms = new NameValueCollection();
                parms.Add("username", textBoxUsername.Text);
                parms.Add("password", textBoxPassword.Text);
                byte[] responseArray;
                try
                {
                    // A network failure shows its message and stores nothing, so the user can try
                    // again in the same form.
                    responseArray = client.UploadValues(fullurl, "POST", parms);
                }
                catch (System.Net.WebException ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }

                // ASCII decoding turns any non-ASCII byte of the reply into '?'.
                string text = System.Text.Encoding.ASCII.GetString(responseArray);
                NameValueCollection qscoll = Program.ParseNameValueString(text);
                // A reply whose logincode is neither "1" nor "0", such as an empty body, matches
                // no branch and does nothing.
                String logincode = qscoll["logincode"];
                String ceid_ckie = qscoll["ceid_ckie"];

                // Stored as DynamicInstallCheck stores it. A new login has nothing selected yet,
                // so the selection dialog follows.
                if (logincode == "1")
                {
                    // Read before it is overwritten, so that a change of account can be detected
                    // below.
                    String oldceid = Program.GetCustomerLoginID();
                    Program.SetCustomerLoginID(ceid_ckie);
                    Program.SetCustomerUsername(textBoxUsername.Text);
                    Program.SetCustomerId(qscoll["custid"]);
                    Program.SetCustomerIsAdmin(qscoll["isadmin"]);
                    // User Changed
                    if (ceid_ckie != oldceid)
                    {
                        // Logging in again as the same account gives the same cookie and keeps the
                        // selection.
                        Program.SetCustomerSelectedEsigs("");
                    }
                    Close();
                    // If a selection dialog is already open, it is brought forward instead of a
                    // second one being made.
                    EsigSelectForm.Open();
                }
                else if (logincode == "0")
                {
                    MessageBox.Show(qscoll["msg"]);
                }
            }
        }

        private void LoginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.formLogin = null;
        }
    }
}
