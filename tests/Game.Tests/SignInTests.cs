/*
 * Signs in through GarnorexSDK and checks that the returned account ID follows the device: reusing
 * a device's directory gives the same ID, a new device another.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SignInTests
    {
        static string SignIn(out GarnorexSDK.AUTH_RESULT result)
        {
            // Logging out first stops an earlier session from answering this sign-in.
            GarnorexSDK.LogOut();
            GameObject login = new GameObject("FrameLogin");
            GarnorexSDK.Init(login, GarnorexSDK.IOS_INIT_CASE.None);
            // Starting at ERROR_NETWORK leaves a non-SUCCESS result if the callback never fires.
            GarnorexSDK.AUTH_RESULT received = GarnorexSDK.AUTH_RESULT.ERROR_NETWORK;
            GarnorexSDK.SetAuthFinishFunction(r => received = r);
            GarnorexSDK.Login(login);
            // The result is read after two frames, once the auth callback can have run.
            Device.Frames(2);
            result = received;
            return GarnorexSDK.GarnorexID;
        }

        [Fact]
        public void SignInGivesTheSameAccountAgainOnTheSameDevice()
        {
            string dir = Device.New();
            string first = SignIn(out var result);
            Assert.Equal(GarnorexSDK.AUTH_RESULT.SUCCESS, result);
            Assert.False(string.IsNullOrEmpty(first));
            Assert.False(string.IsNullOrEmpty(GarnorexSDK.GarnorexToken));

            Device.Use(dir);
            Assert.Equal(first, SignIn(out result));

            Device.New();
            Assert.NotEqual(first, SignIn(out result));
        }
    }
}
