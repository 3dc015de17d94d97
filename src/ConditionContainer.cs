using System;
using System.Collections.Generic;

/// <summary>
/// One group of a ConditionLoader's steps, run in list order.
/// </summary>
[Serializable]
public class ConditionContainer
{
	public List<MatchmakingCondition> conditions;
}
