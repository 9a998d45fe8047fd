// Stand-in of the Unity engine's WWW and WWWForm (real requests through HttpClient, to this
// machine only) and of its Android bridge (calls are recorded; startActivity is logged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
		}
	}

	/// <summary>
	/// A GET, or a POST when data is given. Only file: addresses and this machine (localhost,
	/// 127.x) are reached; any other host gets an error and no request is sent.
	/// </summary>
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task task;
		private byte[] body = new byte[0];

		public string error { get; private set; }

		public WWW(string url) : this(url, null, new Dictionary<string, string>())
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			task = Task.Run(() => request(url, postData, headers));
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(body); }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(1, 1);
				return t.LoadImage(body) ? t : null;
			}
		}

		internal void wait()
		{
			task.Wait();
		}

		private async Task request(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					body = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				if (uri.Host != "localhost" && !uri.Host.StartsWith("127.", StringComparison.Ordinal))
				{
					error = "no host beyond this machine can be reached: " + uri.Host;
					return;
				}
				HttpRequestMessage message = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null)
					message.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (header.Key == "Content-Type" && message.Content != null)
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					else
						message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				using (HttpResponseMessage response = await client.SendAsync(message))
				{
					body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}

	public class AndroidJavaObject
	{
		private readonly string description;
		private readonly List<string> calls = new List<string>();

		public AndroidJavaObject(string className, params object[] args)
		{
			description = args.Length == 0 ? className : className + "(" + describe(args) + ")";
		}

		public void Call(string methodName, params object[] args)
		{
			calls.Add(methodName + "(" + describe(args) + ")");
			if (methodName == "startActivity")
				Debug.Log("[android] startActivity " + describe(args));
		}

		public T Call<T>(string methodName, params object[] args)
		{
			calls.Add(methodName + "(" + describe(args) + ")");
			// No Java method runs: the call returns this same recorder when T allows it and
			// default otherwise; Unity returns the Java method's result.
			return this is T self ? self : default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			// Yields the text "class.field" rather than the field's value, as a string or wrapped
			// in a new recorder; any other T gives default.
			return make<T>(description + "." + fieldName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return make<T>(description + "." + methodName + "(" + describe(args) + ")");
		}

		private static T make<T>(string text)
		{
			if (typeof(T) == typeof(string))
				return (T)(object)text;
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(text);
			return default(T);
		}

		private static string describe(object[] args)
		{
			return string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a)));
		}

		public override string ToString()
		{
			return calls.Count == 0 ? description : description + " { " + string.Join(", ", calls) + " }";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
