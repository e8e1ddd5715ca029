using System;
using ObleFen.GameData.SQLString;
using UnityEngine;
using Valtatra.WebView;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The account's jobs outside the town's windows: the transfer to another device from the title
    /// screen, the web top-up pages of the sub menu, the push registration at login.
    /// The game server runs in-process.
    /// </summary>
    public class AccountTests : IDisposable
    {
        public AccountTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        const string Cutover = "GUI/Camera/Panel/FrameLogin/m_CutoverButton";
        const string Panel = "SUBGUI/Camera/Panel/FrameValidCutover/";
        const string Request = "SUBGUI/Camera/Panel/MessageRequestCutover/";
        const string Display = "SUBGUI/Camera/Panel/MessageDisplayCutover/";
        const string Use = "SUBGUI/Camera/Panel/MessageUseCutover/";
        const string MessageOk = "SUBGUI/Camera/Panel/StatusMessage/EnterBtn";

        static string Shown(string path) { return Player.Game.Labels().Find(p => p.Key == path).Value; }

        // A result text of the transfer (ValidCutoverPostKey: string 344 + result + 2) on screen, then closed.
        static void Refused(uint text, string what)
        {
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(text)), what);
            Device.Click(MessageOk);
        }

        /// <summary>Device A, back on the title screen, issues a transfer code with a password (an
        /// empty one refused) and is shown it; device B enters it (an empty field and a wrong code
        /// refused; the case typed does not matter), starts, and is in A's town; A starts anew.</summary>
        [Fact]
        public void AnAccountMovesToAnotherDeviceWithItsTransferCode()
        {
            string a = Town.ToMenu("Trana");
            Player.Game.Start(a);
            Device.Click(Cutover);
            Device.Until(() => Shown(Panel + "m_ValidCutoverLabel") == _STRINGDATA_.GetString(312), "the offer to issue a code");
            Device.Click(Panel + "m_ValidCutover");
            Device.Click(Request + "m_ConfirmButton");
            Refused(350, "the refusal of an empty password");
            Device.Type(Request + "m_UserPassword", "Salt9");
            Device.Click(Request + "m_ConfirmButton");
            Refused(344, "the code issued");
            Device.Until(() => Shown(Display + "m_UserPassword") == "salt9" && Shown(Display + "m_SystemAccount") != null, "the code shown");
            string code = Shown(Display + "m_SystemAccount");

            string b = Device.New();
            Player.Game.Start(b);
            Device.Click(Cutover);
            Device.Until(() => Shown(Panel + "m_ValidCutoverLabel") == _STRINGDATA_.GetString(313), "the offer to enter a code");
            Device.Click(Panel + "m_ValidCutover");
            Device.Type(Use + "m_SystemAccount", code);
            Device.Click(Use + "m_ConfirmButton");
            Refused(347, "the refusal of an empty field");
            Device.Type(Use + "m_SystemAccount", "x" + code);
            Device.Type(Use + "m_UserPassword", "salt9");
            Device.Click(Use + "m_ConfirmButton");
            Refused(348, "the refusal of a wrong code");
            Device.Type(Use + "m_SystemAccount", code.ToUpperInvariant());
            Device.Type(Use + "m_UserPassword", "SALT9");
            Device.Click(Use + "m_ConfirmButton");
            Refused(345, "the account moved");
            Device.Until(() => GameObject.Find(Panel.TrimEnd('/')) == null, "the panel closed");
            Town.Again(b, "Trana");

            Town.StartAndLogIn(a);
            Device.Until(() => Application.loadedLevelName == "MainCreate", "a new account on device A");
        }

        /// <summary>A device that signed in but has no character is offered to issue a code, refused for
        /// having no account, and then offered to enter one.</summary>
        [Fact]
        public void ADeviceWithoutACharacterIsSentToEnterACode()
        {
            string device = Device.New();
            Town.StartAndLogIn(device);
            Device.Until(() => Application.loadedLevelName == "MainCreate", "the login");
            Player.Game.Start(device);
            Device.Click(Cutover);
            Device.Until(() => Shown(Panel + "m_ValidCutoverLabel") == _STRINGDATA_.GetString(312), "the offer to issue a code");
            Device.Click(Panel + "m_ValidCutover");
            Device.Type(Request + "m_UserPassword", "salt9");
            Device.Click(Request + "m_ConfirmButton");
            Refused(349, "the refusal of a device without an account");
            Device.Until(() => Shown(Panel + "m_ValidCutoverLabel") == _STRINGDATA_.GetString(313), "the offer to enter a code");
        }

        /// <summary>The sub menu's top-up and monthly payment buttons open the web view on strings
        /// 339 and 340 with the device's sign-in id and token; closing it brings the menu back.</summary>
        [Fact]
        public void TheTopUpButtonsOpenTheWebPagesOfTheSignedInAccount()
        {
            Town.ToMenu("Webby");
            const string Web = "SUBGUI/Camera/Panel/WebViewManager";
            Device.Click(Town.SubMenuButton);
            foreach (var (button, text) in new[] { ("CashCharge", 339u), ("MonthlyPayment", 340u) })
            {
                string page = string.Format(_STRINGDATA_.GetString(text), GarnorexSDK.GarnorexID, GarnorexSDK.GarnorexToken);
                Assert.StartsWith("http://127.0.0.1/", page);
                Device.Click(Town.SubMenu + button);
                Device.Until(() => GameObject.Find(Web)?.GetComponent<WebViewBehavior>()?.url == page, "the page of " + button);
                Device.Click(Web + "/m_ExitBtn");
                Device.Until(() => GameObject.Find(Web) == null, "the web view closed");
            }
        }

        /// <summary>Once logged in (a new account, before its character), the server holds the
        /// device's push registration id for it.</summary>
        [Fact]
        public void TheLoginRegistersTheDeviceForPushNotifications()
        {
            Town.StartAndLogIn(Device.New());
            Device.Until(() => Application.loadedLevelName == "MainCreate", "the login");
            string device = NotifyRegistration.setRegistrationID();
            Assert.False(string.IsNullOrEmpty(device));
            Device.Until(() => ServerAccounts.RegistrationId(GarnorexSDK.GarnorexID) == device, "the registration on the server");
        }
    }
}
