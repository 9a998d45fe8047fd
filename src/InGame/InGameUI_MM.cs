/*
 * Switches the multiplayer screen between its intro, process and result panels. Each change runs
 * as a coroutine on a static singleton, and calls made while no instance exists are dropped. Enter
 * hides every panel and chains into Intro. GameProcess waits for the intro animation to finish.
 * Result fades from the process panel to the result panel. Exit fades out and then returns to the
 * multiplayer menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{ 
    public class InGameUI_MM : MonoBehaviour
    {
        private static InGameUI_MM singleton;

        [Header("Panels")]
        [SerializeField]
        Panel_GameResult_MM gameResultPanel;
        [SerializeField]
        Panel_GameProcess_MM gameProcessPanel;
        [SerializeField]
        Panel_Intro_MM introPanel;

        InGameUIState state;

        void Awake()
        {
            singleton = this;
        }

        /* Для передачи информации о игре панелям */
        public static void initialize(GameInfo game)
        {
            Panel_Intro_MM.Initialize(game);
            Panel_GameProcess_MM.Initialize(game);
        }

        /* Для динамической смены состояния через UnityEvents */
        public static void setState(InGameUIState state)
        {
            if(singleton != null)
            {
                singleton.StartCoroutine(singleton.changeStateRoutine(state));
            }
        }
        
        private IEnumerator changeStateRoutine(InGameUIState toState)
        {
            // Each call overwrites the field at once, even while an earlier call's coroutine is
            // still waiting, and both coroutines keep running.
            state = toState;

            switch (state)
            {
                case InGameUIState.Enter:
                {
                    //Сразу прячем все панели
                    gameResultPanel.InstaHide();
                    gameProcessPanel.InstaHide();
                    introPanel.InstaHide();

                    // The nested coroutine runs up to its first yield right away, and Intro has no
                    // yield, so the intro shows in this same frame.
                    setState(InGameUIState.Intro);
                    break;
                }
                case InGameUIState.Intro:
                {
                    introPanel.InstaShow();
                    break;
                }
                case InGameUIState.GameProcess:
                {
                    // Checked once per frame. If the intro never reports that it has finished, the
                    // process panel never appears.
                    while(!introPanel.isIntroAnimationIsFinished)
                    {
                        yield return null;
                    }

                    introPanel.Hide();
                    // Panel fades take about a third of a second, so the intro is fully gone
                    // before the process panel fades in.
                    yield return new WaitForSeconds(0.75f);
                    
                    gameProcessPanel.Show();

                    break;
                }
                case InGameUIState.Result:
                {
                    gameProcessPanel.Hide();
                    yield return new WaitForSeconds(0.25f);
                    gameResultPanel.Show();
                    break;
                }
                case InGameUIState.Exit:
                {
                    gameResultPanel.Hide();
                    yield return new WaitForSeconds(0.5f);
                    QuizMaker.AppStateMachine.StateMachine.ChangeState(QuizMaker.AppStateMachine.State.MenuMultiplayerMode);
                    break;
                }
            }
        }
    }
}
