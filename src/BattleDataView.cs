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

		List<BattleData> battles = container.battles;
		for (int i = 0; i < battles.Count; i++)
		{
			if (i == entries.Count)
				entries.Add(NGUITools.AddChild(holder.gameObject, entryPrefab.gameObject).GetComponent<GameEntries>());
			entries[i].gameObject.SetActive(true);
			// Finished and expired games are completed entries.
			if (battles[i].winner.Count > 0 || battles[i].timeRemaining <= 0)
				entries[i].setCompletedGamesEntries(battles[i]);
			else
				entries[i].setUserGamesData(battles[i]);
		}
		for (int i = battles.Count; i < entries.Count; i++)
			entries[i].gameObject.SetActive(false);

		UIGrid grid = holder.GetComponent<UIGrid>();
		if (grid != null)
			grid.Reposition();
	}
}
