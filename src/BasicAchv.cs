using UnityEngine;

/// <summary>
/// An achievement kept in PlayerPrefs under "achv_" + key + "_" + field. The constructors load it
/// when it is stored and store the given values when it is not. A basic achievement has a goal of 1.
/// </summary>
public class BasicAchv
{
	private string key;
	private string name;
	private string lockedDescription;
	private string unlockedDescription;
	private UISprite lockedSprite;
	private UISprite unlockedSprite;

	public BasicAchv(string key, string name, string lockedDescription, string unlockedDescription,
		UISprite lockedSprite, UISprite unlockedSprite, int reward)
		: this(key, name, lockedDescription, unlockedDescription, lockedSprite, unlockedSprite, 1, reward)
	{
	}

	public BasicAchv(string key, string name, string lockedDescription, string unlockedDescription,
		UISprite lockedSprite, UISprite unlockedSprite, int goal, int reward)
	{
		this.key = key;
		if (!PlayerPrefs.HasKey(Pref(key, "name")))
		{
			this.unlockedDescription = unlockedDescription;
			CommitToPlayerPrefs(key, name, lockedDescription, lockedSprite, unlockedSprite, goal, reward);
		}
		this.name = PlayerPrefs.GetString(Pref(key, "name"));
		this.lockedDescription = PlayerPrefs.GetString(Pref(key, "locked"));
		this.unlockedDescription = PlayerPrefs.GetString(Pref(key, "unlocked"));
		this.lockedSprite = lockedSprite;
		this.unlockedSprite = unlockedSprite;
	}

	public string Name { get { return name; } }
	public string LockedDescription { get { return lockedDescription; } }
	public string UnlockedDescription { get { return unlockedDescription; } }
	public bool IsLocked { get { return Progress.x < Progress.y; } }
	public UISprite Icon { get { return IsLocked ? lockedSprite : unlockedSprite; } }

	/// <summary>
	/// x is the count so far (at most the goal), y the goal.
	/// </summary>
	public Vector2 Progress
	{
		get
		{
			int goal = PlayerPrefs.GetInt(Pref(key, "goal"));
			return new Vector2(Mathf.Min(PlayerPrefs.GetInt(Pref(key, "progress")), goal), goal);
		}
	}

	public void KillMe()
	{
		foreach (string field in new string[] { "name", "locked", "unlocked", "goal", "reward", "progress" })
			PlayerPrefs.DeleteKey(Pref(key, field));
	}

	public void CommitToPlayerPrefs(string key, string name, string lockedDescription,
		UISprite lockedSprite, UISprite unlockedSprite, int reward)
	{
		CommitToPlayerPrefs(key, name, lockedDescription, lockedSprite, unlockedSprite, 1, reward);
	}

	/// <summary>
	/// Under a new key, the progress moves over from the old one; the unlocked description is kept.
	/// </summary>
	public void CommitToPlayerPrefs(string key, string name, string lockedDescription,
		UISprite lockedSprite, UISprite unlockedSprite, int goal, int reward)
	{
		if (key != this.key)
		{
			PlayerPrefs.SetInt(Pref(key, "progress"), PlayerPrefs.GetInt(Pref(this.key, "progress")));
			KillMe();
			this.key = key;
		}
		PlayerPrefs.SetString(Pref(key, "name"), name);
		PlayerPrefs.SetString(Pref(key, "locked"), lockedDescription);
		PlayerPrefs.SetString(Pref(key, "unlocked"), unlockedDescription);
		PlayerPrefs.SetInt(Pref(key, "goal"), goal);
		PlayerPrefs.SetInt(Pref(key, "reward"), reward);
		this.name = name;
		this.lockedDescription = lockedDescription;
		this.lockedSprite = lockedSprite;
		this.unlockedSprite = unlockedSprite;
	}

	/// <summary>
	/// Counts one more toward the achievement under key, stored or not, and reports it unlocked
	/// when the count reaches its goal.
	/// </summary>
	public static void Increment(string key)
	{
		int progress = PlayerPrefs.GetInt(Pref(key, "progress")) + 1;
		PlayerPrefs.SetInt(Pref(key, "progress"), progress);
		if (progress == PlayerPrefs.GetInt(Pref(key, "goal")))
			GoogleAnalyticsHook.SendAchvUnlockedEvent(key);
	}

	private static string Pref(string key, string field)
	{
		return "achv_" + key + "_" + field;
	}
}
