/*
 * Subscribes to the Popup on the same object, so its fade-in and fade-out events play the matching
 * quieter sounds from SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.Sound
{
	public class OnFadeSound : MonoBehaviour
	{
		private void Start()
		{
			Popup popup = GetComponent<Popup>();
			if (popup != null)
			{
				popup.OnFadeIn += onFadeIn;
				popup.OnFadeOut += onFadeOut;
			}
		}

		private void onFadeOut()
		{
			SoundManager.FadeOutSound();
		}

		private void onFadeIn()
		{
			SoundManager.FadeInSound();
		}
	}
}
