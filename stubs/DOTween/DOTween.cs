// Stand-in for DOTween: tweens advanced each frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void DOSetter<T>(T pNewValue);

	public class Tween
	{
		internal float duration;
		internal float elapsed;
		internal Action<float> update;
		internal Action complete;
		internal bool killed;

		internal void Kill()
		{
			killed = true;
		}
	}

	public class Tweener : Tween
	{
	}

	public static class DOTween
	{
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			// Progress is linear here; DOTween's default ease is OutQuad.
			Tweener t = new Tweener { duration = duration, update = p => setter(startValue + (endValue - startValue) * p) };
			DOTweenComponent.Add(t);
			return t;
		}
	}

	class DOTweenComponent : MonoBehaviour
	{
		static DOTweenComponent runner;
		static List<Tween> tweens = new List<Tween>();

		internal static void Add(Tween t)
		{
			if (runner == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
		}

		void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed)
				{
					tweens.Remove(t);
					continue;
				}
				t.elapsed += Time.deltaTime;
				float p = t.duration > 0f ? Math.Min(1f, t.elapsed / t.duration) : 1f;
				try
				{
					if (t.update != null) t.update(p);
					if (p >= 1f)
					{
						tweens.Remove(t);
						if (t.complete != null) t.complete();
					}
				}
				catch (Exception e)
				{
					tweens.Remove(t);
					Debug.LogException(e);
				}
			}
		}
	}
}
