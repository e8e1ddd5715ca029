using System;
using ObleFen.GameData.SQLString;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start: loading screen, login, create user for a new account (empty and taken
    /// names refused with their messages), the town; a second start on that device goes from login
    /// straight to the town. The game and patch server runs in-process on the game's default address.
    /// </summary>
    public class StartTests : IDisposable
    {
        const string MessageOk = "SUBGUI/Camera/Panel/StatusMessage/EnterBtn";

        public StartTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        [Fact]
        public void ANewAccountCreatesItsUserAndTheNextStartGoesStraightToTheTown()
        {
            // A first player takes the name Ann.
            Town.Enter("Ann");

            string device = Device.New();
            Town.StartAndLogIn(device);
            Town.FillDetail("", "");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(115)), "the refusal of an empty name");
            Device.Click(MessageOk);
            Town.FillDetail("Ann", "Beaton");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(110)), "the refusal of a taken name");
            Device.Click(MessageOk);
            Town.FillDetail("Bea", "Beaton");
            Town.PickLieutenantAndMercenary();
            Device.Until(() => Town.InTown("Bea", "Beaton"), "Bea's town");

            Town.StartAndLogIn(device);
            Device.Until(() => Application.loadedLevelName != "MainStart", "a scene after the login");
            Assert.Equal("MainTown", Application.loadedLevelName);
            Device.Until(() => Town.InTown("Bea", "Beaton"), "Bea's town again");
        }
    }
}
