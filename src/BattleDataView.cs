using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the saved games as GameEntries under the current scene's GameHolder, so a clicked entry's
/// upward message reaches it. Nothing is shown in a scene without one.
/// </summary>
public class BattleDataView : MonoBehaviour
{
	[SerializeField]
	protected GameEntries entryPrefab;

	private GameHolder holder;
	private List<GameEntries> entries = new List<GameEntries>();

	public void Load(BattleDataContainer container)
	{
		GameHolder current = FindObjectOfType<GameHolder>();
		if (current != holder)
		{
			holder = current;
			entries.Clear();
		}
		if (holder == null)
			return;

		// A fresh entry for each game: a reused one keeps the labels of another game or state.
		foreach (GameEntries entry in entries)
		{
			entry.gameObject.SetActive(false);
			Destroy(entry.gameObject);
		}
		entries.Clear();
		foreach (BattleData battle in container.battles)
		{
			GameEntries entry = NGUITools.AddChild(holder.gameObject, entryPrefab.gameObject).GetComponent<GameEntries>();
			entries.Add(entry);
			// Finished and expired games are completed entries.
			if (battle.winner.Count > 0 || battle.timeRemaining <= 0)
				entry.setCompletedGamesEntries(battle);
			else
				entry.setUserGamesData(battle);
		}

		UIGrid grid = holder.GetComponent<UIGrid>();
		if (grid != null)
			grid.Reposition();
	}
}
