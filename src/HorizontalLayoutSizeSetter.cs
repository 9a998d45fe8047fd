/*
 * Sets a HorizontalLayoutGroup's spacing once, to the parent's width divided by spacingValue; for
 * example, 800 / 40 = 20. Without the layout component, nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker
{
	public class HorizontalLayoutSizeSetter : MonoBehaviour
	{
		[SerializeField]
		private float spacingValue;

		private void Start()
		{
			HorizontalLayoutGroup layout = GetComponent<HorizontalLayoutGroup>();
			RectTransform parentRect = transform.parent as RectTransform;
			if (layout != null)
			{
				layout.spacing = parentRect.rect.width / spacingValue;
			}
		}
	}
}
