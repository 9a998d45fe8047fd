/*
 * Base view for one question. Initialize shuffles the answers in place, binds them in order to the
 * serialized answer buttons, then lays out the title and the optional image. Subclasses override
 * onAnswer to accept clicks and Show to display the question. The base onAnswer rejects every
 * answer and the base Show does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using game_manager;

namespace QuizMaker.InGame
{
    public class GeneralQuestionManager : MonoBehaviour
    {
        [SerializeField]
        protected AnswerManager[] answers;

        [SerializeField]
        Text smallTitle;
        [SerializeField]
        Text bigTitle;

        [SerializeField]
        Image questionImage;
        [SerializeField]
        GameObject questionImageContainer;

        [SerializeField]
        protected TimeProgress timeProgress;

        protected Question question;

        public virtual void Initialize(Question question)
        {
            this.question = question;

            // The shuffle reorders the question's own array, not a copy, and it runs before
            // binding so the button order is random.
            shuffleAnswers(question.answers);

            for (int i = 0; i < question.answers.Length; ++i)
            {
                // Answers beyond the number of buttons are skipped, and buttons beyond the number
                // of answers stay uninitialised.
                if(i < answers.Length)
                answers[i].Initialize(question.answers[i],onAnswer);
            }

            initializeQuestion(question);
        }

        protected virtual void shuffleAnswers(Answer[] arr) {
            System.Random rng = new System.Random();

            int n = arr.Length;
            // Fisher–Yates shuffle: n walks down from the last index, and each slot is swapped
            // with a random index from 0 to n inclusive. With 4 answers that makes 3 swaps.
            while(n > 1)
            {
                n -= 1;
                int k = rng.Next(n + 1);

                Answer value = arr[k];
                arr[k] = arr[n];
                arr[n] = value;
            }
        }

        protected virtual void initializeQuestion(Question question)
        {
            if(question.Sprite == null)
            {
                questionImageContainer.SetActive(false);

                // Without an image the big title is used. Its box is hidden when the body text is
                // empty.
                bigTitle.transform.parent.gameObject.SetActive(question.body.Length > 0);
                smallTitle.transform.parent.gameObject.SetActive(false);

                bigTitle.text = question.body;
            }
            else
            {
                questionImageContainer.SetActive(true);

                questionImage.sprite = question.Sprite;
                
                smallTitle.transform.parent.gameObject.SetActive(question.body.Length > 0);
                bigTitle.transform.parent.gameObject.SetActive(false);

                smallTitle.text = question.body;
            }
        }

        protected virtual bool onAnswer(Answer answer)
        {
            return false;
        }

        public virtual void Show()
        {

        }
    }
}
