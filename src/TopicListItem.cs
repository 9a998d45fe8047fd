/*
 * Base list entry that shows a topic's name and image; Start and OnClick are empty hooks for
 * subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker
{
	public class TopicListItem : MonoBehaviour
	{
		[SerializeField]
		protected Text title;
		[SerializeField]
		protected Image image;
		[HideInInspector]
		public Topic topic;
		
		protected virtual void Start()
		{
		}

		public void Initialize(Topic topic)
		{
			this.topic = topic;
			title.text = topic.name;
			// Without a sprite, the image turns fully transparent rather than being disabled; with
			// one, a white color shows it untinted.
			if (topic.Sprite != null)
			{
				image.color = Color.white;
				image.sprite = topic.Sprite;
			}
			else
			{
				image.color = Color.clear;
			}
		}

		public virtual void OnClick()
		{
		}
	}
}
