// Stand-in of the Unity engine's UI and events: Text, Image, Button, InputField, Toggle,
// ScrollRect, the layout groups, UnityEvent; and Animator (parameters and the host's placeholder
// clips), AudioClip and AudioSource (logged: no sound device here), ParticleSystem.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		protected static void call(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction c in calls.ToArray())
				call(() => c());
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> c in calls.ToArray())
				call(() => c(arg0));
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>
		/// False when the button or a CanvasGroup above it is not interactable.
		/// </summary>
		public bool IsInteractable()
		{
			// Every ancestor's CanvasGroup is checked with no stop at ignoreParentGroups, unlike
			// Unity, where a group with that flag ends the search upward.
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable)
					return false;
			}
			return interactable;
		}
	}

	public class InputField : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Toggle : MonoBehaviour
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		private bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>
		/// Setting a new value raises onValueChanged.
		/// </summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn != value)
				{
					m_IsOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		[SerializeField]
		private Vector2 position = Vector2.one;

		public Vector2 normalizedPosition
		{
			get { return position; }
			set
			{
				position = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class HorizontalLayoutGroup : MonoBehaviour
	{
		public float spacing;
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 spacing;
		public Vector2 cellSize = new Vector2(100f, 100f);
	}

	public class LayoutElement : MonoBehaviour
	{
		public float preferredWidth = -1f;
	}
}

namespace UnityEngine
{
	/// <summary>
	/// Keeps its parameters; the host may give it placeholder clips: when a parameter is set to a
	/// value, after some seconds a message is sent to the object, if it is still active.
	/// </summary>
	public class Animator : Behaviour
	{
		private class Clip
		{
			public string parameter;
			public object value;
			public float seconds;
			public string message;
		}

		[NonSerialized]
		private Dictionary<string, object> values;
		[SerializeField]
		private List<Clip> clips = new List<Clip>();

		public IDictionary<string, object> parameters
		{
			get { return values ?? (values = new Dictionary<string, object>()); }
		}

		public void AddClip(string parameter, object value, float seconds, string message)
		{
			clips.Add(new Clip { parameter = parameter, value = value, seconds = seconds, message = message });
		}

		public void SetBool(string name, bool value) { set(name, value); }
		public void SetInteger(string name, int value) { set(name, value); }
		/// <summary>
		/// The trigger stays true once set, unlike Unity, which resets a trigger when a transition
		/// consumes it.
		/// </summary>
		public void SetTrigger(string name) { set(name, true); }

		public bool GetBool(string name)
		{
			return parameters.TryGetValue(name, out object value) && value is bool b && b;
		}

		private void set(string name, object value)
		{
			// Any name is stored, unlike Unity, which warns when the controller has no parameter
			// of that name.
			parameters[name] = value;
			foreach (Clip clip in clips)
			{
				if (clip.parameter == name && Equals(clip.value, value))
				{
					Host.After(clip.seconds, () =>
					{
						if (!destroyed && gameObject.activeInHierarchy)
							gameObject.SendMessage(clip.message);
					});
				}
			}
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// Channels and stream are ignored and no sample data is kept; only the name and length
			// are set.
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;

		public void Play()
		{
			Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[sound] {0} at volume {1}", clip.name, volume));
		}
	}

	public class ParticleSystem : Component
	{
	}
}
