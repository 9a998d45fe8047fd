/*
 * Plays a scroll sound for every 750 units of content scrolled, converting normalized scroll
 * changes into distance through the content's height or width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.Sound
{
	public class OnScrollSound : MonoBehaviour
	{
		private ScrollRect scroll;
		private float offset;
		private float prevScrollValue;

		private void Start()
		{
			scroll = GetComponent<ScrollRect>();
			if (scroll != null)
			{
				scroll.onValueChanged.AddListener(onValueChanged);
			}
		}

		private void onValueChanged(Vector2 val)
		{
			float currentValue = scroll.vertical ? val.y : val.x;
			// At the ends (0 or 1), nothing accumulates and prevScrollValue stays, so the first
			// move off an end is measured from the last in-range value.
			if (currentValue > 0f && currentValue < 1f)
			{
				float size = scroll.vertical ? scroll.content.rect.height : scroll.content.rect.width;
				float change = Mathf.Abs(currentValue - prevScrollValue);
				float offsetChange = change * size;
				offset += offsetChange;
				// For example, content 3000 high moving 0.1 per event adds 300 each time; the
				// third event reaches 900, plays, and resets to 0, dropping the excess.
				if (offset >= 750)
				{
					SoundManager.ScrollSound();
					offset = 0f;
				}

				prevScrollValue = currentValue;
			}
		}
	}
}
