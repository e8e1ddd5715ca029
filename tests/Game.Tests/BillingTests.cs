/*
 * Checks that a purchase started through IabHelper with nothing paid is refused. The call returns
 * false, the receiver answers failed, and neither an owned product nor a purchase left to process
 * remains.
 */
using ObleFen.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Receives the billing plug-in's answers, as the store window does.</summary>
    public class BillingReceiver : MonoBehaviour
    {
        public string answer;
        /// <summary>
        /// The strings "bought" and "failed" given to tryToStartPurchaseFlow are these methods'
        /// names, and answer is what the test reads back.
        /// </summary>
        void bought(string sku) { answer = "bought " + sku; }
        void failed(string reason) { answer = "failed"; }
    }

    public class BillingTests
    {
        [Fact]
        public void APurchaseDoesNotGoThroughUnpaid()
        {
            Device.New();
            IabHelper.instanceIab();
            BillingReceiver store = new GameObject("IABStore").AddComponent<BillingReceiver>();

            Assert.False(IabHelper.tryToStartPurchaseFlow("gold_100", "inapp", store.gameObject, "bought", "failed"));
            Device.Frames(2);
            Assert.Equal("failed", store.answer);
            Assert.False(IabHelper.hasProduct("gold_100"));
            Assert.Equal(string.Empty, IabHelper.getNextProcessPurchase());
        }
    }
}
