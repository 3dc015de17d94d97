/*
 * Wraps a list of invites so the set serializes as one object.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class InviteDataContainer : DataObj
{
	public List<InviteData> invites = new List<InviteData>();
}
