/*
 * View for the topic picker. It fades in on start, exposes the apply button's interactable state
 * and shows the required topic count in the title. It passes the apply click on to
 * ProfileInitState.submit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.ProfileInit
{
	public class ProfileInitUI : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup mainGroup;
		[SerializeField]
		private Button applyButton;
		[SerializeField]
		private ProfileInitState controller;
		[SerializeField]
		private Text title;

		public bool interactable
		{
			get { return applyButton.interactable; }
			set { applyButton.interactable = value; }
		}

		private void Start()
		{
			StartCoroutine(fadeIn());
			interactable = false;
			title.text = string.Format("Choose {0} topics you want to play", DataManager.Data.settings.requiredNumberOfTopics);
		}

		/// <summary>
		/// At 3 alpha units per second the fade takes about a third of a second. It waits one frame
		/// before the first step.
		/// </summary>
		private IEnumerator fadeIn()
		{
			mainGroup.alpha = 0;
			while (mainGroup.alpha < 1)
			{
				yield return null;
				mainGroup.alpha = Mathf.Min(1, mainGroup.alpha + Time.deltaTime * 3);
			}
		}

		/// <summary>
		/// Lowers alpha until it is no longer positive; ProfileInitState waits on this when the
		/// state unloads.
		/// </summary>
		public IEnumerator fadeOut()
		{
			while (mainGroup.alpha > 0)
			{
				mainGroup.alpha -= Time.deltaTime * 3;
				yield return null;
			}
		}

		public void OnClickApply()
		{
			// Disabled at once, so a second click cannot submit again while the request is
			// pending.
			interactable = false;
			controller.submit();
		}
	}
}
