// Stand-in of the Facebook sign-in SDK: the signed-in account is the one named by the environment
// variables FB_USER_ID and FB_USER_EMAIL; with none set, the login is cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface ILoginResult
	{
		bool Cancelled { get; }
	}

	public interface IGraphResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public static class FB
	{
		private class Result : ILoginResult, IGraphResult
		{
			public bool Cancelled { get; set; }
			public string Error { get; set; }
			public IDictionary<string, object> ResultDictionary { get; set; }
		}

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			onInitComplete();
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			IsLoggedIn = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FB_USER_ID"));
			callback(new Result { Cancelled = !IsLoggedIn });
		}

		/// <summary>
		/// Answers the signed-in account's id and email, whatever the query asks.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Result result = new Result { ResultDictionary = new Dictionary<string, object>() };
			if (IsLoggedIn)
			{
				result.ResultDictionary["id"] = Environment.GetEnvironmentVariable("FB_USER_ID");
				result.ResultDictionary["email"] = Environment.GetEnvironmentVariable("FB_USER_EMAIL") ?? string.Empty;
			}
			else
			{
				result.Error = "not logged in";
			}
			callback(result);
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
		}
	}
}
