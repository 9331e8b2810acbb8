using UnityEngine;

public struct LocalizationLanguage
{
	public string Name;
	public bool IsTraditionalChinese;
}

/// <summary>
/// The chosen language, kept in PlayerPrefs. Traditional Chinese is Chinese with its own script.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
	private const string TraditionalChinese = "Chinese (Traditional)";

	private static readonly string[] LanguageNames = {
		"English", "Portuguese", "Spanish", "French", "German", "Italian", "Russian", "Japanese", "Korean", "Chinese", TraditionalChinese
	};

	public static string[] GetLanguageNames() {
		return LanguageNames;
	}

	public LocalizationLanguage LocalizationLanguage {
		get {
			string choice = PlayerPrefs.GetString("Language", LanguageNames[0]);
			bool traditional = choice == TraditionalChinese;
			return new LocalizationLanguage { Name = traditional ? "Chinese" : choice, IsTraditionalChinese = traditional };
		}
	}

	public string Language {
		get { return LocalizationLanguage.Name; }
		set { PlayerPrefs.SetString("Language", value); }
	}

	protected override void SingletonAwake() {
		DontDestroyOnLoad(gameObject);
	}
}
