/*
 * Toggleable topic entry. Each click flips its highlight colour and adds the topic to, or removes
 * it from, ProfileInitState.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.ProfileInit
{
	public class TopicListItemProfileInit : TopicListItem
	{
		[SerializeField]
		private Color activeColor;
		[SerializeField]
		private Color unactiveColor;

		private bool _isActive;
		/// <summary>
		/// Setting it also repaints the Image, so the colour always matches the state.
		/// </summary>
		private bool isActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				GetComponent<Image>().color = isActive ? activeColor : unactiveColor;
			}
		}

		protected override void Start()
		{
			base.Start();
			isActive = false;
		}

		public override void OnClick()
		{
			isActive = !isActive;
			if (isActive)
			{
				ProfileInitState.AddTopic(topic);
			}
			else
			{
				ProfileInitState.RemoveTopic(topic);
			}
		}

	}
}
