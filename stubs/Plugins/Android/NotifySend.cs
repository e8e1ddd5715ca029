// Stands in for the game's Java class NotifySend (local notifications): records
// each notification it was asked to raise.
using System.Collections.Generic;

namespace AndroidPlugins
{
    public class NotifySend
    {
        /// <summary>Every notification raised, as { title, text }, oldest first.</summary>
        public static readonly List<string[]> sent = new List<string[]>();

        public void sendNotify(string title, string context)
        {
            sent.Add(new[] { title, context });
        }
    }
}
