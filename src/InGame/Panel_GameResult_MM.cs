/*
 * Fills the result panel from the final round update with names, scores, levels and one win, lose
 * or draw badge. Continue counts the finished game in the shared config. When ads are enabled and
 * the count reaches a multiple of the interval, it requests an ad and leaves 2 s later. Otherwise
 * it leaves at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{
    public class Panel_GameResult_MM : Panel
    {
        private static Panel_GameResult_MM singleton;

        [SerializeField]
        Text player1Name;
        [SerializeField]
        Text player2Name;

        [SerializeField]
        Text player1Score;
        [SerializeField]
        Text player2Score;

        [SerializeField]        
        Text player1Level;
        [SerializeField]
        Text player2Level;

        [SerializeField]
        GameObject GameStatusLose;
        [SerializeField]
        GameObject GameStatusWin;
        [SerializeField]
        GameObject GameStatusDraw;

        /// <summary>
        /// Set once an ad is requested, so further taps during the 2 s delay neither count another
        /// game nor request another ad.
        /// </summary>
        private bool adIsRequested = false;

        protected override void Awake()
        {
            base.Awake();
            singleton = this;
        }

        /* ######################################### *
         * Инициализация
         * ######################################### */
        public static void Initialize(GameInfoUpdate info)
        {
            if (singleton != null)
            {
                singleton.initialize(info);
            }
        }

        private void initialize(GameInfoUpdate info)
        {
            player1Name.text = info.me.playerObject.username;
            player2Name.text = info.opponent.playerObject.username;

            player1Score.text = info.me.gameInfo.score.ToString();
            player2Score.text = info.opponent.gameInfo.score.ToString();

            player1Level.text = string.Format("Level {0}", info.me.playerObject.level);
            player2Level.text = string.Format("Level {0}", info.opponent.playerObject.level);

            // The three comparisons exclude each other, so exactly one badge is active. For
            // example, 5 to 3 shows Win.
            GameStatusWin.SetActive(info.me.gameInfo.score > info.opponent.gameInfo.score);
            GameStatusLose.SetActive(info.me.gameInfo.score < info.opponent.gameInfo.score);
            GameStatusDraw.SetActive(info.me.gameInfo.score == info.opponent.gameInfo.score);
        }

        public void OnClickContinue()
        {
            if (adIsRequested)
            {
                return;
            }
            AppConfig.Instance.gamesAfterLastAd++;
            // With the default interval of 3, the count goes 1, 2, 3 and the third game requests
            // an ad. The interval must be non-zero because the modulo divides by it.
            if (AppConfig.Instance.showAdAfterGame &&
                AppConfig.Instance.gamesAfterLastAd % AppConfig.Instance.showAdEachNGames == 0)
            {
                adIsRequested = true;
                if (AdManager.ShowAd())
                {
                    // The count resets only when an ad actually played. Otherwise it keeps
                    // growing, so after a miss at 3 the next request comes at 6.
                    AppConfig.Instance.gamesAfterLastAd = 0;
                }

                game_manager.ExecWithDelay.Exec(2f, () =>
                {
                    InGameUI_MM.setState(InGameUIState.Exit);
                });
            }
            else
            {
                InGameUI_MM.setState(InGameUIState.Exit);
            }
        }
    }
}
