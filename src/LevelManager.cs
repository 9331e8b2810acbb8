using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a level scene and then, additively, the common gameplay scene (player, camera, managers,
/// UI); once both are up, InteractionsManager restores the game and places the player. Kept
/// across loads.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
	public const string CommonScene = "Common";

	public delegate void LevelAction();

	public static event LevelAction OnWillChangeLevel;

	public static event LevelAction OnLevelLoaded;

	public static bool InLevelTransition;

	public bool isLoadingLevel;

	public string currLevelName;

	private int _spawner = 1;

	protected override void SingletonAwake()
	{
		DontDestroyOnLoad(gameObject);
		InLevelTransition = false;
	}

	public void LoadLevel(int level, bool fromMenu, bool newGame, int spawner)
	{
		LoadLevel("Level" + level, fromMenu, newGame, spawner);
	}

	/// <summary>
	/// newGame starts from a fresh save that keeps only lives and purchases; otherwise, from a
	/// level, the current one is saved first. spawner -1 puts the player where the save says.
	/// </summary>
	public void LoadLevel(string levelName, bool fromMenu, bool newGame, int spawner)
	{
		if (isLoadingLevel)
		{
			return;
		}
		InLevelTransition = true;
		if (OnWillChangeLevel != null)
		{
			OnWillChangeLevel();
		}
		ApplicationManager app = Singleton<ApplicationManager>.instance;
		if (newGame)
		{
			SaveData old = app.SaveData ?? new SaveData();
			app._saveData = new SaveData
			{
				currentLives = old.currentLives,
				temporaryInfiniteLives = old.temporaryInfiniteLives,
				infiniteLives = old.infiniteLives,
				hideAdds = old.hideAdds
			};
		}
		else if (!fromMenu && !Singleton<InteractionsManager>.IsNull())
		{
			Singleton<InteractionsManager>.instance.SaveGame(false);
		}
		currLevelName = levelName;
		_spawner = spawner;
		SceneManager.LoadScene(levelName);
		LoadCommon();
	}

	/// <summary>
	/// Adds the common scene to the loaded level; called alone when the game starts in a level.
	/// </summary>
	public void LoadCommon()
	{
		if (!InLevelTransition)
		{
			InLevelTransition = true;
			currLevelName = SceneManager.GetActiveScene().name;
		}
		isLoadingLevel = true;
		SceneManager.LoadScene(CommonScene, LoadSceneMode.Additive);
		StartCoroutine(FinishLoading());
	}

	private IEnumerator FinishLoading()
	{
		// The scene loads run at the end of the frame that asked for them.
		do
		{
			yield return null;
		}
		while (Singleton<InteractionsManager>.IsNull() || Singleton<GameManager>.IsNull());
		Singleton<InteractionsManager>.instance.RestoreGame(currLevelName, _spawner);
		isLoadingLevel = false;
		InLevelTransition = false;
		if (OnLevelLoaded != null)
		{
			OnLevelLoaded();
		}
	}
}
