/*
 * One view per multiplayer question. Instances register in a static list in creation order, and a
 * static field tracks the view on screen. Answers and timeouts go to InGameState_MM, which reports
 * the server's reply through callbacks. A failed send clears the answered flag and sends again.
 * The result step is driven from outside through ShowResultForCurrentQuestion, and NextQuestion
 * moves to the next view in the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{
	public class QuestionManager_MM : GeneralQuestionManager
	{
		/// <summary>
		/// Shared by all instances. The order of Initialize calls sets the question order, and
		/// destroyed views remove themselves.
		/// </summary>
		private static List<QuestionManager_MM> questions;
		/// <summary>
		/// Set by Show; the static result and next-question calls act on this view.
		/// </summary>
		private static QuestionManager_MM current;
		private bool isShown;
		private Animator animator;
		/// <summary>
		/// Blocks a second send. It is set by the first answer or timeout and cleared only when the
		/// server rejects the send, so a resend can pass.
		/// </summary>
		private bool isAnswered;
		private Answer lastAnswer;

		[SerializeField]
		private CanvasGroup starObject1;
		[SerializeField]
		private CanvasGroup starObject2;
		[SerializeField]
		private Transform starTarget1;
		[SerializeField]
		private Transform starTarget2;

		public override void Initialize(Question question)
		{
			base.Initialize(question);
			isAnswered = false;
			animator = GetComponent<Animator>();
			if (questions == null)
			{
				questions = new List<QuestionManager_MM>();
			}
			questions.Add(this);
		}

		private void OnDestroy()
		{
			if (questions != null)
			{
				questions.Remove(this);
			}
		}

		/// <summary>
		/// Returns true when the answer is accepted for sending. Later clicks return false until a
		/// failed send clears the flag. The timer stops at once, so the timeout does not also try
		/// to skip.
		/// </summary>
		protected override bool onAnswer(Answer answer)
		{
			if (isAnswered == false)
			{
				isAnswered = true;
				lastAnswer = answer;
				InGameState_MM.Answer(answer.id, question.id, onResponseAnswer);
				timeProgress.stop();
				return true;
			}
			return false;
		}

		private void onResponseAnswer(bool success)
		{
			if (success == true)
			{
				InGameState_MM.WaitTheSecondPlayerAnswer();
			}
			else
			{
				// On failure the same answer is sent again, with no retry limit.
				isAnswered = false;
				onAnswer(lastAnswer);
			}
		}


		/// <summary>
		/// Walks the current view's buttons. It marks the opponent's pick and marks the correct
		/// answer. For each player who chose the correct answer, it throws a star toward that
		/// player's target. Buttons that neither player picked fade out. Example: correct B, me B,
		/// opponent C gives B marked correct with my star, C marked as the opponent's, and A and D
		/// faded. Needs current to be set.
		/// </summary>
		public static void ShowResultForCurrentQuestion(AnswerInfo myAnswer, AnswerInfo opponentAnswer, AnswerInfo correctAnswer)
		{
			for (int i = 0; i < current.answers.Length; i++)
			{
				AnswerManager answerObj = current.answers[i];
				if (opponentAnswer.answer_id == answerObj.answer.id)
				{
					answerObj.SetAnsweredByOpponent();
				}
				if (correctAnswer.answer_id == answerObj.answer.id)
				{
					answerObj.SetAsCorrect();
					if (myAnswer.answer_id == answerObj.answer.id)
					{
						current.StartCoroutine(current.throwStarTo(current.starObject1, answerObj.transform.position, current.starTarget1.position));
						answerObj.SetAnsweredByMe();
					}
					if (opponentAnswer.answer_id == answerObj.answer.id)
					{
						current.StartCoroutine(current.throwStarTo(current.starObject2, answerObj.transform.position, current.starTarget2.position));
					}
				}
				else if (opponentAnswer.answer_id != answerObj.answer.id && myAnswer.answer_id != answerObj.answer.id)
				{
					answerObj.FadeOut();
				}
			}
		}

		/// <summary>
		/// Moves on from the current view's position in the list. On the last view it returns false
		/// and leaves that view shown.
		/// </summary>
		public static bool NextQuestion()
		{
			int currentQuestionIndex = questions.IndexOf(current);
			if (questions.Count > (currentQuestionIndex + 1))
			{
				questions[currentQuestionIndex].Hide();
				questions[currentQuestionIndex + 1].Show();
				return true;
			}
			return false;
		}

		public void Hide()
		{
			isShown = false;
			animator.SetTrigger("hide");
		}

		/// <summary>
		/// Each show allows 15 seconds before the question is skipped.
		/// </summary>
		public override void Show()
		{
			base.Show();
			current = this;
			isShown = true;
			gameObject.SetActive(true);
			animator.SetTrigger("show");
			timeProgress.onFinished += onFinishedTime;
			timeProgress.start(15);
		}

		private void onFinishedTime()
		{
			skipQuestion();
		}

		/// <summary>
		/// A timeout with no answer yet tells the server the question was skipped.
		/// </summary>
		private void skipQuestion()
		{
			if (isAnswered == false)
			{
				isAnswered = true;
				InGameState_MM.SkipQuestion(question.id, onSkipQuestion);
			}
		}

		private void onSkipQuestion(bool success)
		{
			if (success == true)
			{
				InGameState_MM.WaitTheSecondPlayerAnswer();
			}
			else
			{
				// Retries until the server accepts.
				isAnswered = false;
				skipQuestion();
			}
		}

		/// <summary>
		/// Runs after the hide animation. It deactivates the object only if the view was not shown
		/// again in the meantime.
		/// </summary>
		private void Event_onHided()
		{
			if (isShown == false)
			{
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Moves the star along a straight line plus a sine bump that peaks at the midpoint, where
		/// it sits 150 units right of and above the line. Alpha is 2·sin(πt), so it reaches 1 at
		/// about t=0.17 and drops below 1 again after about t=0.83.
		/// </summary>
		private IEnumerator throwStarTo(CanvasGroup star, Vector2 from, Vector2 to)
		{
			star.alpha = 0;
			star.gameObject.SetActive(true);
			star.transform.position = from;
			Vector2 bending = new Vector2(150, 150);
			float timeToTravel = 1f;
			float timeStamp = Time.time;
			while (Time.time < timeStamp + timeToTravel)
			{
				float normalizedTime = (Time.time - timeStamp) / timeToTravel;
				Vector2 currentPos = Vector2.Lerp(from, to, normalizedTime);
				currentPos.x += bending.x * Mathf.Sin(Mathf.Clamp01(normalizedTime) * Mathf.PI);
				currentPos.y += bending.y * Mathf.Sin(Mathf.Clamp01(normalizedTime) * Mathf.PI);
				star.transform.position = currentPos;
				star.alpha = Mathf.Sin(Mathf.Clamp01(normalizedTime) * Mathf.PI) * 2;
				yield return null;
			}
		}
	}
}
