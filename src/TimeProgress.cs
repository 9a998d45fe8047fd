/*
 * Countdown bar. start runs a coroutine that shrinks the bar's right anchor and tints it from the
 * gradient as time runs out, then raises onFinished. stop cancels the running countdown without
 * raising the event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker
{
	public class TimeProgress : MonoBehaviour
	{
		public event System.Action onFinished;

		[SerializeField]
		private RectTransform mainTransform;
		[SerializeField]
		private Image mainImage;
		[SerializeField]
		private Gradient color;

		private float timeLeft;
		private float totalTime;
		private Coroutine routine;

		public void start(float time)
		{
			totalTime = timeLeft = time;
			// Stopping after the times are set means a restart replaces any countdown already
			// running.
			stop();
			routine = StartCoroutine(countdown());
		}

		public void stop()
		{
			if (routine != null)
				StopCoroutine(routine);
		}

		private IEnumerator countdown()
		{
			// Waits one frame before the first tick.
			yield return null;
			while (timeLeft > 0)
			{
				timeLeft -= Time.deltaTime;
				float normalizedTime = timeLeft / totalTime;
				mainImage.color = color.Evaluate(1 - normalizedTime);
				// The width never drops below 5%: 0.2 seconds left of 10 gives 0.02, drawn at
				// 0.05. The gradient runs from 0 at the start to 1 at the end.
				mainTransform.anchorMax = new Vector2(Mathf.Clamp(normalizedTime, 0.05f, 1), 1);
				mainTransform.offsetMax = Vector2.zero;
				yield return null;
			}
			if (onFinished != null)
			{
				onFinished.Invoke();
			}
		}
	}
}
