/*
 * Manages modal popups through a static queue shared by every popup. Showing a popup appends it to
 * the queue. Each change to the queue enables at most one waiting popup whose level is above every
 * shown popup. An Animator plays the show and hide animations, and an animation event deactivates
 * the object once it is hidden. At the end of the frame, the overlay is moved just below the
 * topmost shown popup, or turned off when the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using QuizMaker.Sound;

namespace QuizMaker
{
    public class Popup : MonoBehaviour
    {
        //Если два окна показазывают один за одним, то нужно обновить игнорирующие оверлеи
        static LinkedList<Popup> popupsQueue;

        /// <summary>
        /// Shared by all popups. It is found by name under the parent of the first popup to wake,
        /// and found again if it has been destroyed.
        /// </summary>
        static RectTransform overlay;

        /// <summary>
        /// True while the popup is shown. A queued popup stays false until its turn comes.
        /// </summary>
        bool isEnabled = false;

        Animator animator;

        [SerializeField]
        int popupLevel;

        [SerializeField]
        PopupAnimationType fadeInType;

        [SerializeField]
        PopupAnimationType fadeOutType;

        public Action OnFadeIn;
        public Action OnFadeOut;
        
        public static bool IsSomethingOn
        {
            get
            {
                if(popupsQueue != null)
                {
                    return popupsQueue.Count > 0;
                }

                return false;
            }
        }

        protected virtual void Awake()
        {
            if (popupsQueue == null)
            {
                popupsQueue = new LinkedList<Popup>();
            }

            if (overlay == null || overlay.gameObject == null)
            {
                overlay = transform.parent.FindChild("Overlay") as RectTransform;
            }

            animator = GetComponent<Animator>();

            // Every popup starts hidden and out of the queue. This also recalculates which queued
            // popup should show.
            InstantHidePopup();
        }

        protected virtual void Start()
        {

        }

        protected virtual void OnDestroy()
        {
            popupsQueue.Remove(this);
        }

        public virtual void ShowPopup()
        {
            // A popup already in the queue is not added again, so a repeat call while it waits or
            // shows does nothing.
            if(!popupsQueue.Contains(this))
            {
                popupsQueue.AddLast(this);
                onChangePopupQueue(this);
            }
        }

        public virtual void InstantHidePopup()
        {
            isEnabled = false;
            if (animator != null)
            {
                // An immediate hide instead of the configured fade-out.
                playAnimation(false, (int)PopupAnimationType.Instant);
            }
            
            if(popupsQueue.Contains(this))
            {
                popupsQueue.Remove(this);
            }

            onChangePopupQueue(this);
        }
        
        private void playAnimation(bool show, int fadeType = -1)
        {
            if(fadeType < 0)
            {
                fadeType = (int)(show ? fadeInType : fadeOutType);
            }

            if(show) gameObject.SetActive(true);
            animator.SetInteger("FadeType", fadeType);
            animator.SetBool("Show", show);
        }

        //Для выключения окна в анимации
        void Event_setActive()
		{
            // Called from an animation event. It is skipped if the popup was shown again before
            // the hide finished. Moving the popup to the first sibling keeps hidden popups beneath
            // the visible ones.
            if (!isEnabled)
            {
                gameObject.SetActive(false);
                gameObject.transform.SetAsFirstSibling();
            }
		}

        public virtual void HidePopup()
        {
            if (isEnabled)
            {
                isEnabled = false;
                playAnimation(false);
                if (popupsQueue.Contains(this))
                {
                    popupsQueue.Remove(this);
                }

                onChangePopupQueue(this);

                if(OnFadeOut != null)
                {
                    OnFadeOut();
                }
            }
        }

        /// <summary>
        /// Смотрим на верхний попап, если он неактивный, активируем его, если активный, режем оверлей
        /// </summary>
        static void onChangePopupQueue(Popup context)
        {
            // A popup shows only if its level is strictly above every shown one, so one equal to
            // a shown popup waits.
            int popupLevel = -1;

            // Finds the highest shown level. It stays -1 when nothing is shown, so any popup with
            // level 0 or more can appear.
            foreach(Popup popup in popupsQueue)
            {
                if(popup.isEnabled && popup.popupLevel > popupLevel)
                {
                    popupLevel = popup.popupLevel;
                }
            }

            // Shows only the first waiting popup in queue order that passes. For example, with
            // queued levels 0 then 2 and nothing shown, level 0 appears and level 2 waits for the
            // next queue change.
            foreach(Popup popup in popupsQueue)
            {
                if(!popup.isEnabled && popup.popupLevel > popupLevel)
                {
                    popup.isEnabled = true;
                    popup.transform.SetAsLastSibling();
                    popup.playAnimation(true);

                    if(popup.OnFadeIn != null)
                    {
                        popup.OnFadeIn();
                    }

                    break;
                }
            }

            // The overlay update runs on the popup that caused the change, and only if that popup
            // is active, since an inactive object cannot start a coroutine.
            if(context.isActiveAndEnabled)
            {
                context.StartCoroutine(updateOverlay());
            }
        }

        static IEnumerator updateOverlay()
        {
            yield return new WaitForEndOfFrame();

            if (overlay != null)
            {
                if (IsSomethingOn)
                {
                    overlay.gameObject.SetActive(true);
                    overlay.offsetMin = overlay.offsetMax = Vector2.zero;

                    LinkedListNode<Popup> popup = popupsQueue.Last;
                    while (popup != null)
                    {
                        if (popup.Value.isEnabled)
                        {
                            int index = popup.Value.transform.GetSiblingIndex();
                            // Puts the overlay directly below the topmost shown popup. If the
                            // overlay sits earlier, moving it shifts the popup down one place, so
                            // with the overlay at 2 and the popup at 5, the overlay goes to 4 and
                            // the popup stays at 5.
                            overlay.SetSiblingIndex(overlay.GetSiblingIndex() < index ? index - 1 : index);
                            break;
                        }
                        popup = popup.Previous;
                    }
                }
                else
                {
                    overlay.gameObject.SetActive(false);
                }
            }
        }
    }
}
