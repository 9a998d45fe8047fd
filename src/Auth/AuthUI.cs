/*
 * Drives the sign-in and sign-up forms. Buttons pass the field text to the shared auth manager,
 * and that manager's static success and failure events update the forms. The form in use is
 * tracked so a failure plays the error trigger on the right form. The canvas group is locked while
 * a request is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using QuizMaker.Auth;

namespace QuizMaker.Auth
{
    public class AuthUI : MonoBehaviour
    {
        [SerializeField]
        CanvasGroup cnvGroup;

        [Space(10),Header("Inputs")]
        [SerializeField]
        InputField signIn_username;

        [SerializeField]
        InputField signIn_password;

        [SerializeField]
        InputField signUp_username;

        [SerializeField]
        InputField signUp_password;

        [SerializeField]
        Trobber trobber;

        [SerializeField]
        Animator formsAnimator;

        [SerializeField]
        Animator signInError;

        [SerializeField]
        Animator signUpError;

        private FormState currentForm;

        void Awake()
        {
            // With a saved token the forms start hidden, so a later failure reveals them instead
            // of playing an error.
            if (!ProfileManager.authManager.HasToken)
            {
                formsAnimator.SetBool("IsVisiable", true);
            }

            AuthManager.onAuthSuccessful += onAuthSuccessful;
            AuthManager.onAuthFailed += onAuthFailed;

            currentForm = FormState.SignIn;
        }

        private void OnDestroy()
        {
            AuthManager.onAuthSuccessful -= onAuthSuccessful;
            AuthManager.onAuthFailed -= onAuthFailed;
        }

        public void OnClickToSignUpPanel()
        {
            formsAnimator.SetBool("ToRight", true);
            Sound.SoundManager.FadeInSound();

            currentForm = FormState.SignUp;
        }

        public void OnClickToSignInPanel()
        {
            formsAnimator.SetBool("ToRight", false);
            Sound.SoundManager.FadeInSound();

            currentForm = FormState.SignIn;
        }

        public void OnClickSignIn()
        {
            // Input is locked only when SignIn returns true. On false the form stays interactive
            // and no spinner appears.
            if(ProfileManager.authManager.SignIn(signIn_username.text, signIn_password.text))
            {
                updateLoadingUI(false);
            }
        }

        public void OnClickSignUp()
        {
            if(ProfileManager.authManager.SignUp(signUp_username.text, signUp_password.text))
            {
                updateLoadingUI(false);
            }
        }

        public void OnClickFacebookConnect()
        {
            // Unlike sign-in and sign-up, this locks input before the call, whatever the call
            // does.
            updateLoadingUI(false);
            ProfileManager.authManager.FacebookConnect();
        }

        private void updateLoadingUI(bool active)
        {
            cnvGroup.interactable = active;

            // The spinner is toggled only while the forms are hidden. With the forms visible, only
            // interactivity changes.
            if(!formsAnimator.GetBool("IsVisiable"))
            {
                if (active)
                {
                    trobber.TurnOff();
                }
                else
                {
                    trobber.TurnOn();
                }
            }
        }

        private enum FormState
        {
            SignIn,
            SignUp
        }
        
        private void onAuthFailed()
        {
            updateLoadingUI(true);
            
            // The first failure while the forms are hidden just reveals them, so the user can type
            // credentials without seeing an error.
            if(!formsAnimator.GetBool("IsVisiable"))
            {
                formsAnimator.SetBool("IsVisiable", true);
            }
            else
            {
                errorAnimation();
            }
        }

        private void onAuthSuccessful(UserProfile profile)
        {
            // The forms are hidden first, so the next call sees them hidden and turns the spinner
            // on while the canvas stays locked.
            formsAnimator.SetBool("IsVisiable", false);
            updateLoadingUI(false);
        }

        private void errorAnimation()
        {
            switch (currentForm)
            {
                case FormState.SignIn:
                {
                    signInError.SetTrigger("Error");
                    break;
                }
                case FormState.SignUp:
                {
                    signUpError.SetTrigger("Error");
                    break;
                }
            }
        }
    }
}
