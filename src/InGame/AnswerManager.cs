/*
 * Renders one answer button with its text and optional image, and forwards clicks to a callback
 * supplied by the owning question. The callback decides whether a click counts, and only then is
 * the button enlarged and marked as this player's choice. The owner can later colour the button
 * right or wrong, mark the opponent's pick and fade the button out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker.InGame
{
    public class AnswerManager : MonoBehaviour
    {
        [SerializeField]
        Text answerText;

        [SerializeField]
        Image answerImage;

        [SerializeField]
        Image markerRight;
        [SerializeField]
        Image markerLeft;

        public Answer answer { get; private set; }
        Func<Answer, bool> onAnswerCallback;

        CanvasGroup cnvGroup;

        public void Initialize(Answer answer, System.Func<Answer, bool> onAnswerCallback)
        {
            // Cached here for the fade, so Initialize must run before FadeOut.
            cnvGroup = GetComponent<CanvasGroup>();

            this.onAnswerCallback = onAnswerCallback;

            this.answer = answer;
            answerText.text = answer.body;
            answerImage.sprite = answer.Sprite;
            answerImage.gameObject.SetActive(answer.Sprite != null);
            GetComponent<Button>().onClick.AddListener(onClick);

            markerLeft.gameObject.SetActive(false);
            markerRight.gameObject.SetActive(false);
        }

        private void onClick()
        {
            // A null callback or a false return leaves the button unmarked. The base question's
            // onAnswer always returns false.
            if (onAnswerCallback != null && onAnswerCallback(answer))
            {
                SetAnsweredByMe();
            }
        }

        public void SetAsCorrect()
        {
            GetComponent<Image>().color = Color.green;
        }

        public void SetAsWrong()
        {
            GetComponent<Image>().color = Color.red;
        }

        public void SetAnsweredByMe()
        {
            // The 5% enlargement and the left marker together show this player's pick. The
            // opponent's pick gets only the right marker.
            transform.localScale = new Vector3(1.05f,1.05f,1.05f);
            markerLeft.gameObject.SetActive(true);
        }

        public void SetAnsweredByOpponent()
        {
            markerRight.gameObject.SetActive(true);
        }

        public void FadeOut()
        {
            StartCoroutine(fadeOut());
        }

        /// <summary>
        /// After a 0.2 second delay it shrinks and fades by the same fixed step per frame, so both
        /// reach zero together in 14 steps.
        /// </summary>
        private IEnumerator fadeOut()
        {
            yield return new WaitForSeconds(0.2f);
            // Alpha is checked before each step, so a group that is already transparent is not
            // shrunk.
            while(cnvGroup.alpha > 0f)
            {
                yield return null;
                this.transform.localScale -= new Vector3(0.075f, 0.075f, 0.075f);
                cnvGroup.alpha -= 0.075f;
            }
        }
    }
}
