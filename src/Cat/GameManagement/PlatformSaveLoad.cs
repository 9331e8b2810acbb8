using System;
using System.IO;
using Cat.IO;
using UnityEngine;

namespace Cat.GameManagement
{
    /// <summary>
    /// Loads and saves the game's SaveData in one file in the persistent data folder.
    /// </summary>
    public class PlatformSaveLoad
    {
        private bool _busy;

        private static string SavePath
        {
            get { return Path.Combine(Application.persistentDataPath, "necro.sav"); }
        }

        public bool IsBusy()
        {
            return _busy;
        }

        // Hands over null when there is no save yet.
        public void Load(Action<SaveData> onLoaded)
        {
            SaveData data = SaveFile.Read(SavePath);
            if (onLoaded != null)
                onLoaded(data);
        }

        // A null save erases the file.
        public void Save(SaveData data, Action onSaved)
        {
            _busy = true;
            try
            {
                SaveFile.Write(SavePath, data);
            }
            finally
            {
                _busy = false;
            }
            if (onSaved != null)
                onSaved();
        }
    }
}
