// Stand-in for DOTween Pro: DOTweenAnimation, played, rewound and completed by id.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
	public class DOTweenAnimation : MonoBehaviour
	{
		public string id = "";
		public float duration = 1f;
		public UnityEvent onComplete = new UnityEvent();
		Tween tween;
		bool completed;

		public void DOPlay()
		{
			foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>()) a.Play();
		}

		public void DOPlayById(string id)
		{
			foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>())
				if (a.id == id) a.Play();
		}

		public void DORewind()
		{
			foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>())
			{
				if (a.tween != null) a.tween.Kill();
				a.tween = null;
				a.completed = false;
			}
		}

		void Play()
		{
			if (tween != null || completed) return;
			// Waits for duration, then fires onComplete; DOTween Pro also animates.
			tween = new Tween { duration = duration };
			tween.complete = () => { tween = null; completed = true; onComplete.Invoke(); };
			DOTweenComponent.Add(tween);
		}
	}
}
