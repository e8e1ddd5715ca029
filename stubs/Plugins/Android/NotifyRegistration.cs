// Stands in for the game's Java class NotifyRegistration (push registration):
// createID answers this device's registration id, made once and kept in the device folder.
using System;
using System.IO;
using UnityEngine;

namespace AndroidPlugins
{
    public class NotifyRegistration
    {
        const string IDFILE = "notify_registration.txt";

        public string createID()
        {
            string path = Path.Combine(Application.persistentDataPath, IDFILE);
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            }
            return File.ReadAllText(path).Trim();
        }
    }
}
