// Stand-in of the Unity engine for building and running the QuizMaker scripts outside Unity:
// Object, GameObject, Component, MonoBehaviour and ScriptableObject, with Unity's message rules
// (Awake, Start, OnDestroy found by name) and Instantiate's copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// As in Unity, a destroyed object compares equal to null and is false in a condition.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if ((object)obj != null)
				Host.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// A child object marks its topmost ancestor kept; Unity acts only on root objects and
			// warns for others.
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			Transform root = go.transform;
			while (root.parent != null)
				root = root.parent;
			root.gameObject.kept = true;
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			Host.building++;
			GameObject copy;
			try
			{
				copy = cloneTree(source, parent, copies);
				foreach (KeyValuePair<Object, Object> pair in copies)
				{
					if (pair.Key is Component)
						copyFields(pair.Key, pair.Value, copies);
				}
			}
			finally
			{
				Host.building--;
			}
			copy.name = source.name + "(Clone)";
			Host.awakeTree(copy);
			return (T)copies[original];
		}

		private static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			copy.transform.SetParent(parent);
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			foreach (Component c in source.components.Skip(1))
			{
				if (!c.destroyed)
					copies[c] = copy.AddComponent(c.GetType());
			}
			foreach (Transform child in source.transform.children.ToList())
				cloneTree(child.gameObject, copy.transform, copies);
			return copy;
		}

		/// <summary>
		/// Copies the fields Unity serializes (public or [SerializeField]); references inside the
		/// copied hierarchy point at the copies, events start empty and delegates are not copied.
		/// </summary>
		private static void copyFields(Object source, Object target, Dictionary<Object, Object> copies)
		{
			if (source is Behaviour behaviour)
				((Behaviour)target).enabled = behaviour.enabled;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (isSerialized(f))
						f.SetValue(target, mapValue(f.GetValue(source), copies));
				}
			}
		}

		internal static bool isSerialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.Attributes.HasFlag(FieldAttributes.NotSerialized)
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		private static object mapValue(object value, Dictionary<Object, Object> copies)
		{
			if (value is Object o)
				return copies.TryGetValue(o, out Object copy) ? copy : o;
			// Unity's copy keeps the listeners set in the inspector; here a new instance of the
			// event type replaces them.
			if (value is Events.UnityEventBase)
				return Activator.CreateInstance(value.GetType());
			if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array mapped = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					mapped.SetValue(mapValue(array.GetValue(i), copies), i);
				return mapped;
			}
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool kept;

		/// <summary>
		/// Every object gets a RectTransform, and starts as a root of the scene.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			// Unity gives a plain Transform here, and a RectTransform only to UI objects.
			RectTransform rt = new RectTransform();
			rt.gameObject = this;
			components.Add(rt);
			Host.roots.Add(rt);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			// Only Awake is sent; OnEnable, which Unity sends after Awake on an active object, is
			// not sent anywhere here, nor OnDisable when SetActive turns an object off.
			if (c is MonoBehaviour mb)
			{
				Host.pendingStart.Add(mb);
				if (Host.building == 0 && activeInHierarchy)
					Host.awake(mb);
			}
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T found)
					return found;
			}
			return null;
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
				Host.awakeTree(this);
			else if (was && !activeInHierarchy)
				Host.stopTree(this);
		}

		/// <summary>
		/// Calls the named method, public or not, on every MonoBehaviour of this object.
		/// </summary>
		public void SendMessage(string methodName)
		{
			// With no receiver nothing happens, whereas Unity by default logs an error.
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
				Host.invoke(mb, methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;

		public bool isActiveAndEnabled
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// Runs the routine up to its first yield at once, as Unity does; refused on an inactive
		/// object.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", name));
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			Host.coroutines.Add(c);
			c.advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
				c.stop();
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			// The instance gets no Awake or OnEnable, which Unity's CreateInstance sends.
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute
	{
	}
}

namespace UnityEngine.Networking
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.EventSystems
{
	internal static class NamespaceMarker
	{
	}
}
