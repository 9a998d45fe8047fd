/*
 * Hides the menu group on wake and fades it in over about a third of a second.
 */
using System.Collections;
using UnityEngine;

namespace QuizMaker.MenuScene
{
	public class MenuUI : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup mainGroup;
		
		private void Awake()
		{
			mainGroup.alpha = 0;
		}
		
		public void fadeIn()
		{
			StartCoroutine(fadeInRoutine());
		}

		private IEnumerator fadeInRoutine()
		{
			while(mainGroup.alpha < 1)
			{
				yield return null;
				// Alpha rises by 3 per second and is clamped at 1, which ends the loop.
				mainGroup.alpha = Mathf.Min(1, mainGroup.alpha + Time.deltaTime * 3);
			}
		}
	}
}
