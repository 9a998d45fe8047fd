/*
 * Single-player question view. Answers are checked locally against question.correctAnswer, and the
 * result is shown for two seconds. After that the next view in the static list is shown, or after
 * the last view InGameState_SM.EndGame receives the count of correct answers. A 10-second timer
 * skips an unanswered question without scoring it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{
	public class QuestionManager_SM : GeneralQuestionManager
	{
		private static List<QuestionManager_SM> questions;
		/// <summary>
		/// Shared by all views and set to 0 by each Initialize. Initialize runs for every question
		/// before play starts, so the count covers the whole round.
		/// </summary>
		private static int correctAnswers;
		private static QuestionManager_SM current;
		private bool isShown;
		private Animator animator;
		private bool isAnswered;

		[SerializeField]
		private ParticleSystem stars;

		public override void Initialize(Question question)
		{
			base.Initialize(question);
			correctAnswers = 0;
			isAnswered = false;
			animator = GetComponent<Animator>();
			if (questions == null)
			{
				questions = new List<QuestionManager_SM>();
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
		/// Scores the question and shows the result once; later clicks return false.
		/// </summary>
		protected override bool onAnswer(Answer answer)
		{
			if (isAnswered == false)
			{
				isAnswered = true;
				timeProgress.stop();
				if (answer.id == question.correctAnswer)
				{
					correctAnswers++;
				}
				showResultForCurrentQuestion(answer, question.correctAnswer);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks the correct button, and marks the chosen button as wrong when it differs. Other
		/// buttons are left as they are.
		/// </summary>
		private void showResultForCurrentQuestion(Answer answer, int correctAnswerID)
		{
			for (int i = 0; i < current.answers.Length; i++)
			{
				AnswerManager answerObj = current.answers[i];
				if (correctAnswerID == answerObj.answer.id)
				{
					answerObj.SetAsCorrect();
				}
				else if (answerObj.answer.id == answer.id)
				{
					answerObj.SetAsWrong();
				}
			}
			StartCoroutine(waitAndGoNext());
		}

		private IEnumerator waitAndGoNext()
		{
			yield return new WaitForSeconds(2);
			if (NextQuestion() == false)
			{
				InGameState_SM.EndGame(correctAnswers);
			}
		}

		/// <summary>
		/// Moves on from the current view's position in the list. On the last view it returns false
		/// without hiding it.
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

		public override void Show()
		{
			base.Show();
			current = this;
			isShown = true;
			gameObject.SetActive(true);
			animator.SetTrigger("show");
			timeProgress.onFinished += onFinishedTime;
			timeProgress.start(10);
		}

		private void onFinishedTime()
		{
			skipQuestion();
		}

		/// <summary>
		/// Timeout path: moves on at once with no result display and no change to the score.
		/// </summary>
		private void skipQuestion()
		{
			if (isAnswered == false)
			{
				isAnswered = true;
				if (NextQuestion() == false)
				{
					InGameState_SM.EndGame(correctAnswers);
				}
			}
		}

		private void Event_onHided()
		{
			if (isShown == false)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
