/*
 * Runs a single-player round. It shows the loading UI, builds a game from the topic passed in
 * earlier through SetTopic, and downloads each question and answer image in turn. It then hands
 * the questions to the process panel and switches the UI to it. EndGame is the exit point: the
 * question views call it with the final score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuizMaker.InGame
{
	public class InGameState_SM : AppStateMachine.StateManager
	{
		/// <summary>
		/// Static so that it can be set before this state's object exists; SetTopic has to run
		/// before Start does.
		/// </summary>
		private static Topic topic;

		private GeneralGameInfo game;

		private IEnumerator Start()
		{
			// The loading panel is shown first, so it stays visible while the game is generated
			// and its images download.
			InGameUI_SM.setState(InGameUIState.Enter);
			yield return new WaitForSeconds(0.25f);
			game = LocalDataLoader.GenerateGameByTopic(topic);
			//load resource packages
			yield return loadResources();
		}

		public static void SetTopic(Topic t)
		{
			topic = t;
		}

		/// <summary>
		/// Images load one at a time. A failed load leaves that Sprite unset and does not stop the
		/// loop.
		/// </summary>
		private IEnumerator loadResources()
		{
			yield return new WaitForSeconds(0.1f);
			foreach (Question question in game.questions)
			{
				if (!string.IsNullOrEmpty(question.imageUrl))
				{
					LocalDataLoader.ImageLoader loader = new LocalDataLoader.ImageLoader(question.imageUrl);
					yield return loader.load();
					Texture2D tex = loader.texture;
					if (tex != null)
					{
						question.Sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					}
					yield return null;
				}
				foreach (Answer answer in question.answers)
				{
					if (!string.IsNullOrEmpty(answer.imageUrl))
					{
						LocalDataLoader.ImageLoader loader = new LocalDataLoader.ImageLoader(answer.imageUrl);
						yield return loader.load();
						Texture2D tex = loader.texture;
						if (tex != null)
						{
							answer.Sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
						}
						yield return null;
					}
				}
			}
			onLoadResources();
		}

		private void onLoadResources()
		{
			initialize();
		}

		private void initialize()
		{
			Panel_GameProcess_SM.InitializeQuestions(game);
			InGameUI_SM.setState(InGameUIState.GameProcess);
		}

		/// <summary>
		/// Fills the result panel before switching to it, so the score is in place when the panel
		/// appears.
		/// </summary>
		public static void EndGame(int score)
		{
			Panel_GameResult_SM.Initialize(score);
			InGameUI_SM.setState(InGameUIState.Result);
		}
	}
}
