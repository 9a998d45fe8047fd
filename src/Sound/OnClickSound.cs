/*
 * Plays the shared click sound whenever the Button on the same object is clicked. Objects without
 * a Button get no listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.Sound
{
	public class OnClickSound : MonoBehaviour
	{
		private void Start()
		{
			Button btn = GetComponent<Button>();
			if (btn != null)
			{
				btn.onClick.AddListener(onClick);
			}
		}

		private void onClick()
		{
			SoundManager.ClickSound();

		}
	}
}
