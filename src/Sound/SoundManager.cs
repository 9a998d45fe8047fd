/*
 * A single persistent player for UI sounds, reading its clips from a SoundSettings asset. Each
 * static method forwards to the surviving instance. That instance adds an AudioSource per sound,
 * so sounds overlap, and removes it after the clip's length. All playback is skipped while the
 * stored setting is off.
 */
using System.Collections;
using UnityEngine;

namespace QuizMaker.Sound
{
	public class SoundManager : MonoBehaviour
	{
		public static bool IsEnabled
		{
			get
			{
				// A missing key defaults to 1, so sound stays on until it is turned off.
				return PlayerPrefs.GetInt("SoundSetting", 1) == 1;
			}
			set
			{
				PlayerPrefs.SetInt("SoundSetting", value ? 1 : 0);
			}
		}

		private static SoundManager singleton;
		[SerializeField]
		private SoundSettings settings;

		private void Awake()
		{
			if (singleton != null)
			{
				Destroy(gameObject);
				return;
			}

			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		public static void ClickSound()
		{
			if (singleton != null)
			{
				singleton.playSound(singleton.settings.ClickSound, 1f);
			}
		}

		public static void ScrollSound()
		{
			if (singleton != null)
			{
				singleton.playSound(singleton.settings.ScrollSound, 1f);
			}
		}

		public static void FadeInSound()
		{
			if (singleton != null)
			{
				// Fade sounds play at one tenth of full volume.
				singleton.playSound(singleton.settings.FadeInSound, 0.1f);
			}
		}

		public static void FadeOutSound()
		{
			if (singleton != null)
			{
				singleton.playSound(singleton.settings.FadeOutSound, 0.1f);
			}
		}

		private void playSound(AudioClip clip, float volume = 1f)
		{
			if (IsEnabled && clip != null)
			{
				// A fresh source per call lets overlapping sounds play without cutting each other
				// off.
				AudioSource source = gameObject.AddComponent<AudioSource>();
				source.clip = clip;
				source.volume = volume;
				source.Play();
				// Removed after clip.length seconds of scaled game time, as WaitForSeconds
				// measures it.
				StartCoroutine(destroyAudioSourceAfter(clip.length, source));
			}
		}

		private IEnumerator destroyAudioSourceAfter(float seconds, AudioSource source)
		{
			yield return new WaitForSeconds(seconds);
			Destroy(source);
		}
	}
}
