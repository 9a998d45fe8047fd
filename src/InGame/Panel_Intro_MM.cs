/*
 * Intro panel for a multiplayer match. Initialize fills in both player names and the topic.
 * InstaShow plays the Show animation and starts the throbber. Event_onIntroFinished sets
 * isIntroAnimationIsFinished, so a caller can wait for the intro to end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{
	public class Panel_Intro_MM : Panel
	{
		private static Panel_Intro_MM singleton;
		private Animator animator;

		[SerializeField]
		private Text player1Name;
		[SerializeField]
		private Text player2Name;
		[SerializeField]
		private Text topicName;
		[SerializeField]
		private Image topicImage;
		[SerializeField]
		private Trobber trobber;

		protected override void Awake()
		{
			base.Awake();
			singleton = this;
			animator = GetComponent<Animator>();
		}

		public override void InstaShow()
		{
			base.InstaShow();
			// Reset on each show, so a waiting caller does not see the previous intro as finished.
			isIntroAnimationIsFinished = false;
			animator.SetTrigger("Show");
			trobber.TurnOn();
		}

		public override void Hide()
		{
			base.Hide();
			animator.SetTrigger("Hide");
			trobber.TurnOff();
		}

		/// <summary>
		/// Ignored when no instance has woken yet.
		/// </summary>
		public static void Initialize(GameInfo info)
		{
			if (singleton != null)
			{
				singleton.initialize(info);
			}
		}

		private void initialize(GameInfo info)
		{
			player1Name.text = info.me.username;
			player2Name.text = info.opponent.username;
			topicName.text = info.topic.name;
			topicImage.sprite = info.topic.Sprite;
		}

		/// <summary>
		/// False from each InstaShow until Event_onIntroFinished runs.
		/// </summary>
		public bool isIntroAnimationIsFinished { get; private set; }

		private void Event_onHided()
		{
		}

		private void Event_onIntroFinished()
		{
			isIntroAnimationIsFinished = true;
		}
	}
}
