/*
 * Keeps a single ad component alive across scene loads and starts Unity Ads with the Android game
 * id from the shared config. ShowAd plays an ad only when the service reports one ready, and
 * returns whether it did.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace QuizMaker
{
    public class AdManager : MonoBehaviour
    {
        private static AdManager instance = null;

        private string gameId;

        private void Awake()
        {
            // A later duplicate destroys itself and returns before it can initialize ads a second
            // time.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }

            gameId = AppConfig.Instance.androidGameId;
            if (Advertisement.isSupported)
                Advertisement.Initialize(gameId, false);
        }

        public static bool ShowAd()
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
                return true;
            }

            Debug.LogWarning("Unity Ads is not ready");
            return false;
        }
    }
}
