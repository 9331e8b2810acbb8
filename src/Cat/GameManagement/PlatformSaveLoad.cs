using System;
using System.IO;
using Cat.IO;
using UnityEngine;

namespace Cat.GameManagement
{
	public class PlatformSaveLoad
	{
		private static string SavePath {
			get { return Path.Combine(Application.persistentDataPath, "necro.sav"); }
		}

		// A save is written before Save returns, so none is ever in progress.
		public bool IsBusy() {
			return false;
		}

		// Hands over null when there is no save yet.
		public void Load(Action<SaveData> onLoaded) {
			SaveData data = SaveFile.Read(SavePath);
			if (onLoaded != null)
				onLoaded(data);
		}

		// A null save erases the file.
		public void Save(SaveData data, Action onSaved) {
			try {
				SaveFile.Write(SavePath, data);
			} catch (Exception e) {
				Debug.LogError("Could not write the save: " + e.Message);
				return;
			}
			if (onSaved != null)
				onSaved();
		}
	}
}
