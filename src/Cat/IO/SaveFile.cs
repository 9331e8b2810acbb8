/*
 * Reads and writes the save at a given path; a missing or unreadable file reads as null, and
 * writing null deletes the file.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Cat.IO
{
    /// <summary>
    /// Reads and writes SaveData as a BinaryFormatter file.
    /// </summary>
    public static class SaveFile
    {
        public static SaveData Read(string path)
        {
            if (!File.Exists(path))
                return null;
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder decides which types the stored type names resolve to while
                    // loading.
                    formatter.Binder = new VersionDeserializationBinder();
                    return (SaveData)formatter.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                // Any read or cast failure is logged and then treated like a missing save.
                Debug.LogError("Could not read the save " + path + ": " + e.Message);
                return null;
            }
        }

        public static void Write(string path, SaveData data)
        {
            if (data == null)
            {
                File.Delete(path);
                return;
            }
            // File.Create replaces any existing file.
            using (FileStream stream = File.Create(path))
            {
                new BinaryFormatter().Serialize(stream, data);
            }
        }
    }
}
