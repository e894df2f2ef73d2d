/*
 * Keeps Outlook email signature files on this machine in step with a web service, as a
 * single-instance tray program. Main finds the signature folder, renames files with the old
 * prefix, may log in from an install file name kept in the registry, then shows a dialog or syncs
 * at once, and repeats the sync every 24 hours. A sync downloads an HTML and a text file for each
 * selected id and deletes prefixed files no longer selected. Static fields carry shared state: the
 * login cookie that every service call sends, and the folder path and store flag Main sets before
 * any file work.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Net;
using System.Collections.Specialized;
using Microsoft.Win32;
using System.Text;
using System.Timers;
using System.Collections.Generic;

namespace EvroLin
{
    static class Program
    {
        /// <summary>
        /// Fires ProcessEsigs every 24 hours on a thread-pool thread, separate from the form
        /// thread.
        /// </summary>
        public static System.Timers.Timer aTimer;

        /// <summary>
        /// Stays null until Main creates the form, so the BringToFront branches only run if
        /// something else has set these fields.
        /// </summary>
        public static LoginForm formLogin = null;
        public static EsigSelectForm formesig = null;
        private static string reg_userRoot = @"HKEY_CURRENT_USER\Software";
        private static string reg_subkey = "selrevia.com";
        /// <summary>
        /// Full key name including its root, as Registry.GetValue and SetValue require; every
        /// stored setting is a string value under this key.
        /// </summary>
        private static string reg_keyName = reg_userRoot + "\\" + reg_subkey;
        /// <summary>
        /// Empty until GetCustomerLoginID or SetCustomerLoginID runs. While it is empty,
        /// GetEsigCEIDS returns null and ProcessEsigs does nothing.
        /// </summary>
        private static string ceid_cookie = "";
        private static string appData = "";
        /// <summary>
        /// Ends with a backslash, so file names are appended without a separator.
        /// </summary>
        private static string outlook_esigpath = "";
        /// <summary>
        /// True when the store-style folder exists. This makes GetOutlookRegistryVersion report 16
        /// when no Outlook class key is found, and lets GetOutlookProfileRegistryKey try the
        /// Profiles_AppX branch.
        /// </summary>
        private static bool outlook_store_version2016 = false;



        [STAThread]
        static void Main()
        {
            // Set by the Mutex constructor: true only if this process created the named mutex, and
            // so is the first instance.
            bool boolIsNew;

            // get the application GUID as defined in AssemblyInfo.cs
            string appGUID =
                ((GuidAttribute)Assembly.GetExecutingAssembly().
                    GetCustomAttributes(typeof(GuidAttribute), false).
                        GetValue(0)).Value;

            // Need a place to store a return value in Mutex() constructor call
            var mutex = new Mutex(true, appGUID, out boolIsNew);

            // if another Mutex owns this application GUID, quit this app.
            if (!boolIsNew) return;

            // Limits outgoing HTTPS from WebClient to TLS 1.1 and 1.2 for every request this
            // process makes.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            appData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Outlook Store Signatures Folder - This is a windows 10 application which uses
            // an app store approach to storing signatures from 2016 versions of Outlook on.
            outlook_esigpath = appData+"\\Packages\\Microsoft.Office.Desktop_8wekyb3d8bbwe\\LocalCache\\Roaming\\Microsoft\\Signatures\\";
            // The store-style folder wins when it exists. Otherwise appData is switched to the
            // roaming folder and the classic path is used.
            if (Directory.Exists(outlook_esigpath))
            {
                outlook_store_version2016 = true;
            }
            else
            {
                // Outlook Esig Path (Outlook earlier than 2016)
                appData = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                outlook_esigpath = appData + @"\Microsoft\Signatures\";
                if (!Directory.Exists(outlook_esigpath))
                {
                    // Check if outlook is installed first
                    try
                    {
                        // The folder is only created when the Outlook.Application\CurVer class key
                        // exists. If it doesn't, the path stays missing, and UpdateEsig and
                        // RemoveOldEsigs then do nothing.
                        RegistryKey key = Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer", false);
                        if (key != null)
                        {
                            Directory.CreateDirectory(outlook_esigpath);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred creating your Outlook Signatures directory. \n" + ex + "");
                    }
                }
            }

            // Convert old Email Signatures (selreVia-CEID.HTM) to new
            // (SyteNix-CEID.HTM)
            ConvertOldFilenames();

            // Dynamic install path check
            bool is_dynamic_install = DynamicInstallCheck();

            // Setup 24 hour repeat timer
            aTimer = new System.Timers.Timer();
            // The timer starts before any dialog opens, so the first timed sync comes 24 hours
            // after start-up whichever branch below runs. 24 * 60 * 60 * 1000 gives 86,400,000 ms.
            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            // 24 Hours
            aTimer.Interval = (1000 * 60 * 60 * 24);
            aTimer.Enabled = true;
            aTimer.AutoReset = true;

            // Start-up takes one of three paths: with no stored login cookie the login dialog is
            // shown; a successful dynamic install opens the signature picker; otherwise the stored
            // selection is synced at once. This call also loads ceid_cookie, which ProcessEsigs
            // needs in the last branch.
            if (GetCustomerLoginID() == "")
            {
                if (formLogin != null)
                {
                    formLogin.BringToFront();
                }
                else
                {
                    formLogin = new LoginForm();
                    // ShowDialog blocks until the dialog closes, so the tray icon only appears
                    // afterwards.
                    formLogin.ShowDialog();
                }
            }
            else if (is_dynamic_install == true)
            {
                if (formesig != null)
                {
                    formesig.BringToFront();
                }
                else
                {
                    formesig = new EsigSelectForm();
                    formesig.ShowDialog();
                }
            }
            else
            {
                ProcessEsigs();
            }

            // Application.Run with no form runs a message loop until Application.Exit or
            // ExitThread is called. Disposing the icon then removes it from the tray.
            using (ProcessIcon pi = new ProcessIcon())
            {
                pi.Display();
                Application.Run();
            }

            // Keeps the mutex reachable until the loop ends, so the name stays owned while the
            // program runs and a second instance still sees boolIsNew as false.
            GC.KeepAlive(mutex);
        }
        /// <summary>
        /// Disabling the timer during the run stops a slow sync from overlapping the next tick.
        /// Re-enabling in finally restarts the 24-hour count from the end of the run, even when
        /// ProcessEsigs throws.
        /// </summary>
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // If we miss an update through not being started or problem / computer off etc.
            // Run each update again in 24 hours to prevent emails carrying out of date signatures.
            aTimer.Enabled = false;
            try
            {
                ProcessEsigs();
            }
            finally
            {
                aTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Posts the cookie in the form body with the id in the query string, and returns the
        /// trimmed UTF-8 reply. Returns "" when WebClient throws a WebException; other exceptions
        /// pass to the caller.
        /// </summary>
        public static string GetEsigHTML(string ceid)
        {

            string text = "";

            using (var client = new System.Net.WebClient())
            {
                string fullurl = Constants.url_esig + "?action=getesig&ceid=" + ceid;
                NameValueCollection parms = new NameValueCollection();
                parms.Add("ceid_cookie", ceid_cookie);
                byte[] responseArray;
                try
                {
                    responseArray = client.UploadValues(fullurl, "POST", parms);
                }
                catch (System.Net.WebException)
                {
                    return text;
                }
                text = System.Text.Encoding.UTF8.GetString(responseArray);
                text = text.Trim();
            }

            return text;

        }

        /// <summary>
        /// Same request as GetEsigHTML plus txt=1 in the query string. Each "\n" becomes "\r\n", so
        /// "a\nb" is returned as "a\r\nb".
        /// </summary>
        public static string GetEsigTEXT(string ceid)
        {

            string text = "";

            using (var client = new System.Net.WebClient())
            {
                string fullurl = Constants.url_esig + "?action=getesig&txt=1&ceid=" + ceid;
                NameValueCollection parms = new NameValueCollection();
                parms.Add("ceid_cookie", ceid_cookie);
                byte[] responseArray;
                try
                {
                    responseArray = client.UploadValues(fullurl, "POST", parms);
                }
                catch (System.Net.WebException)
                {
                    return text;
                }
                text = System.Text.Encoding.UTF8.GetString(responseArray);
                text = text.Trim();
                // Convert \n line endings to \r\n
                text = text.Replace("\n", "\r\n");
            }

            return text;

        }


        /// <summary>
        /// Both bodies are fetched before the check, so each id costs two requests. Files are
        /// written only when the HTML is non-empty and the folder exists; the TXT is then written
        /// even if its own request gave "". Existing files are overwritten.
        /// </summary>
        public static void UpdateEsig(string ceid)
        {
            string path_to_file_HTM = outlook_esigpath + @"SyteNix-" + ceid + ".HTM";
            string path_to_file_txt = outlook_esigpath + @"SyteNix-" + ceid + ".TXT";

            string text_htm = GetEsigHTML(ceid);
            string text_txt = GetEsigTEXT(ceid);

            // Write HTML and PLAIN files
            if (text_htm != "")
            {
                if (Directory.Exists(outlook_esigpath))
                {
                    System.IO.File.WriteAllText(path_to_file_HTM, text_htm);
                    System.IO.File.WriteAllText(path_to_file_txt, text_txt);
                }
            }

        }

        /// <summary>
        /// Asks the service which ids this login may use. A reply "ceids=3,7" yields ["3","7"].
        /// Returns null when there is no cookie, the request fails, or the reply has no ceids pair.
        /// </summary>
        public static string[] GetEsigCEIDS()
        {
            string[] ceidsArray = null;
            if (ceid_cookie != "")
            {
                using (var client = new WebClient())
                {
                    NameValueCollection parms = new NameValueCollection();
                    parms.Add("ceid_cookie", ceid_cookie);
                    byte[] responseArray;
                    try
                    {
                        responseArray = client.UploadValues(Constants.url_esig + "?action=getceids", "POST", parms);
                    }
                    catch (System.Net.WebException)
                    {
                        return ceidsArray;
                    }
                    string text = System.Text.Encoding.UTF8.GetString(responseArray);
                    NameValueCollection qscoll = ParseNameValueString(text);
                    String ceids = qscoll["ceids"];
                    if (ceids != null)
                    {
                        ceidsArray = ceids.Split(',');
                    }
                }
            }
            return ceidsArray;
        }

        /// <summary>
        /// Order matters: each selected id is downloaded before RemoveOldEsigs deletes files whose
        /// id is not in the same list.
        /// </summary>
        public static void ProcessEsigs()
        {
            if (ceid_cookie != "")
            {
                // Get Customer Selected Install List
                String ceids = GetCustomerSelectedEsigs();
                // The list comes back already filtered against the service's ids (see
                // GetCustomerSelectedEsigs), so ids the login may no longer use are neither
                // downloaded nor kept.
                String[] ceidsArray = ceids.Split(',');
                if (ceidsArray == null) return;
                foreach (string ceid in ceidsArray)
                {
                    UpdateEsig(ceid);
                }
                // Remove Old Signatures
                RemoveOldEsigs(ceidsArray);


            } // End of ceid != ""
        }

        public static void RemoveOldEsigs(string[] ceidsArray)
        {
            // An empty array deletes nothing.
            if (ceidsArray.Length > 0)
            {
                if (Directory.Exists(outlook_esigpath))
                {
                    // Only files with the current prefix and .HTM extension are considered; TXT
                    // files are removed only as partners of such an HTM.
                    string[] files = Directory.GetFiles(outlook_esigpath, "SyteNix-*.HTM");

                    foreach (string file in files)
                    {
                        // The whole path is uppercased, so the extracted id is compared with each
                        // ceid uppercased. For example "SyteNix-ab1.HTM" yields "AB1", which
                        // matches "ab1". Deleting by the uppercased path still works because
                        // Windows file names are case-insensitive.
                        string path_HTM = file.ToUpper();
                        string path_file = Path.GetFileName(path_HTM);
                        string path_TXT = path_HTM.Replace(".HTM", ".TXT");
                        string filename = path_file.Replace("SYTENIX-", "");
                        filename = filename.Replace(".HTM", "");

                        // Any SyteNix HTM whose id is not in the current list is deleted,
                        // together with its TXT partner if one exists.
                        if (!Array.Exists(ceidsArray, s => s.ToUpper() == filename))
                        {
                            File.Delete(path_HTM);
                            if (File.Exists(path_TXT))
                            {
                                File.Delete(path_TXT);
                            }
                        }
                    }
                }
            }
        }



        public static string GetCustomerLoginID()
        {
            // Registry.GetValue returns null when the key itself is missing, and the given default
            // when only the value is missing. Both end up as "". Unlike the other getters, this
            // one also stores the result in ceid_cookie for the service calls.
            ceid_cookie = (string)Registry.GetValue(reg_keyName, "CEID_CKIE", "");
            if (string.IsNullOrEmpty(ceid_cookie)) { ceid_cookie = ""; }
            return ceid_cookie;
        }
        public static string GetCustomerUsername()
        {
            string username = (string)Registry.GetValue(reg_keyName, "UN", "");
            if (string.IsNullOrEmpty(username)) { username = ""; }
            return username;
        }
        public static string GetCustomerId()
        {
            string custid = (string)Registry.GetValue(reg_keyName, "CUSTID", "");
            if (string.IsNullOrEmpty(custid)) { custid = ""; }
            return custid;
        }
        public static string GetCustomerIsAdmin()
        {
            string isadmin = (string)Registry.GetValue(reg_keyName, "ADM", "");
            if (string.IsNullOrEmpty(isadmin)) { isadmin = ""; }
            return isadmin;
        }
        /// <summary>
        /// With validate, only stored ids that the service also lists are kept, in stored order and
        /// compared case-sensitively. Stored "a,b,c" against service "b,c,d" gives "b,c". If the
        /// service list is null, or no stored id appears in it, the stored string is returned
        /// unchanged.
        /// </summary>
        public static string GetCustomerSelectedEsigs(bool validate = true)
        {
            string selected_ceids = (string)Registry.GetValue(reg_keyName, "ESIGS", "");
            if (string.IsNullOrEmpty(selected_ceids)) { selected_ceids = ""; }
            if (validate == true)
            {
                string[] ceids = GetEsigCEIDS();
                string new_selected = "";
                if (ceids != null)
                {
                    string[] new_selected_array = selected_ceids.Split(new char[] { ',' });
                    foreach (string selid in new_selected_array)
                    {
                        if (Array.Exists(ceids, s => s.Equals(selid)))
                        {
                            new_selected = new_selected + selid + ",";
                        }
                    }
                    if (new_selected != "")
                    {
                        // Drops the trailing comma added after each kept id.
                        selected_ceids = new_selected.Substring(0, new_selected.Length - 1);
                    }
                }
            }
            return selected_ceids;
        }
        public static string GetCustomerDefaultEsigname()
        {
            string esigname = (string)Registry.GetValue(reg_keyName, "DEFAULT", "");
            if (string.IsNullOrEmpty(esigname)) { esigname = ""; }
            return esigname;
        }



        /// <summary>
        /// Updates the in-memory cookie as well as the registry, so service calls later in this run
        /// use the new value without a re-read.
        /// </summary>
        public static void SetCustomerLoginID(string ceid_cookie_in)
        {
            ceid_cookie = ceid_cookie_in;
            Registry.SetValue(reg_keyName, "CEID_CKIE", ceid_cookie_in);
        }
        public static void SetCustomerUsername(string username)
        {
            Registry.SetValue(reg_keyName, "UN", username);
        }
        public static void SetCustomerId(string custid)
        {
            Registry.SetValue(reg_keyName, "CUSTID", custid);
        }
        public static void SetCustomerIsAdmin(string isadmin)
        {
            Registry.SetValue(reg_keyName, "ADM", isadmin);
        }
        public static void SetCustomerSelectedEsigs(string selected_ceids)
        {
            Registry.SetValue(reg_keyName, "ESIGS", selected_ceids);
        }

        /// <summary>
        /// Reads the default value of the CurVer class key, such as "Outlook.Application.16", and
        /// strips the prefix to parse 16. With no key, the result is 16 when the store folder was
        /// found, else 0. A missing or non-numeric value also gives 0.
        /// </summary>
        public static int GetOutlookRegistryVersion()
        {
            int version = 0;
            RegistryKey clsRoot = null;
            clsRoot = Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer", false);
            if (clsRoot == null) {
                if (outlook_store_version2016 == true)
                {
                    return 16;
                }
                else
                {
                    return 0;
                }
            }

            string strVersion = (string)clsRoot.GetValue(null);
            clsRoot.Close();
            if (string.IsNullOrEmpty(strVersion)) { strVersion = ""; }
            strVersion = strVersion.Replace("Outlook.Application.", "");
            // Check if version is an int 7 onwards
            if (Int32.TryParse(strVersion, out version))
            {
                return version;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads DefaultProfile under the Office version key, e.g.
        /// Software\Microsoft\Office\16.0\Outlook for version 16. Falls back to "Outlook" when the
        /// key or value is missing or empty.
        /// </summary>
        public static string GetOutlookRegistryDefaultProfile(int version)
        {
            string default_profile = ""; string reg_profiles = "";
            reg_profiles = "Software\\Microsoft\\Office\\" + version + ".0\\Outlook";
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey defaultKey = currentUser.OpenSubKey(reg_profiles, false);
            if (defaultKey != null)
            {
                default_profile = (string)defaultKey.GetValue("DefaultProfile");
                defaultKey.Close();
            }
            if (string.IsNullOrEmpty(default_profile)) { default_profile = "Outlook"; }
            return default_profile;
        }

        /// <summary>
        /// Versions below 15, including 0 when none was detected, use the Windows Messaging
        /// Subsystem path with the profile named "Outlook". Later versions use the default profile
        /// under the Office version key, then the Profiles_AppX key when the store flag is set. The
        /// key is opened read-only, may be null, and the caller must close it.
        /// </summary>
        public static RegistryKey GetOutlookProfileRegistryKey() {
            string reg_path = ""; string default_profile = "";
            RegistryKey keyEmail = null;
            int outlook_version = GetOutlookRegistryVersion();
            if (outlook_version < 15)
            {
                reg_path = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\Outlook\\9375CFF0413111d3B88A00104B2A6676";
                keyEmail = Registry.CurrentUser.OpenSubKey(reg_path);
            }
            else
            {
                // Get their default profile first
                default_profile = GetOutlookRegistryDefaultProfile(outlook_version);
                // Now work out the proper path
                reg_path = "Software\\Microsoft\\Office\\" + outlook_version + ".0\\Outlook\\Profiles\\";
                keyEmail = Registry.CurrentUser.OpenSubKey(reg_path +
                                    default_profile + @"\9375CFF0413111d3B88A00104B2A6676");
                // If none found by registry

                if (keyEmail == null && outlook_store_version2016 == true)
                {
                    reg_path = "Software\\Microsoft\\Office\\" + outlook_version + ".0\\Outlook\\Profiles_AppX\\";
                    keyEmail = Registry.CurrentUser.OpenSubKey(reg_path +
                                    default_profile + @"\9375CFF0413111d3B88A00104B2A6676");
                }
                
            }
            return keyEmail;
        }

        /// <summary>
        /// Each subkey of the profile key is opened writable and gets the signature values. Returns
        /// false, and stores nothing, only when the profile key is missing. Otherwise the chosen
        /// name is stored as DEFAULT, which ConvertOldFilenames reads to apply it again.
        /// </summary>
        public static bool SetOutlookDefaultSignature(string esigname)
        {
            RegistryKey keyEmail = GetOutlookProfileRegistryKey();

            if (keyEmail == null) { return false; }

            // Get profiles values
            String[] values = keyEmail.GetSubKeyNames();
            RegistryKey keyGetEmail;
            string new_signature_value;
            foreach (string emailaddress in values)
            {
                keyGetEmail = keyEmail.OpenSubKey(emailaddress, true);
                // Outlook's profile stores the signature name as UTF-16 bytes ending in a NUL
                // character. The name is the file base name without extension, so "SyteNix-" +
                // esigname must match the files written by UpdateEsig.
                new_signature_value = "SyteNix-" + esigname + "\0";
                // The special name "none" removes both signature values instead of writing a
                // signature called "SyteNix-none".
                if (esigname == "none")
                {
                    if ((byte[])keyGetEmail.GetValue("New Signature") != null)
                    {
                        keyGetEmail.DeleteValue("New Signature");
                    }
                    if ((byte[])keyGetEmail.GetValue("Reply-Forward Signature") != null)
                    {
                        keyGetEmail.DeleteValue("Reply-Forward Signature");
                    }
                }
                else
                {
                    // For esigname "42", the value is "<prefix>42" plus NUL, encoded by
                    // Encoding.Unicode as little-endian UTF-16 bytes and stored as REG_BINARY. New
                    // messages and replies get the same name.
                    keyGetEmail.SetValue("New Signature", Encoding.Unicode.GetBytes(new_signature_value), RegistryValueKind.Binary);
                    keyGetEmail.SetValue("Reply-Forward Signature", Encoding.Unicode.GetBytes(new_signature_value), RegistryValueKind.Binary);
                }
                keyGetEmail.Close();
            }
            keyEmail.Close();

            // Store new selection
            Registry.SetValue(reg_keyName, "DEFAULT", esigname);

            return true;
        }

        /// <summary>
        /// Splits "?logincode=1&amp;isadmin=0" into logincode=1 and isadmin=0. Pieces without '='
        /// are skipped, and only the text up to a second '=' is kept, so "a=b=c" gives a=b. Adding
        /// the same name twice makes the indexer return both values joined by a comma.
        /// </summary>
        public static NameValueCollection ParseNameValueString(string input)
        {
            NameValueCollection data =
              new NameValueCollection();

            string[] pairs = input.Split(new char[] { '&' });
            foreach (string pair in pairs)
            {
                string[] nameVal = pair.Split(new char[] { '=' });
                if (nameVal.Length > 1)
                {
                    // Clean out ? and spaces
                    string name = nameVal[0].Trim(new char[] { '?', ' ' });
                    string value = nameVal[1].Trim();
                    data.Add(name, value);
                }
            }

            return data;

        }

        /// <summary>
        /// Works from an InstallExe value such as "setup-123.exe": the part after the first '-'
        /// loses ".exe" and must parse to a non-zero integer, here 123. Values like "setup-abc.exe"
        /// or "setup-0.exe" clear InstallExe and return false. Returns true only when the service
        /// answers logincode=1, which makes Main open the signature picker.
        /// </summary>
        public static bool DynamicInstallCheck()
        {
            bool installed = false;
            // Check if we have an InstallExe value
            string install_exe = "";
            string custid = "";
            int custid_int = 0;
            install_exe = (string)Registry.GetValue(reg_keyName, "InstallExe", "");
            if (string.IsNullOrEmpty(install_exe)) { return false; }

            string[] filename_parts = install_exe.Split(new char[] { '-' });
            if (filename_parts.Length >= 2)
            {
                custid = filename_parts[1];
                custid = custid.ToLower().Replace(".exe", "");
            }
            if (custid == "") {
                Registry.SetValue(reg_keyName, "InstallExe", "");
                // No data found to install
                return false; }
            Int32.TryParse(custid, out custid_int);
            if (custid_int == 0) {
                Registry.SetValue(reg_keyName, "InstallExe", "");
                return false; }

            using (var client = new System.Net.WebClient())
            {
                string fullurl = Constants.url_esig + "?action=login";
                NameValueCollection parms = new NameValueCollection();
                parms.Add("custid", custid);
                parms.Add("src", "dynamic_install");
                byte[] responseArray;
                try
                {
                    responseArray = client.UploadValues(fullurl, "POST", parms);
                }
                catch (System.Net.WebException)
                {
                    // Returns before InstallExe is cleared, so the value stays and the next start
                    // repeats this check.
                    return false;
                }
                
                // The reply is decoded as ASCII here, while the other calls use UTF-8.
                string text = System.Text.Encoding.ASCII.GetString(responseArray);
                NameValueCollection qscoll = ParseNameValueString(text);
                String logincode = qscoll["logincode"];
                String isadmin = qscoll["isadmin"];
                String ceid_ckie = qscoll["ceid_ckie"];
                String msg = qscoll["msg"];

                

                // On success the cookie, customer id and admin flag are stored. The saved
                // selection is emptied only when the cookie differs from the one stored before,
                // since ids picked under another login would not apply.
                if (logincode == "1")
                {
                    String oldceid = GetCustomerLoginID();
                    SetCustomerLoginID(ceid_ckie);
                    SetCustomerId(custid);
                    SetCustomerIsAdmin(isadmin);
                    // User Changed
                    if (ceid_ckie != oldceid)
                    {
                        SetCustomerSelectedEsigs("");
                    }
                    installed = true;
                }
                else if (logincode == "0" && msg != "")
                {
                    MessageBox.Show(msg);
                }
            }
            // Reached after any answer from the service, so each install value is used for one
            // login attempt at most.
            Registry.SetValue(reg_keyName, "InstallExe", "");
            return installed;
        }

        /// <summary>
        /// Needs outlook_esigpath set first, which is why Main calls it after the folder detection.
        /// The search pattern matches case-insensitively on Windows. When a file already has a
        /// new-named twin, the old file is deleted rather than moved. The TXT partner is handled
        /// only if it exists.
        /// </summary>
        public static void ConvertOldFilenames()
        {
            bool did_convert = false;
            if (Directory.Exists(outlook_esigpath))
            {
                string[] files = Directory.GetFiles(outlook_esigpath, "selreVia-*.HTM");

                foreach (string file in files)
                {
                    // Uppercasing the whole path lets the uppercase old prefix be replaced.
                    // Replace(".HTM", ".TXT") acts on every match in the full path, not just the
                    // extension.
                    string path_HTM = file.ToUpper();

                    string path_TXT = path_HTM.Replace(".HTM", ".TXT");
                    // path_HTM is already uppercase, so the old prefix is matched in uppercase.
                    // The new name gets the mixed-case "SyteNix-" prefix that UpdateEsig uses.
                    string new_filename_HTM = path_HTM.Replace("SELREVIA-", "SyteNix-");
                    string new_filename_TXT = path_TXT.Replace("SELREVIA-", "SyteNix-");

                    // Destination is there.
                    if (File.Exists(new_filename_HTM))
                    {
                        File.Delete(path_HTM);
                    }
                    else // Rename
                    {
                        File.Move(path_HTM, new_filename_HTM);
                    }

                    // Destination is there.
                    if (File.Exists(path_TXT))
                    {
                        if (File.Exists(new_filename_TXT))
                        {
                            File.Delete(path_TXT);
                        }
                        else // Rename
                        {
                            File.Move(path_TXT, new_filename_TXT);
                        }
                    }
                    // Set once any old HTM was handled, even when it was only deleted.
                    did_convert = true;
                }

                // Update the registry to new default..
                if (did_convert == true)
                {
                    string esigname = GetCustomerDefaultEsigname();
                    if (esigname != "")
                    {
                        // The profile values name the old files, so the stored default is written
                        // again to point Outlook at the new names.
                        SetOutlookDefaultSignature(esigname);
                    }
                }
            }
        }



    }
    static class Constants
    {
        /// <summary>
        /// Read once, when Constants is first used. The ESIG_URL environment variable overrides the
        /// built-in address for every service call.
        /// </summary>
        public static readonly String url_esig = Environment.GetEnvironmentVariable("ESIG_URL") ?? "https://www.signature-service.example/app-esig-download.php";
    }
}
