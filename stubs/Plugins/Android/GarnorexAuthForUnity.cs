// Stands in for the sign-in plug-in, Java class com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity:
// Login always succeeds with an account id and token of its own making, made on the first sign-in and
// kept in the device folder, and answers OnAuthFinish("SUCCESS") to the callback object.
using System;
using System.IO;
using UnityEngine;

namespace AndroidPlugins
{
    public class GarnorexAuthForUnity
    {
        const string ACCOUNTFILE = "garnorex_account.txt";
        /// <summary>The text GarnorexSDK.OnAuthFinish compares with AUTH_RESULT.SUCCESS.ToString().</summary>
        const string AUTHSUCCESS = "SUCCESS";

        string m_CallbackObjectName = string.Empty;

        static string AccountPath { get { return Path.Combine(Application.persistentDataPath, ACCOUNTFILE); } }

        /// <summary>{ id, token } of this device's account, or null before the first sign-in.</summary>
        static string[] Account()
        {
            return File.Exists(AccountPath) ? File.ReadAllLines(AccountPath) : null;
        }

        public void enableDebugOutput() { }

        public void setTestServer() { }

        public void enableCrossPlatform() { }

        public void setCallbackTargetObjectName(string objName) { m_CallbackObjectName = objName; }

        public void Initialize(object activity, string langCode, string url, string resourcePath) { }

        public void SetOfficialSiteUrl(string url) { }

        public void SetContactSiteUrl(string url) { }

        public void EnableGarnorexAuthErrorDialog() { }

        public void Login()
        {
            if (Account() == null)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                string id = System.Random.Shared.NextInt64(100000000L, 1000000000L).ToString();
                File.WriteAllLines(AccountPath, new[] { id, Guid.NewGuid().ToString("N") });
            }
            UnityPlayer.UnitySendMessage(m_CallbackObjectName, "OnAuthFinish", AUTHSUCCESS);
        }

        public string getGarnorexID()
        {
            string[] account = Account();
            return account == null ? string.Empty : account[0];
        }

        public string getGarnorexToken()
        {
            string[] account = Account();
            return account == null ? string.Empty : account[1];
        }
    }
}
