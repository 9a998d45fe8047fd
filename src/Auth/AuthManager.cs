/*
 * Signs the user in with a username and password, by sign-up, or through Facebook login, then
 * turns the resulting token into a loaded profile with an avatar. Every successful path ends in
 * onTokenLoaded, which stores the token in PlayerPrefs and requests the profile. onProfileLoaded
 * then starts a coroutine that resolves the avatar before onAuthSuccessful fires. A failure at any
 * step raises onAuthFailed, and a failed profile fetch also clears the stored token. The
 * PlayerPrefs token and the avatar PNG in persistent storage are shared across calls, and SignOut
 * clears both.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using QuizMaker.Server;

namespace QuizMaker.Auth
{
	public class AuthManager : MonoBehaviour
	{
		/// <summary>
		/// Raised when any step fails: SDK init, a cancelled Facebook login, a graph error, a
		/// server login error or a profile fetch failure.
		/// </summary>
		public static event Action onAuthFailed;
		/// <summary>
		/// Raised only after the avatar has been resolved, so the profile passed on has its avatar
		/// set from the network, the cached file or the default sprite.
		/// </summary>
		public static event Action<UserProfile> onAuthSuccessful;
		/// <summary>
		/// Raised by updateProfile with a freshly fetched profile; the avatar is not reloaded on
		/// this path.
		/// </summary>
		public static event Action<UserProfile> onProfileUpdated;

		/// <summary>
		/// PlayerPrefs key under which the token is persisted.
		/// </summary>
		private static string tokenName = "KMVJQbHgVKqa3RTHvnsjznJNZJMlx5lu";
		/// <summary>
		/// Cached copy of the last downloaded avatar, used when no Facebook id is set or the
		/// download fails.
		/// </summary>
		private string avatarPath
		{
			get { return Path.Combine(Application.persistentDataPath, "Avatar.png"); }
		}
		/// <summary>
		/// Stored in PlayerPrefs, so the token survives restarts; an empty string means signed out.
		/// </summary>
		public string Token
		{
			get { return PlayerPrefs.GetString(tokenName, string.Empty); }
			set { PlayerPrefs.SetString(tokenName, value); }
		}
		public bool HasToken
		{
			get { return Token.Length > 0; }
		}

		/// <summary>
		/// Reruns the profile fetch with the saved token; with no token it does nothing and raises
		/// no event.
		/// </summary>
		public void CheckSavedToken()
		{
			if (HasToken)
			{
				onTokenLoaded(Token);
			}
		}

		/// <summary>
		/// Returns false without contacting the server when either field is empty. True only means
		/// the request was sent, and the outcome arrives through the events.
		/// </summary>
		public bool SignIn(string username, string password)
		{
			if (username.Length > 0 && password.Length > 0)
			{
				ServerAPI.signIn(username, password, loginCallback);
				return true;
			}
			return false;
		}

		public bool SignUp(string username, string password)
		{
			if (username.Length > 0 && password.Length > 0)
			{
				ServerAPI.signUp(username, password, loginCallback);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears the token and the cached avatar but raises no event.
		/// </summary>
		public void SignOut()
		{
			if (FB.IsInitialized)
			{
				FB.LogOut();
			}
			Token = string.Empty;
			deleteAvatar();
		}

		/// <summary>
		/// The first call initialises the SDK, and the login then continues in
		/// facebookInitCallback; later calls log in directly with the same read permissions.
		/// </summary>
		public void FacebookConnect()
		{
			if (!FB.IsInitialized)
			{
				FB.Init(new InitDelegate(facebookInitCallback));
			}
			else
			{
				FB.ActivateApp();
				var permissions = new List<string>() { "public_profile", "email" };
				FB.LogInWithReadPermissions(permissions, facebookAuthCallback);
			}
		}

		private void facebookInitCallback()
		{
			if (FB.IsInitialized)
			{
				FB.ActivateApp();
				var permissions = new List<string>() { "public_profile", "email" };
				FB.LogInWithReadPermissions(permissions, facebookAuthCallback);
			}
			else
			{
				Debug.LogError("Failed to Initialize the Facebook SDK");
				if (onAuthFailed != null)
				{
					onAuthFailed.Invoke();
				}
			}
		}

		/// <summary>
		/// After a login, asks the Graph API for the user's fields and passes the email and id on.
		/// An error or a cancelled login raises onAuthFailed.
		/// </summary>
		private void facebookAuthCallback(Facebook.Unity.ILoginResult result)
		{
			if (FB.IsLoggedIn)
			{
				FB.API("/me?fields=email", HttpMethod.GET, (Facebook.Unity.IGraphResult graphResult) =>
				{
					if (!string.IsNullOrEmpty(graphResult.Error))
					{
						Debug.Log("could not get email address");
						onFacebookGetInfo(false, null, null);
						if (onAuthFailed != null)
						{
							onAuthFailed.Invoke();
						}
						return;
					}

					var email = graphResult.ResultDictionary["email"] as string;
					var id = graphResult.ResultDictionary["id"] as string;
					onFacebookGetInfo(true, email, id);
				});
			}
			else
			{
				Debug.Log("User cancelled login");
				onFacebookGetInfo(false, null, null);
				if (onAuthFailed != null)
				{
					onAuthFailed.Invoke();
				}
			}
		}

		/// <summary>
		/// Only the success case acts; on failure the caller has already raised onAuthFailed.
		/// </summary>
		private void onFacebookGetInfo(bool success, string email, string id)
		{
			if (success)
			{
				ServerAPI.facebookConnect(id, email, loginCallback);
			}
		}

		/// <summary>
		/// With a Facebook id set, downloads the 150x150 profile picture, caches it as PNG and
		/// returns. In every other case, including a failed download, it falls back to the local
		/// file or the default sprite. The callback runs once on either path.
		/// </summary>
		private IEnumerator loadAvatar(UserProfile profile, Action<UserProfile> callback)
		{
			if (String.IsNullOrEmpty(profile.fbID) == false)
			{
				string url = string.Format("https://graph.facebook.com/{0}/picture?width=150&height=150", profile.fbID);
				WWW www = new WWW(url);
				yield return www;

				if (string.IsNullOrEmpty(www.error) && www.texture != null)
				{
					profile.avatar = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
					saveAvatarToLocal(profile.avatar);
					callback(profile);
					yield break;
				}
			}
			loadAvatarFromLocal(profile);
			callback(profile);
		}

		/// <summary>
		/// On success, passes the server's token to onTokenLoaded. On failure, raises onAuthFailed
		/// and logs the server's message if one came back.
		/// </summary>
		private void loginCallback(bool success, LoginResponse res)
		{
			if (success)
			{
				onTokenLoaded(res.token);
			}
			else
			{
				if (onAuthFailed != null)
				{
					onAuthFailed.Invoke();
				}
				if (res != null && res.error != null)
				{
					Debug.LogError(res.error.message);
				}
			}
		}

		/// <summary>
		/// The token is stored before the fetch, so a failed fetch has to clear it again, which
		/// onProfileLoaded does.
		/// </summary>
		private void onTokenLoaded(string token)
		{
			Token = token;
			ServerAPI.getUserProfile(Token, onProfileLoaded);
		}

		private void onProfileLoaded(bool success, UserProfileResponse res)
		{
			if (success)
			{
				//load avatar then fire callback
				StartCoroutine(loadAvatar(res.userProfile, onAvatarLoaded));
			}
			else
			{
				// Dropping the token stops CheckSavedToken from reusing a token the server
				// rejected.
				Token = string.Empty;
				if (onAuthFailed != null)
				{
					onAuthFailed.Invoke();
				}
			}
		}

		private void onAvatarLoaded(UserProfile profile)
		{
			if (onAuthSuccessful != null)
			{
				onAuthSuccessful.Invoke(profile);
			}
		}

		private void saveAvatarToLocal(Sprite avatar)
		{
			byte[] bytes = avatar.texture.EncodeToPNG();
			File.WriteAllBytes(avatarPath, bytes);
		}

		private void deleteAvatar()
		{
			if (File.Exists(avatarPath))
			{
				File.Delete(avatarPath);
			}
		}

		/// <summary>
		/// LoadImage resizes the 1x1 texture to the stored image. When no file exists, or the
		/// texture reports no size, the bundled Sprites/DefaultAvatar resource is used.
		/// </summary>
		private void loadAvatarFromLocal(UserProfile profile)
		{
			if (File.Exists(avatarPath))
			{
				byte[] bytes = File.ReadAllBytes(avatarPath);
				Texture2D tex = new Texture2D(1, 1);
				tex.LoadImage(bytes);
				if (tex != null && tex.width > 0 && tex.height > 0)
				{
					profile.avatar = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					return;
				}
			}
			Texture2D texToOutput = Resources.Load<Texture2D>("Sprites/DefaultAvatar");
			profile.avatar = Sprite.Create(texToOutput, new Rect(0f, 0f, texToOutput.width, texToOutput.height), new Vector2(0.5f, 0.5f));
		}

		/// <summary>
		/// Refetches the profile with the saved token; a failed fetch raises nothing.
		/// </summary>
		public void updateProfile()
		{
			ServerAPI.getUserProfile(Token, onProfileUpdatedLocal);
		}

		private void onProfileUpdatedLocal(bool success, UserProfileResponse res)
		{
			if (success)
			{
				if (onProfileUpdated != null)
				{
					onProfileUpdated.Invoke(res.userProfile);
				}
			}
		}
	}
}
