// Stand-in for NGUI: UIGrid, laying its active children out in cells.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		return list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
	}

	public void AddChild(Transform t)
	{
		t.SetParent(transform, false);
		Reposition();
	}

	public bool RemoveChild(Transform t)
	{
		if (t.parent != transform) return false;
		t.SetParent(null, false);
		Reposition();
		return true;
	}

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int a = maxPerLine > 0 ? i % maxPerLine : i;
			int b = maxPerLine > 0 ? i / maxPerLine : 0;
			list[i].localPosition = new Vector3(cellWidth * a, -cellHeight * b, 0f);
		}
	}
}
