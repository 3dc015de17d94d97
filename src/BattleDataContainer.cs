/*
 * Wraps a list of games so the whole set serializes as one object.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BattleDataContainer : DataObj
{
	public List<BattleData> battles = new List<BattleData>();
}
