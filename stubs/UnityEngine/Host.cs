// Stand-in of the Unity engine: the frame loop that the host program (the console player or a
// test) drives, coroutines and their yield instructions, Time and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Drives the engine: each Frame advances game time and runs Starts, timers, coroutines,
	/// pending scene loads and destroys. buildScene is the host's builder of a scene by name.
	/// </summary>
	public static class Host
	{
		public static Action<string> buildScene;

		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
		internal static string pendingScene;
		internal static int building;
		internal static int frameCount;

		public static string activeScene { get; private set; }

		public static IEnumerable<GameObject> rootObjects
		{
			get { return roots.Where(t => !t.destroyed).Select(t => t.gameObject).ToList(); }
		}

		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;

			runStarts();

			foreach (KeyValuePair<float, Action> timer in timers.Where(t => t.Key <= Time.time).ToList())
			{
				timers.Remove(timer);
				timer.Value();
			}

			foreach (Coroutine c in coroutines.ToList())
			{
				if (!c.done && c.ready(false))
					c.advance();
			}
			foreach (Coroutine c in coroutines.ToList())
			{
				if (!c.done && c.ready(true))
					c.advance();
			}
			coroutines.RemoveAll(c => c.done);

			if (pendingScene != null)
				loadScene();

			while (pendingDestroy.Count > 0)
			{
				List<Object> list = pendingDestroy.ToList();
				pendingDestroy.Clear();
				foreach (Object o in list)
					destroyNow(o);
			}
		}

		/// <summary>
		/// Destroys every object, kept ones too, and clears the frame state, sceneLoaded and the
		/// loaded PlayerPrefs, so that a test starts from nothing.
		/// </summary>
		public static void Reset()
		{
			foreach (Transform t in roots.ToList())
				destroyNow(t.gameObject);
			roots.Clear();
			coroutines.Clear();
			pendingStart.Clear();
			pendingDestroy.Clear();
			timers.Clear();
			pendingScene = null;
			activeScene = null;
			building = 0;
			frameCount = 0;
			Time.time = 0;
			Time.deltaTime = 0;
			SceneManager.clear();
			PlayerPrefs.clear();
		}

		/// <summary>
		/// Runs the action after that many seconds of game time.
		/// </summary>
		public static void After(float seconds, Action action)
		{
			timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
		}

		private static void runStarts()
		{
			while (true)
			{
				MonoBehaviour next = pendingStart.FirstOrDefault(mb => mb.awoken && mb.isActiveAndEnabled);
				if (next == null)
					break;
				pendingStart.Remove(next);
				object result = invoke(next, "Start");
				if (result is IEnumerator routine)
					next.StartCoroutine(routine);
			}
			pendingStart.RemoveAll(mb => mb.destroyed);
		}

		private static void loadScene()
		{
			string scene = pendingScene;
			pendingScene = null;
			foreach (Transform t in roots.ToList())
			{
				if (!t.gameObject.kept)
					destroyNow(t.gameObject);
			}
			List<Transform> before = roots.ToList();
			building++;
			try
			{
				buildScene(scene);
			}
			finally
			{
				building--;
			}
			foreach (Transform t in roots.Except(before).ToList())
				awakeTree(t.gameObject);
			activeScene = scene;
			SceneManager.raiseLoaded(scene);
		}

		internal static void awake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				invoke(mb, "Awake");
			}
		}

		internal static void awakeTree(GameObject go)
		{
			if (building > 0 || !go.activeInHierarchy)
				return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (go.activeInHierarchy && !mb.destroyed)
					awake(mb);
			}
			foreach (Transform child in go.transform.children.ToList())
				awakeTree(child.gameObject);
		}

		internal static void stopTree(GameObject go)
		{
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>())
				mb.StopAllCoroutines();
			foreach (Transform child in go.transform.children)
				stopTree(child.gameObject);
		}

		internal static void destroyNow(Object o)
		{
			if (o.destroyed)
				return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList())
					destroyNow(child.gameObject);
				foreach (Component c in go.components.Skip(1).ToList())
					destroyNow(c);
				go.transform.SetParent(null);
				roots.Remove(go.transform);
				go.transform.destroyed = true;
				go.destroyed = true;
			}
			else if (o is Transform t)
			{
				destroyNow(t.gameObject);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (mb.awoken)
						invoke(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
			{
				o.destroyed = true;
			}
		}

		/// <summary>
		/// Calls a message method found by name on the class or its bases, public or not; an
		/// exception is logged, as Unity does.
		/// </summary>
		internal static object invoke(MonoBehaviour mb, string methodName)
		{
			for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					try
					{
						return m.Invoke(mb, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException);
					}
					return null;
				}
			}
			return null;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly MonoBehaviour owner;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private object waitingFor;
		private int frame;
		private float since;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void advance()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
						stop();
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitingFor = top.Current;
				frame = Host.frameCount;
				since = Time.time;
				return;
			}
		}

		/// <summary>
		/// A request (WWW) is waited for where it is polled, so a frame never runs past it.
		/// </summary>
		internal bool ready(bool endOfFrame)
		{
			if (waitingFor is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (waitingFor is WaitForSeconds w)
				return Time.time >= since + w.seconds;
			if (waitingFor is WWW www)
			{
				www.wait();
				return true;
			}
			if (waitingFor is Coroutine c)
				return c.done;
			return Host.frameCount > frame;
		}

		internal void stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public static class SceneManager
	{
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>
		/// At the end of the frame every object not kept is destroyed, the host builds the named
		/// scene and sceneLoaded is raised.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			Host.pendingScene = sceneName;
		}

		internal static void raiseLoaded(string sceneName)
		{
			if (sceneLoaded == null)
				return;
			foreach (Events.UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
			{
				try
				{
					handler(new Scene { name = sceneName }, LoadSceneMode.Single);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void clear()
		{
			sceneLoaded = null;
		}
	}
}
