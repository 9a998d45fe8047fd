/*
 * Shows the single-player score. On Continue it may play an ad before leaving the game.
 */
using UnityEngine;
using UnityEngine.UI;
using game_manager;


namespace QuizMaker.InGame
{
	public class Panel_GameResult_SM : Panel
	{
		private static Panel_GameResult_SM singleton;

		[SerializeField]
		private Text player1Score;


		protected override void Awake()
		{
			base.Awake();
			singleton = this;
		}

		public static void Initialize(int score)
		{
			if (singleton != null)
			{
				singleton.initialize(score);
			}
		}

		private void initialize(int score)
		{
			player1Score.text = score.ToString();
		}

		/// <summary>
		/// Once set, it stays true for the life of this panel object.
		/// </summary>
		private bool adIsRequested;

		public void OnClickContinue()
		{
			// A press while the ad and its delay are pending does nothing.
			if (adIsRequested)
			{
				return;
			}
			// Counts every finished game. With showAdEachNGames at 3, an ad is tried at 3, 6, 9
			// and so on. The count resets to 0 only when AdManager reports the ad was shown, so
			// otherwise it keeps growing.
			AppConfig.Instance.gamesAfterLastAd++;

			if (AppConfig.Instance.showAdAfterGame &&
				AppConfig.Instance.gamesAfterLastAd % AppConfig.Instance.showAdEachNGames == 0) 
			{
				adIsRequested = true;
				if (AdManager.ShowAd())
				{
					AppConfig.Instance.gamesAfterLastAd = 0;
				}

				// Exit follows after 2 seconds whether or not the ad was shown.
				ExecWithDelay.Exec(2f, () => {
					InGameUI_SM.setState(InGameUIState.Exit);
				});
			}
			else
			{
				InGameUI_SM.setState(InGameUIState.Exit);
			}
		}
	}
}
