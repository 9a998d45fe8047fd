/*
 * Panel that holds the question views. InitializeQuestions clones the template once per question
 * under the template's parent. Show reveals the panel together with the first clone, and each
 * question view then moves on to the next one itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{
	public class Panel_GameProcess_SM : Panel
	{
		private static Panel_GameProcess_SM singleton;
		private List<GeneralQuestionManager> questions;

		[SerializeField]
		private GeneralQuestionManager questionTemplate;

		protected override void Awake()
		{
			base.Awake();
			singleton = this;
		}

		/// <summary>
		/// Prefixes the score, so 3 becomes "x 3".
		/// </summary>
		private string formatScoreString(int score)
		{
			return string.Format("x {0}", score);
		}

		public static void InitializeQuestions(GeneralGameInfo game)
		{
			if (singleton != null)
			{
				singleton.initializeQuestions(game);
			}
		}

		/// <summary>
		/// The list is created on first use; a second call appends more clones instead of replacing
		/// the existing ones.
		/// </summary>
		private void initializeQuestions(GeneralGameInfo game)
		{
			foreach (Question q in game.questions)
			{
				GeneralQuestionManager question = Instantiate(questionTemplate, questionTemplate.transform.parent);
				question.Initialize(q);
				if (questions == null)
				{
					questions = new List<GeneralQuestionManager>();
				}
				questions.Add(question);
			}
		}

		public override void Show()
		{
			base.Show();
			// With no initialised questions, only the panel itself is shown.
			if (questions != null && questions.Count > 0)
				questions[0].Show();
		}
	}
}
