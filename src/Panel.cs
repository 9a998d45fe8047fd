/*
 * Base for full-screen panels that fade in and out by driving a CanvasGroup's alpha. Awake
 * stretches the panel over its parent and adds the group if it is missing. Show and Hide stop any
 * running fade before starting a new one, so the last call wins. A fade down to zero also
 * deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuizMaker
{
    public class Panel : MonoBehaviour
    {
        private CanvasGroup canvasGroup;
        private Coroutine fade;

        protected virtual void Awake()
        {
            RectTransform rt = transform as RectTransform;
            rt.offsetMax = rt.offsetMin = Vector2.zero;

            canvasGroup = GetComponent<CanvasGroup>();
            if(canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        protected virtual void OnDestroy()
        {

        }


        public virtual void Hide()
        {
            // An inactive object cannot start a coroutine, so Hide on an already hidden panel does
            // nothing.
            if(gameObject.activeInHierarchy)
            {
                if(fade != null)
                    StopCoroutine(fade);
                fade = StartCoroutine(fadeCoroutine(0f));
            }
        }
        
        public virtual void InstaHide()
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            // Activated first because StartCoroutine needs an active object.
            gameObject.SetActive(true);
            if(fade != null)
                StopCoroutine(fade);
            fade = StartCoroutine(fadeCoroutine(1f));
        }

        public virtual void InstaShow()
        {
            canvasGroup.alpha = 1f;
            gameObject.SetActive(true);
        }

        private IEnumerator fadeCoroutine(float targetAlpha)
		{
            float direction = Mathf.Sign(targetAlpha - canvasGroup.alpha);
            float fadeSpeed = 3f;
            
            while(canvasGroup.alpha != targetAlpha)
            {
                // Alpha changes by 3 units per second and each step is clamped so it lands exactly
                // on the target. A full fade takes about 0.33 s.
                canvasGroup.alpha += Mathf.Min(Time.deltaTime * fadeSpeed, Mathf.Abs(targetAlpha - canvasGroup.alpha)) * direction;
                yield return null;
            }
            
            canvasGroup.alpha = targetAlpha;

            if(targetAlpha == 0f)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
