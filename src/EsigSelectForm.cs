/*
 * Lets the logged-in user tick which signature ids to install and pick one as Outlook's default.
 * Load fetches the ids through Program, ticks those already stored and fills the default list
 * after a leading "none". Save stores the ticked ids, writes the files, sets the default and
 * closes. While open the form sits in Program.formesig, so Open brings it forward instead of
 * making a second one, and FormClosed clears it.
 */
using System;
using System.Windows.Forms;

namespace EvroLin
{
    public partial class EsigSelectForm : Form
    {
        public EsigSelectForm()
        {
            InitializeComponent();
        }

        // Opens the selection dialog as Program.Main does, or brings the open one to the front.
        public static void Open()
        {
            if (Program.formesig != null)
            {
                Program.formesig.BringToFront();
            }
            else
            {
                Program.formesig = new EsigSelectForm();
                Program.formesig.ShowDialog();
            }
        }

        private void EsigSelectForm_Load(object sender, EventArgs e)
        {
            string[] ceids = Program.GetEsigCEIDS();
            // Null means the ids could not be fetched. Closing during Load still runs FormClosed,
            // which clears Program.formesig.
            if (ceids == null)
            {
                MessageBox.Show("Your signatures could not be loaded. Please log in and check your connection.");
                Close();
                return;
            }

            // The unfiltered stored string. An id is ticked only on an exact, case-sensitive
            // match, so a stored "Support" leaves "support" unticked.
            string[] selected = Program.GetCustomerSelectedEsigs(false).Split(',');
            comboBoxDefault.Items.Add("none");
            foreach (string ceid in ceids)
            {
                checkedListBoxEsigs.Items.Add(ceid, Array.IndexOf(selected, ceid) >= 0);
                comboBoxDefault.Items.Add(ceid);
            }
            // "none" stands first, for a default that is not stored or no longer listed.
            comboBoxDefault.SelectedIndex = Math.Max(0, comboBoxDefault.Items.IndexOf(Program.GetCustomerDefaultEsigname()));
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // CheckedItems keeps list order, so ticking SALES and then 2024 still stores
            // "2024,SALES".
            string[] selected = new string[checkedListBoxEsigs.CheckedItems.Count];
            checkedListBoxEsigs.CheckedItems.CopyTo(selected, 0);
            Program.SetCustomerSelectedEsigs(string.Join(",", selected));
            // Writes the files now rather than at the next 24-hour tick.
            Program.ProcessEsigs();
            Program.SetOutlookDefaultSignature((string)comboBoxDefault.SelectedItem);
            Close();
        }

        private void EsigSelectForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.formesig = null;
        }
    }
}
