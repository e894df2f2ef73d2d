// A stand-in for the signature web service at Constants.url_esig, which can't be had here. It
// answers the calls that EvroLin makes, on 127.0.0.1 only, from accounts.txt and the HTML files
// under signatures/<customer id>/ beside it. Start: mono SignatureService.exe PORT
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace EvroLin.Stubs
{
    public static class SignatureService
    {
        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), AppDomain.CurrentDomain.BaseDirectory);
            Console.WriteLine("Signature service stand-in on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        // Serves on a background thread until the process ends.
        public static void Start(int port, string dataDir)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string form;
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        form = reader.ReadToEnd();
                    }
                    byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.QueryString, HttpUtility.ParseQueryString(form), dataDir));
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        static string Answer(NameValueCollection query, NameValueCollection form, string dataDir)
        {
            // Each line: customer id, user name, password, admin flag. The first line names them.
            string[][] accounts = File.ReadAllLines(Path.Combine(dataDir, "accounts.txt"))
                .Skip(1).Where(line => line.Trim() != "").Select(line => line.Split(',')).ToArray();
            string[] account;
            switch (query["action"])
            {
                case "login":
                    bool dynamic = form["src"] == "dynamic_install";
                    account = accounts.FirstOrDefault(a => dynamic ? a[0] == form["custid"]
                        : a[1] == form["username"] && a[2] == form["password"]);
                    if (account == null)
                    {
                        return "logincode=0&msg=" + (dynamic ? "Unknown customer." : "Wrong user name or password.");
                    }
                    return "logincode=1&isadmin=" + account[3] + "&ceid_ckie=" + Cookie(account) + "&custid=" + account[0];
                case "getceids":
                    account = accounts.FirstOrDefault(a => Cookie(a) == form["ceid_cookie"]);
                    return account == null ? "" : "ceids=" + string.Join(",", Ceids(dataDir, account));
                case "getesig":
                    account = accounts.FirstOrDefault(a => Cookie(a) == form["ceid_cookie"]);
                    if (account == null || !Ceids(dataDir, account).Contains(query["ceid"]))
                    {
                        return "";
                    }
                    string html = File.ReadAllText(Path.Combine(dataDir, "signatures", account[0], query["ceid"] + ".htm"));
                    return query["txt"] == "1" ? PlainText(html) : html;
            }
            return "";
        }

        // Made from the account alone, so it is still accepted after a restart.
        static string Cookie(string[] account)
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join(",", account)));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "").ToLower();
            }
        }

        static string[] Ceids(string dataDir, string[] account)
        {
            string folder = Path.Combine(dataDir, "signatures", account[0]);
            return Directory.GetFiles(folder, "*.htm").Select(Path.GetFileNameWithoutExtension).OrderBy(id => id, StringComparer.Ordinal).ToArray();
        }

        // Line breaks and block ends become lines, tags are dropped, and each line ends in \n.
        static string PlainText(string html)
        {
            string text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|tr|h\d)>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return string.Concat(text.Split('\n').Select(line => line.Trim()).Where(line => line != "").Select(line => line + "\n"));
        }
    }
}
