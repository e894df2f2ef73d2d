/*
 * Checks rules of Program that need no dialog: splitting the service's name=value answers,
 * filtering the stored selection against the ids the service lists, and finding Outlook's version
 * and profile in the registry to set or clear the default signature.
 */
using Microsoft.Win32;
using Xunit;

namespace EvroLin.Tests
{
    public class RuleTests : ProgramTest
    {
        [Fact]
        public void AnswersAreSplitIntoNamesAndValues()
        {
            // A leading ? is dropped, spaces around names and values are trimmed, a value ends at
            // a second =, and a part without = gives no entry.
            var answer = Program.ParseNameValueString("?logincode=1& msg = Hello there &ceid_ckie=a=b&broken");

            Assert.Equal("1", answer["logincode"]);
            Assert.Equal("Hello there", answer["msg"]);
            Assert.Equal("a", answer["ceid_ckie"]);
            Assert.Null(answer["broken"]);
        }

        [Fact]
        public void SelectionKeepsOnlyListedIdsInStoredOrder()
        {
            Program.SetCustomerLoginID(LogIn("anna", "anna-pass"));

            Program.SetCustomerSelectedEsigs("support,GONE,2024");
            // The filtered form drops GONE because the service does not list it for anna; false
            // returns the stored string unchanged.
            Assert.Equal("support,2024", Program.GetCustomerSelectedEsigs());
            Assert.Equal("support,GONE,2024", Program.GetCustomerSelectedEsigs(false));

            // No id left: the stored string stands, and the service serves none of it.
            Program.SetCustomerSelectedEsigs("GONE");
            Assert.Equal("GONE", Program.GetCustomerSelectedEsigs());
        }

        [Fact]
        public void OutlookSixteenUsesTheDefaultProfileAndNoneClearsIt()
        {
            // CurVer naming Outlook.Application.16 gives version 16; with no number after the
            // name, as at the end, the version is 0.
            Registry.ClassesRoot.CreateSubKey(@"Outlook.Application\CurVer").SetValue(null, "Outlook.Application.16");
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Outlook", "DefaultProfile", "Work");
            string account = @"Software\Microsoft\Office\16.0\Outlook\Profiles\Work\9375CFF0413111d3B88A00104B2A6676\00000001";
            Registry.CurrentUser.CreateSubKey(account).Close();

            Assert.Equal(16, Program.GetOutlookRegistryVersion());
            // Written under the account of the profile that DefaultProfile names (Work), with
            // SyteNix- in front of the id.
            Assert.True(Program.SetOutlookDefaultSignature("SALES"));
            Assert.Equal(OutlookName("SyteNix-SALES"), Registry.CurrentUser.OpenSubKey(account).GetValue("New Signature"));

            // "none" deletes the value instead of writing one, and is still stored as the DEFAULT
            // setting.
            Assert.True(Program.SetOutlookDefaultSignature("none"));
            Assert.Empty(Registry.CurrentUser.OpenSubKey(account).GetValueNames());
            Assert.Equal("none", Setting("DEFAULT"));

            Registry.ClassesRoot.CreateSubKey(@"Outlook.Application\CurVer").SetValue(null, "Outlook.Application");
            Assert.Equal(0, Program.GetOutlookRegistryVersion());
        }
    }
}
