using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using EvroLin.Stubs;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvroLin.Tests
{
    // Each test runs against the stand-in service, in an empty signature folder, without the
    // registry keys it may write; it puts them back as it found them.
    public abstract class ProgramTest : IDisposable
    {
        protected const string Settings = @"HKEY_CURRENT_USER\Software\selrevia.com";
        protected const string OldProfile = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\Outlook\9375CFF0413111d3B88A00104B2A6676";
        protected static readonly string Signatures = "SIGNATURES" + Path.DirectorySeparatorChar;

        static ProgramTest()
        {
            // Port 0 makes the system choose a free port; the probe is stopped so that the service
            // can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The service reads accounts.txt and the signatures folder from the test output
            // folder.
            SignatureService.Start(port, AppDomain.CurrentDomain.BaseDirectory);
            Environment.SetEnvironmentVariable("ESIG_URL", "http://127.0.0.1:" + port + "/app-esig-download.php");
            // RemoveOldEsigs and ConvertOldFilenames upper-case whole paths, which resolve only on
            // a case-insensitive disk as on Windows: tests/run mounts one under Mono. A relative
            // folder keeps the upper-cased path valid.
            Directory.SetCurrentDirectory(Environment.GetEnvironmentVariable("EVROLIN_TEST_DISK") ?? Path.GetTempPath());
            // Sets Program's private signature path, by reflection, to the relative folder, so
            // files are written under the current directory.
            typeof(Program).GetField("outlook_esigpath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Signatures);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so each key is captured before the
        /// constructor deletes it.
        /// </summary>
        readonly SavedKey[] saved =
        {
            new SavedKey(Registry.CurrentUser, @"Software\selrevia.com"),
            new SavedKey(Registry.CurrentUser, OldProfile),
            new SavedKey(Registry.CurrentUser, @"Software\Microsoft\Office\16.0\Outlook"),
            new SavedKey(Registry.ClassesRoot, "Outlook.Application"),
        };

        protected ProgramTest()
        {
            foreach (SavedKey key in saved)
            {
                key.Delete();
            }
            if (Directory.Exists(Signatures))
            {
                Directory.Delete(Signatures, true);
            }
            // Recreated empty, so that SignatureFiles lists only what the current test wrote.
            Directory.CreateDirectory(Signatures);
        }

        public void Dispose()
        {
            // Copied first because a disposed form leaves OpenForms while it is being walked.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Dispose();
            }
            foreach (SavedKey key in saved)
            {
                key.Restore();
            }
        }

        protected static string LogIn(string username, string password)
        {
            using (var client = new WebClient())
            {
                var parms = new NameValueCollection { { "username", username }, { "password", password } };
                byte[] answer = client.UploadValues(Constants.url_esig + "?action=login", parms);
                return Program.ParseNameValueString(System.Text.Encoding.ASCII.GetString(answer))["ceid_ckie"];
            }
        }

        protected static object Setting(string name)
        {
            // Null when the key or the value is missing.
            return Registry.GetValue(Settings, name, null);
        }

        protected static string[] SignatureFiles()
        {
            // An ordinal sort gives a fixed order for expected arrays, with upper case before
            // lower case.
            return Directory.GetFiles(Signatures).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        // The value Outlook reads for a signature name: UTF-16 ending in a NUL character.
        protected static byte[] OutlookName(string name)
        {
            // For example, "SyteNix-SALES" is 13 characters plus the NUL, which gives 28 bytes.
            return System.Text.Encoding.Unicode.GetBytes(name + "\0");
        }

        protected static T Field<T>(object owner, string name)
        {
            // Throws if the type has no private instance field of that name, because GetField then
            // returns null.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // Closes the message boxes that the code under test shows, from inside their modal loop.
        protected static void CloseMessageBoxes()
        {
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // Boxes are found by the type name of the form that shows them.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    box.Close();
                }
            };
            timer.Start();
        }
    }

    // A registry key with its values and subkeys as a test found it.
    sealed class SavedKey
    {
        readonly RegistryKey root;
        readonly string path;
        readonly bool existed;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, RegistryValueKind> kinds = new Dictionary<string, RegistryValueKind>();
        readonly List<SavedKey> subkeys = new List<SavedKey>();

        public SavedKey(RegistryKey root, string path)
        {
            this.root = root;
            // A missing key is saved from its highest missing parent, so that the parents a test
            // creates go too.
            string parent;
            // For "A\B\C" where only A exists, the path goes to "A\B" and stops there because A
            // exists, so Delete also removes a B that a test creates.
            while (!Exists(path) && path.Contains("\\") && !Exists(parent = path.Substring(0, path.LastIndexOf('\\'))))
            {
                path = parent;
            }
            this.path = path;
            using (RegistryKey key = root.OpenSubKey(path))
            {
                if (key == null)
                {
                    return;
                }
                // Stays false when even the shortened path is missing; Write then writes nothing,
                // and Restore only deletes what the tests created.
                existed = true;
                foreach (string name in key.GetValueNames())
                {
                    // DoNotExpandEnvironmentNames keeps expandable strings as they were stored, so
                    // writing them back with their saved kind does not store expanded paths.
                    values[name] = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    kinds[name] = key.GetValueKind(name);
                }
                foreach (string name in key.GetSubKeyNames())
                {
                    subkeys.Add(new SavedKey(root, path + "\\" + name));
                }
            }
        }

        bool Exists(string name)
        {
            using (RegistryKey key = root.OpenSubKey(name))
            {
                return key != null;
            }
        }

        public void Delete()
        {
            // False: a missing key is not an error.
            root.DeleteSubKeyTree(path, false);
        }

        public void Restore()
        {
            // Deleting first removes values and subkeys that a test added.
            Delete();
            Write();
        }

        void Write()
        {
            if (!existed)
            {
                return;
            }
            using (RegistryKey key = root.CreateSubKey(path))
            {
                foreach (var value in values)
                {
                    key.SetValue(value.Key, value.Value, kinds[value.Key]);
                }
            }
            // Each subkey was captured as existing, so each one is recreated, empty ones included.
            foreach (SavedKey subkey in subkeys)
            {
                subkey.Write();
            }
        }
    }
}
