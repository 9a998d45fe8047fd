/*
 * Topic tile whose preferred width is the parent's height / 1.3, the inverse of the 1.3 height
 * ratio used for grid cells; a 390 high parent gives 300 wide. A click opens the popup for the
 * topic set by Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using QuizMaker.Sound;

namespace QuizMaker.MenuScene
{
	public class TopicListItemMain : TopicListItem
	{
		[SerializeField]
		private TopicPopup topicPopup;

		protected override void Start()
		{
			base.Start();
			RectTransform parentRect = transform.parent as RectTransform;
			LayoutElement layoutElement = GetComponent<LayoutElement>();
			if (layoutElement != null)
			{
				layoutElement.preferredWidth = parentRect.rect.height / 1.3f;
			}
		}

		public override void OnClick()
		{
			topicPopup.ShowPopup(topic);
		}
	}
}
