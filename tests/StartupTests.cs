/*
 * Checks Program's startup routines against the per-user registry settings and signature folder
 * that the ProgramTest base supplies. Each test seeds files or registry values, calls one routine,
 * then asserts on the files left behind and the stored settings.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace EvroLin.Tests
{
    public class StartupTests : ProgramTest
    {
        [Fact]
        public void SyncWritesTheSelectionAndRemovesTheRest()
        {
            Program.SetCustomerLoginID(LogIn("anna", "anna-pass"));
            Program.SetCustomerSelectedEsigs("SALES,support,GONE");
            File.WriteAllText(Signatures + "SyteNix-GONE.HTM", "old");
            File.WriteAllText(Signatures + "SyteNix-GONE.TXT", "old");
            // GONE is selected and 2024 is not, yet the assertions expect both sets of files to be
            // deleted.
            File.WriteAllText(Signatures + "SyteNix-2024.HTM", "old");

            Program.ProcessEsigs();

            // Ids are kept whatever their case, though the file names are compared upper-cased.
            Assert.Equal(new[] { "SyteNix-SALES.HTM", "SyteNix-SALES.TXT", "SyteNix-support.HTM", "SyteNix-support.TXT" }, SignatureFiles());
            // The HTML copy opens with an Arial paragraph, while the text copy joins its lines
            // with CRLF.
            Assert.StartsWith("<p style=\"font-family: Arial\">", File.ReadAllText(Signatures + "SyteNix-SALES.HTM"));
            Assert.Equal("Anna Berg\r\nSales & Marketing\r\nExample Trading Ltd", File.ReadAllText(Signatures + "SyteNix-SALES.TXT"));
        }

        [Fact]
        public void DynamicInstallLogsInAsTheInstallersCustomer()
        {
            Program.SetCustomerLoginID(LogIn("anna", "anna-pass"));
            Program.SetCustomerSelectedEsigs("SALES");
            // The digits in this file name, 1002, become the customer id asserted below.
            Registry.SetValue(Settings, "InstallExe", "setup-1002.exe");

            Assert.True(Program.DynamicInstallCheck());
            // Anna's login is replaced by ben's credentials, the customer tied to installer 1002.
            Assert.Equal(LogIn("ben", "ben-pass"), Setting("CEID_CKIE"));
            Assert.Equal("1002", Setting("CUSTID"));
            Assert.Equal("0", Setting("ADM"));
            // The selection and the installer name are both emptied.
            Assert.Equal("", Setting("ESIGS"));
            Assert.Equal("", Setting("InstallExe"));

            // A name without a numeric id is refused, and cleared so it is not tried again.
            Registry.SetValue(Settings, "InstallExe", "setup-abc.exe");
            Assert.False(Program.DynamicInstallCheck());
            Assert.Equal("", Setting("InstallExe"));
            // The refused name leaves the customer id from the earlier call unchanged.
            Assert.Equal("1002", Setting("CUSTID"));
        }

        [Fact]
        public void OldFilesAreRenamedAndTheDefaultWrittenAgain()
        {
            File.WriteAllText(Signatures + "selreVia-SALES.HTM", "sales");
            File.WriteAllText(Signatures + "selreVia-SALES.TXT", "sales text");
            File.WriteAllText(Signatures + "selreVia-2024.HTM", "old 2024");
            // When both names exist, the SyteNix file keeps its own content and the old file is
            // removed.
            File.WriteAllText(Signatures + "SyteNix-2024.HTM", "new 2024");
            Registry.SetValue(Settings, "DEFAULT", "SALES");
            // An empty account key gives the routine a place to write signature names.
            Registry.CurrentUser.CreateSubKey(OldProfile + @"\00000002").Close();

            Program.ConvertOldFilenames();

            Assert.Equal(new[] { "SyteNix-2024.HTM", "SyteNix-SALES.HTM", "SyteNix-SALES.TXT" }, SignatureFiles());
            Assert.Equal("sales text", File.ReadAllText(Signatures + "SyteNix-SALES.TXT"));
            Assert.Equal("new 2024", File.ReadAllText(Signatures + "SyteNix-2024.HTM"));
            using (RegistryKey account = Registry.CurrentUser.OpenSubKey(OldProfile + @"\00000002"))
            {
                // The DEFAULT id SALES now points at its renamed file for both new mail and
                // replies.
                Assert.Equal(OutlookName("SyteNix-SALES"), account.GetValue("New Signature"));
                Assert.Equal(OutlookName("SyteNix-SALES"), account.GetValue("Reply-Forward Signature"));
            }
        }
    }
}
