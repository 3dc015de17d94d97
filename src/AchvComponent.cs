using UnityEngine;

/// <summary>
/// Component for NGUI for easy achievementCreation.
/// </summary>
public class AchvComponent : MonoBehaviour
{
	// The unique key for the achievement (used to store achievement in PlayerPrefs)
	public string key;
	// The public name of the achievement (will be displayed to the user)
	public string myName;
	// The public description of the achievement (will be displayed to the user)
	public string lockedDescription;
	public string unlockedDescription;
	// Is this achievement a base or an incremental achievement?
	public bool isIncremental = false;
	// In case it is an incremental achievement, is its goal?
	public int goal = 0;
	// The reward amount
	public int reward = 0;
	// The sprite to show when the achievement is locked
	public UISprite lockedSprite;
	public UISprite unlockedSprite;
	// UI elements that need to be modified
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public GameObject icon;
	public GameObject progress;
	public UILabel percentageLabel;

	// Utility variables
	public BasicAchv myAchievement;

	public void Start()
	{
		// Create the Achievement object based on whether this is incremental
		// or not

		if (isIncremental == false)
			myAchievement = new BasicAchv(key, myName, lockedDescription
		                                   ,unlockedDescription, lockedSprite, unlockedSprite, reward);
		else
			myAchievement = new BasicAchv(key, myName, lockedDescription,
		                                   unlockedDescription, lockedSprite, unlockedSprite, goal, reward);

		// If loading the achievement from Player Prefs failed, it must
		// not have existed in the first place, so disable this
		// component

		if (string.IsNullOrEmpty(myAchievement.Name))
		{
			// A deactivated entry is never registered with AchvManager and never refreshed.
			gameObject.SetActive(false);
			return;
		}

		// Perform a general refresh to show the right data for the
		// achievement

		AchvManager.AddAchievement(myAchievement);
		
		Refresh ();
		
	}

	/// <summary>
	/// Refreshes the UI based on the achievement state
	/// </summary>
	public void Refresh()
	{
		if (nameLabel)
		{
			nameLabel.text = myAchievement.Name;
		}

		if (descriptionLabel)
		{
			// Locked entries show the locked text, and all others show the unlocked text.
			descriptionLabel.text = myAchievement.IsLocked ? myAchievement.LockedDescription : myAchievement.UnlockedDescription;
		}
		
		if (icon)
		{
			// The icon object must carry a UISprite, which takes the sprite name of the
			// achievement's Icon.
			icon.GetComponent<UISprite>().spriteName = myAchievement.Icon.spriteName;
		}
		
		// Basic achievements hide the bar, but the progress value below is still applied to it.
		if (isIncremental == false && progress)
		{
			NGUITools.SetActive(progress, false);
		}
		
		if (progress)
		{
			// The progress object or one of its children must carry an AchvProgressBar.
			progress.GetComponentInChildren<AchvProgressBar>().SetProgress(myAchievement.Progress);
		}

		if (percentageLabel != null) 
		{
			
			// With no progress, the label reads 0% without dividing.
			if(myAchievement.Progress.x == 0) {
				percentageLabel.text = "0" + "% Completed";
			}
			else {
				// Ratio of current to goal, for example 3 of 4 gives 0.75.
				float ratio = myAchievement.Progress.x / myAchievement.Progress.y;
				// The cast truncates toward zero, so 2 of 3 shows 66, not 67.
				int result = (int)(ratio *100);
				percentageLabel.text = result + "% Completed"; 
			}			
		}	

	}

	/// <summary>
	/// Kills the achievement; useful for deleting achievements already in the player's
	/// PlayerPrefs.
	/// </summary>
	public void KillMe()
	{
		// Does nothing until Start or CommitChanges has created the achievement.
		if (myAchievement != null)
			myAchievement.KillMe();
	}

	/// <summary>
	/// Commits the changes done to the achievement in the inspector.
	/// 
	/// Useful if you change the key and you have ran the game once.
	/// </summary>
	public void CommitChanges()
	{
		// If the achievement already exists in the player's preferences,
		// change its parameters

		if (myAchievement != null && isIncremental)
		{
			myAchievement.CommitToPlayerPrefs(key, myName, lockedDescription,
			                                  lockedSprite, unlockedSprite, goal, reward);
		}
		else if (myAchievement != null)
		{
			myAchievement.CommitToPlayerPrefs(key, myName, lockedDescription,
			                                  lockedSprite, unlockedSprite, reward);
		}

		// If it doesn't, create a new one

		else if (isIncremental == false)
			myAchievement = new BasicAchv(key, myName, lockedDescription
			                              ,unlockedDescription, lockedSprite, unlockedSprite, reward);
		else
			myAchievement = new BasicAchv(key, myName, lockedDescription,
			                              unlockedDescription, lockedSprite, unlockedSprite, goal, reward);

	}

}
