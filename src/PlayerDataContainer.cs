using System;
using System.Collections.Generic;

[Serializable]
public class PlayerDataContainer : DataObj
{
	/// <summary>
	/// Starts as an empty list, not null.
	/// </summary>
	public List<PlayerData> players = new List<PlayerData>();
}
