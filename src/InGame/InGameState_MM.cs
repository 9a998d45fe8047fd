/*
 * Runs one multiplayer game. On start it shows the intro and downloads the question and answer
 * images one by one. It then polls every 0.25 s until the opponent is present, and only then
 * builds the question views. After each answer it polls until both players have answered, shows
 * that round's result, and 1.5 s later moves to the next question or the result screen. A static
 * singleton lets the question views send answers and skips for the current game. A 30 s watchdog
 * returns to the multiplayer menu if setup has not finished by then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using QuizMaker.AppStateMachine;

namespace QuizMaker.InGame
{
    public class InGameState_MM : StateManager
    {
        /// <summary>
        /// Raised once per round after both players have answered. The process panel refreshes its
        /// scores from it.
        /// </summary>
        public static Action<GameInfoUpdate> OnUpdateGameInfo;
        /* ######################################### *
         * Singleton для получения текущей игры
         * ######################################### */
        private static InGameState_MM singleton;
        protected override void Awake()
        {
            base.Awake();
            // Each new instance replaces the static reference, so the static answer and skip calls
            // use the most recently awoken game.
            singleton = this;
        }

        private GameInfo game;
        private bool gameIsInitialized;

        private IEnumerator Start()
        {
            game = ProfileManager.gameManager.currentGame;

            InGameUI_MM.initialize(game);
            StartCoroutine(loadResources());
            InGameUI_MM.setState(InGameUIState.Enter);
            
            // The 30 s count runs alongside image loading, so slow downloads use up the same
            // budget. StopAllCoroutines then stops the loading started by this object.
            gameIsInitialized = false;
            yield return new WaitForSeconds(30f);
            if(!gameIsInitialized)
            {
                StateMachine.ChangeState(State.MenuMultiplayerMode);
                StopAllCoroutines();
            }
        }

        private IEnumerator loadResources()
        {
            yield return new WaitForSeconds(1f);

            // Images load one after another. A failed download leaves that Sprite unset, and the
            // views then show text only.
            foreach(Question question in game.questions)
            {
                if(!string.IsNullOrEmpty(question.imageUrl))
                {
                    WWW www = new WWW(question.imageUrl);
                    yield return www;

                    // Each read of www.texture makes a new texture, so it is read once.
                    Texture2D tex = string.IsNullOrEmpty(www.error) ? www.texture : null;
                    if (tex != null)
                    {
                        question.Sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    }
                }

                foreach (Answer answer in question.answers)
                {
                    if (!string.IsNullOrEmpty(answer.imageUrl))
                    {
                        WWW www = new WWW(answer.imageUrl);

                        yield return www;

                        Texture2D tex = string.IsNullOrEmpty(www.error) ? www.texture : null;
                        if (tex != null)
                        {
                            answer.Sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        }
                    }
                }
            }

            onLoadResources();
        }

        private void onLoadResources()
        {
            ProfileManager.WaitForAnotherPlayer(game.id, onWaitForAnotherPlayer);
        }

        /// <summary>
        /// False means the opponent has not joined yet, so the same request is repeated every 0.25
        /// s until it returns true.
        /// </summary>
        private void onWaitForAnotherPlayer(bool ready)
        {
            if(ready)
            {
                initialize();
            }
            else
            {
                game_manager.ExecWithDelay.Exec(0.25f, () =>
                {
                    ProfileManager.WaitForAnotherPlayer(game.id, onWaitForAnotherPlayer);
                });
            }
        }

        private void initialize()
        {
            Panel_GameProcess_MM.InitializeQuestions(game);
            InGameUI_MM.setState(InGameUIState.GameProcess);
            // Only this flag, set before the watchdog fires, keeps the game from returning to the
            // menu.
            gameIsInitialized = true;
        }

        /* ######################################### *
         * Выбор ответа
         * ######################################### */
        public static void SkipQuestion(int questionID, Action<bool> callback)
        {
            ProfileManager.SkipQuestion(singleton.game.id, questionID, callback);
        }

        public static void Answer(int answerID, int questionID, Action<bool> callback)
        {
            ProfileManager.Answer(answerID, singleton.game.id, questionID, callback);
        }

        public static void WaitTheSecondPlayerAnswer()
        {
            /* Почему тут отдельный метод а не в синглтоне ? Потому что синглтон есть во всех игровых режимах */
            ProfileManager.WaitBothPlayers(singleton.game.id, onResponseWaitBothPlayers);
        }
        
        static void onResponseWaitBothPlayers(bool success, GameInfoUpdate info)
        {
            // The last entry in each array is taken as the round just played: this player's
            // answer, the opponent's answer and the correct one.
            if (success && info.readyBool)
            {
                AnswerInfo oppAnswerInfo = info.opponent.gameInfo.answers[info.opponent.gameInfo.answers.Length - 1];
                AnswerInfo myAnswerInfo = info.me.gameInfo.answers[info.me.gameInfo.answers.Length - 1];
                AnswerInfo correctAnswerInfo = info.me.gameInfo.correctAnswers[info.me.gameInfo.correctAnswers.Length - 1];

                QuestionManager_MM.ShowResultForCurrentQuestion(myAnswerInfo, oppAnswerInfo, correctAnswerInfo);

                if (OnUpdateGameInfo != null)
                {
                    OnUpdateGameInfo(info);
                }

                // The 1.5 s pause keeps the result colours visible. NextQuestion returning false
                // means no question is left, so the game ends.
                game_manager.ExecWithDelay.Exec(1.5f, () =>
                {
                    if (!QuestionManager_MM.NextQuestion())
                    {
                        EndGame(info);
                    }
                });
            }
            else
            {
                // A failed request or a reply that is not ready is retried every 0.25 s, with no
                // limit on attempts.
                game_manager.ExecWithDelay.Exec(0.25f, () =>
                {
                    WaitTheSecondPlayerAnswer();
                });
            }
        }
        
        /* ######################################### *
         * Конец игры
         * ######################################### */
        public static void EndGame(GameInfoUpdate info)
        {
            Panel_GameResult_MM.Initialize(info);
            InGameUI_MM.setState(InGameUIState.Result);
        }
    }
}
