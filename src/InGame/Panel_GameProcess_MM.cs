/*
 * Shows the in-game panel with both player names and scores, and builds one question view per
 * question by cloning a template under the same parent. Static calls reach it through a singleton
 * set in Awake. It listens to the round update event to refresh the scores. Show fades the panel
 * in and shows the first question.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{
    public class Panel_GameProcess_MM : Panel
    {
        private static Panel_GameProcess_MM singleton;

        [SerializeField]
        Text player1Name;
        [SerializeField]
        Text player2Name;

        [SerializeField]
        Text player1Score;
        [SerializeField]
        Text player2Score;

        [SerializeField]
        GeneralQuestionManager questionTemplate;
        
        List<GeneralQuestionManager> questions;

        protected override void Awake()
        {
            base.Awake();
            singleton = this;
            // Added in Awake and removed in OnDestroy, because the static event outlives this
            // panel.
            InGameState_MM.OnUpdateGameInfo += onUpdateGameInfo;
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            InGameState_MM.OnUpdateGameInfo -= onUpdateGameInfo;
        }

        public static void Initialize(GameInfo info)
        {
            if(singleton != null)
            {
                singleton.initialize(info);
            }
        }

        private void initialize(GameInfo info)
        {
            player1Name.text = info.me.username;
            player2Name.text = info.opponent.username;

            player1Score.text = formatScoreString(0);
            player2Score.text = formatScoreString(0);
        }

        private void onUpdateGameInfo(GameInfoUpdate info)
        {
            player1Score.text = formatScoreString(info.me.gameInfo.score);
            player2Score.text = formatScoreString(info.opponent.gameInfo.score);
        }

        private string formatScoreString(int score)
        {
            // For example, a score of 7 is shown as "x 7".
            return string.Format("x {0}", score);
        }

        public static void InitializeQuestions(GameInfo game)
        {
            if (singleton != null)
            {
                singleton.initializeQuestions(game);
            }
        }

        private void initializeQuestions(GameInfo game)
        {
            foreach (Question question in game.questions)
            {
                // Clones are placed beside the template. The template itself is never initialised
                // here.
                GeneralQuestionManager questionManager = Instantiate(questionTemplate, questionTemplate.transform.parent);

                questionManager.Initialize(question);

                // Created lazily, so the list stays null when the game has no questions, and Show
                // checks for that.
                if (questions == null)
                {
                    questions = new List<GeneralQuestionManager>();
                }
                questions.Add(questionManager);
            }
        }

        public override void Show()
        {
            base.Show();
            if(questions != null && questions.Count > 0)
            {
                questions[0].Show();
            }
        }
    }
}
