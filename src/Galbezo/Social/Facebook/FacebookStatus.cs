/*
 * Brings the Facebook SDK up and logs the user in with publish permissions, remembering a
 * successful login in PlayerPrefs so later launches reconnect from Start. Init and the public
 * RunInit run the same private coroutine, Init with a callback. That coroutine waits frame by
 * frame on SDK callbacks. It stops quietly if init or login fails and calls the callback only
 * after a login. LogOut clears the stored flag.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;

namespace Galbezo.Social.Facebook
{
    public class FacebookStatus : MonoBehaviour
    {
        public const string WAS_LOGGED_IN = "user_galbezo_facebook_connected";
        public string[] Permissions = new string[] { "publish_actions", "public_profile", "user_friends", "user_games_activity" };

        public void Init(System.Action OnInitialized)
        {
            StartCoroutine(RunInit(OnInitialized));
        }

        /// <summary>
        /// Lets another coroutine yield until the whole init-and-login sequence ends, with no
        /// callback.
        /// </summary>
        public IEnumerator RunInit()
        {
            yield return StartCoroutine(RunInit(null));
        }

        public void Start()
        {
            if(PlayerPrefs.HasKey(WAS_LOGGED_IN))
            {
                StartCoroutine(RunInit(null));
            }
        }

        IEnumerator RunInit(System.Action OnInitialized)
        {
            if (FB.IsInitialized == false)
            {
                bool IsInitializing = true;

                FB.Init(() =>
                {
                    IsInitializing = false;
                });

                // FB.Init reports completion only through its callback, so the lambda clears this
                // captured flag and the loop waits one frame at a time.
                while (IsInitializing)
                {
                    yield return null;
                }

                // The callback fired but the SDK still isn't ready, so the coroutine ends before
                // activation, login or the callback.
                if (FB.IsInitialized == false)
                {
                    yield break;
                }
            }

            FB.ActivateApp();

            Debug.Log("Facbook: App Activated.");

            if (FB.IsLoggedIn == false)
            {
                bool IsLoggingIn = true;

                FB.LogInWithPublishPermissions(Permissions, Result =>
                {
                    Debug.Log("Login result: " + Result);
                    IsLoggingIn = false;
                });

                while (IsLoggingIn)
                {
                    yield return null;
                }

                // A cancelled or failed login removes the flag, so Start won't retry on the next
                // launch.
                if (FB.IsLoggedIn == false)
                {
                    PlayerPrefs.DeleteKey(WAS_LOGGED_IN);
                    yield break;
                }
            }

            // Set on every success path, including when the user was already logged in.
            PlayerPrefs.SetInt(WAS_LOGGED_IN, 1);

            Debug.Log("Facebook: Logged In");

            if(OnInitialized != null)
            {
                OnInitialized();
            }
            
            yield return null;
        }

        public bool IsReady()
        {
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        public void LogOut()
        {
            PlayerPrefs.DeleteKey(WAS_LOGGED_IN);
            FB.LogOut();
            Debug.Log("Faceook: Logged out.");
        }
    }

}
