using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using QuizMaker;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuizMaker.Tests
{
	/// <summary>
	/// One run of the console player in this process, driven by fixed 0.05 s frames: the scripts'
	/// static state is put back as it was before any test, and the output is captured.
	/// </summary>
	public sealed class Game : IDisposable
	{
		public static readonly string Root = findRoot();
		private static Dictionary<FieldInfo, object> pristine;
		private readonly StringWriter output = new StringWriter();
		private readonly TextWriter console = Console.Out;
		public readonly QuizMaker.Player.Player Player;
		public readonly string DataDir;

		public Game(GameMode mode = GameMode.Single, string dataDir = null, string dataPath = null, int? port = null)
		{
			restoreStatics();
			Console.SetOut(output);
			Application.dataPath = dataPath ?? Root;
			DataDir = dataDir ?? Directory.CreateTempSubdirectory("quiz").FullName;
			Application.persistentDataPath = DataDir;
			Screen.width = 1080;
			Screen.height = 1920;
			Player = new QuizMaker.Player.Player();
			AppConfig.Instance.gameMode = mode;
			if (port != null)
				AppConfig.Instance.SetServerPort(port.ToString());
			Player.Start();
			Host.Frame(0.05f);
		}

		public string Log
		{
			get { return output.ToString(); }
		}

		/// <summary>
		/// Runs the commands as typed; "wait S" lets S seconds of game time pass.
		/// </summary>
		public string Run(params string[] commands)
		{
			string said = string.Empty;
			foreach (string command in commands)
			{
				float seconds = QuizMaker.Player.Player.WaitSeconds(command);
				if (seconds > 0)
					Wait(seconds);
				else
					said += Player.Execute(command);
			}
			return said;
		}

		public string Show()
		{
			return Player.Execute("show");
		}

		public void Wait(float seconds)
		{
			for (float t = 0; t < seconds - 0.001f; t += 0.05f)
				Host.Frame(0.05f);
		}

		/// <summary>
		/// Lets time pass until the scene shows the text, at most the given seconds.
		/// </summary>
		public string WaitFor(string text, float seconds = 10f)
		{
			for (float t = 0; t < seconds; t += 0.05f)
			{
				string screen = Show();
				if (screen.Contains(text))
					return screen;
				Host.Frame(0.05f);
			}
			throw new Xunit.Sdk.XunitException("not shown in " + seconds + " s: " + text + "\n" + Show() + "\n" + Log);
		}

		/// <summary>
		/// The text shown at the first line whose path ends with the given one.
		/// </summary>
		public string TextAt(string path)
		{
			Match m = Regex.Match(Show(), "^[^\\n]*" + Regex.Escape(path) + ": text \"([^\"]*)\"", RegexOptions.Multiline);
			return m.Success ? m.Groups[1].Value : null;
		}

		/// <summary>
		/// The first shown line whose path ends with the given one.
		/// </summary>
		public string LineAt(string path)
		{
			Match m = Regex.Match(Show(), "^[^\\n:]*" + Regex.Escape(path) + ": [^\\n]*", RegexOptions.Multiline);
			return m.Success ? m.Value : null;
		}

		public int Count(string text)
		{
			return Regex.Matches(Show(), Regex.Escape(text)).Count;
		}

		public void Dispose()
		{
			Host.Reset();
			Console.SetOut(console);
		}

		public static int FreePort()
		{
			System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// A copy of the game's data folders, for tests that write them.
		/// </summary>
		public static string CopyOfData()
		{
			string dir = Directory.CreateTempSubdirectory("quizdata").FullName;
			foreach (string file in Directory.GetFiles(Path.Combine(Root, "StreamingAssets"), "*", SearchOption.AllDirectories)
				.Concat(Directory.GetFiles(Path.Combine(Root, "Resources"), "*", SearchOption.AllDirectories)))
			{
				string target = Path.Combine(dir, Path.GetRelativePath(Root, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			return dir;
		}

		private static string findRoot()
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "QuizMaker.slnx")))
				dir = Path.GetDirectoryName(dir);
			return dir;
		}

		private static void restoreStatics()
		{
			if (pristine == null)
			{
				pristine = new Dictionary<FieldInfo, object>();
				foreach (Assembly assembly in new[] { typeof(AppConfig).Assembly, typeof(UnityEngine.Advertisements.Advertisement).Assembly, typeof(Facebook.Unity.FB).Assembly })
				{
					foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.Contains('<')))
					{
						RuntimeHelpers.RunClassConstructor(type.TypeHandle);
						foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (!f.IsInitOnly && !f.IsLiteral)
								pristine[f] = f.GetValue(null);
						}
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> field in pristine)
				field.Key.SetValue(null, field.Value);
		}
	}
}
