/*
 * Asset that holds the UI clips: a random pick from several click clips, and single clips for
 * scroll and for the fades.
 */
using UnityEngine;

namespace QuizMaker.Sound
{
	[CreateAssetMenu(menuName="Settings/Sound")]
	public class SoundSettings : ScriptableObject
	{
		[SerializeField]
		private AudioClip[] clicks;
		[SerializeField]
		private AudioClip fadeIn;
		[SerializeField]
		private AudioClip fadeOut;
		[SerializeField]
		private AudioClip scroll;

		public AudioClip ClickSound
		{
			get
			{
				if (clicks != null && clicks.Length > 0)
				{
					// Random.Range with ints excludes the upper bound, so three clips give index
					// 0, 1 or 2.
					return clicks[Random.Range(0, clicks.Length)];
				}
				// A null clip makes SoundManager.playSound skip playback.
				return null;
			}
		}

		public AudioClip ScrollSound
		{
			get
			{
				return scroll;
			}
		}

		public AudioClip FadeInSound
		{
			get
			{
				return fadeIn;
			}
		}

		public AudioClip FadeOutSound
		{
			get
			{
				return fadeOut;
			}
		}
	}
}
