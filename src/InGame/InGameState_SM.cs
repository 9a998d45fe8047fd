using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuizMaker.InGame
{
	/// <summary>
	/// Single-player game flow: show loading, build the game from local data, load the images, then
	/// start play.
	/// </summary>
	public class InGameState_SM : AppStateMachine.StateManager
	{
		/// <summary>
		/// Must be set with SetTopic before this state starts.
		/// </summary>
		private static Topic topic;

		private GeneralGameInfo game;

		private IEnumerator Start()
		{
			InGameUI_SM.setState(InGameUIState.Enter);
			// Short pause so the Enter UI transition starts before the synchronous game
			// generation.
			yield return new WaitForSeconds(0.25f);
			game = LocalDataLoader.GenerateGameByTopic(topic);
			//load resource packages
			IEnumerator resourcesLoader = loadResources();
			yield return resourcesLoader;
		}

		public static void SetTopic(Topic t)
		{
			topic = t;
		}

		private IEnumerator loadResources()
		{
			yield return new WaitForSeconds(0.1f);
			// Images load one after another, so the total wait grows with the number of images.
			foreach (Question item in game.questions)
			{
				if (!string.IsNullOrEmpty(item.imageUrl))
				{
					LocalDataLoader.ImageLoader loader = new LocalDataLoader.ImageLoader(item.imageUrl);
					yield return loader.load();
					Texture2D tex = loader.texture;
					if (tex != null)
					{
						item.Sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					}
					yield return null;
				}
				foreach (Answer item2 in item.answers)
				{
					if (!string.IsNullOrEmpty(item2.imageUrl))
					{
						LocalDataLoader.ImageLoader loader2 = new LocalDataLoader.ImageLoader(item2.imageUrl);
						yield return loader2.load();
						Texture2D tex = loader2.texture;
						if (tex != null)
						{
							item2.Sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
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

		public static void EndGame(int score)
		{
			Panel_GameResult_SM.Initialize(score);
			InGameUI_SM.setState(InGameUIState.Result);
		}
	}
}
