using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvroLin
{
    // The program's place in the notification area. It has no main window: this icon's menu is
    // the user's way into it while it runs.
    class ProcessIcon : IDisposable
    {
        NotifyIcon ni;

        public ProcessIcon()
        {
            ni = new NotifyIcon();
        }

        public void Display()
        {
            // A placeholder: the program ships no icon of its own.
            ni.Icon = SystemIcons.Application;
            ni.Text = "Email signatures";
            ni.ContextMenuStrip = new ContextMenuStrip();
            ni.ContextMenuStrip.Items.Add("Select signatures", null, (sender, e) => EsigSelectForm.Open());
            ni.ContextMenuStrip.Items.Add("Log in", null, (sender, e) => LoginForm.Open());
            // Ends Application.Run in Program.Main, which then disposes this icon.
            ni.ContextMenuStrip.Items.Add("Exit", null, (sender, e) => Application.Exit());
            ni.Visible = true;
        }

        public void Dispose()
        {
            ni.Dispose();
        }
    }
}
