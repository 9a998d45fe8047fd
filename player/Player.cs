using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuizMaker.Player
{
	/// <summary>
	/// The user's side of the console player: builds the scenes through Host.buildScene and runs
	/// one typed command at a time (show, type, click, toggle, scroll, wait, quit).
	/// </summary>
	public class Player
	{
		public bool QuitRequested { get; private set; }

		public Player()
		{
			Host.Reset();
			Host.buildScene = Scenes.Build;
			Application.quitting += () => QuitRequested = true;
		}

		public void Start()
		{
			SceneManager.LoadScene(AppStateMachine.State._LoadGeneralData.ToString());
		}

		/// <summary>
		/// The seconds of a wait command, 0 for any other command.
		/// </summary>
		public static float WaitSeconds(string command)
		{
			string[] words = command.Trim().Split(' ');
			if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
				return seconds;
			return 0f;
		}

		/// <summary>
		/// Runs one command and answers what it prints.
		/// </summary>
		public string Execute(string command)
		{
			string[] words = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return string.Empty;
			switch (words[0])
			{
				case "show":
					return show();
				case "quit":
					QuitRequested = true;
					return string.Empty;
				case "wait":
					return string.Empty;
			}
			if (words.Length < 2)
				return "usage: show | type PATH TEXT | click PATH | toggle PATH | scroll PATH X Y | wait SECONDS | quit\n";
			GameObject target = Find(words[1]);
			if (target == null)
				return "no active object at " + words[1] + "\n";
			switch (words[0])
			{
				case "type":
					InputField field = target.GetComponent<InputField>();
					if (field == null)
						return "no input field at " + words[1] + "\n";
					field.text = words.Length > 2 ? words[2] : string.Empty;
					return string.Empty;
				case "click":
					Button button = target.GetComponent<Button>();
					if (button == null)
						return "no button at " + words[1] + "\n";
					if (!button.IsInteractable())
						return "button " + words[1] + " is not interactable\n";
					button.onClick.Invoke();
					return string.Empty;
				case "toggle":
					Toggle toggle = target.GetComponent<Toggle>();
					if (toggle == null)
						return "no toggle at " + words[1] + "\n";
					toggle.isOn = !toggle.isOn;
					return string.Empty;
				case "scroll":
					ScrollRect scroll = target.GetComponent<ScrollRect>();
					string[] xy = words.Length > 2 ? words[2].Split(' ') : new string[0];
					if (scroll == null || xy.Length != 2)
						return "usage: scroll PATH X Y, at a scroll view\n";
					scroll.normalizedPosition = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					return string.Empty;
			}
			return "unknown command " + words[0] + "\n";
		}

		/// <summary>
		/// PATH is names joined by '/'; any trailing part of an object's path picks the first
		/// active match, and a last part NAME[N] picks the N-th.
		/// </summary>
		public static GameObject Find(string path)
		{
			int index = 1;
			if (path.EndsWith("]") && path.LastIndexOf('[') > 0 && int.TryParse(path.Substring(path.LastIndexOf('[') + 1).TrimEnd(']'), out index))
				path = path.Substring(0, path.LastIndexOf('['));
			return activeObjects().Where(o => o.Key == path || o.Key.EndsWith("/" + path)).Select(o => o.Value).Skip(index - 1).FirstOrDefault();
		}

		private static IEnumerable<KeyValuePair<string, GameObject>> activeObjects()
		{
			Stack<KeyValuePair<string, GameObject>> stack = new Stack<KeyValuePair<string, GameObject>>();
			foreach (GameObject root in Host.rootObjects.Reverse())
				stack.Push(new KeyValuePair<string, GameObject>(root.name, root));
			while (stack.Count > 0)
			{
				KeyValuePair<string, GameObject> item = stack.Pop();
				if (!item.Value.activeSelf)
					continue;
				yield return item;
				Transform t = item.Value.transform;
				for (int i = t.childCount - 1; i >= 0; i--)
					stack.Push(new KeyValuePair<string, GameObject>(item.Key + "/" + t.GetChild(i).name, t.GetChild(i).gameObject));
			}
		}

		private static string show()
		{
			StringBuilder text = new StringBuilder();
			text.AppendLine("scene " + Host.activeScene);
			foreach (KeyValuePair<string, GameObject> item in activeObjects())
			{
				List<string> parts = describe(item.Value);
				if (parts.Count > 0)
					text.AppendLine(item.Key + ": " + string.Join(", ", parts));
			}
			return text.ToString();
		}

		private static List<string> describe(GameObject go)
		{
			List<string> parts = new List<string>();
			foreach (Component c in new Component[] { go.GetComponent<Canvas>(), go.GetComponent<CanvasGroup>(), go.GetComponent<Image>(),
				go.GetComponent<Text>(), go.GetComponent<InputField>(), go.GetComponent<Toggle>(), go.GetComponent<Button>(),
				go.GetComponent<ScrollRect>(), go.GetComponent<HorizontalLayoutGroup>(), go.GetComponent<GridLayoutGroup>(),
				go.GetComponent<LayoutElement>(), go.GetComponent<Animator>() })
			{
				string part = describe(c);
				if (!string.IsNullOrEmpty(part))
					parts.Add(part);
			}
			return parts;
		}

		private static string describe(Component c)
		{
			switch (c)
			{
				case Canvas canvas when canvas.renderMode == RenderMode.WorldSpace:
					return string.Format(CultureInfo.InvariantCulture, "world canvas {0:0.#}x{1:0.#}", ((RectTransform)canvas.transform).rect.width, ((RectTransform)canvas.transform).rect.height);
				case CanvasGroup group:
					return string.Format(CultureInfo.InvariantCulture, "alpha {0:0.##}", group.alpha) + (group.interactable ? "" : " not interactable");
				case Image image:
					return "image " + (image.sprite != null ? image.sprite.name : "none") + colorName(image.color);
				case Text label:
					return "text \"" + label.text + "\"";
				case InputField field:
					return "input \"" + field.text + "\"";
				case Toggle toggle:
					return "toggle " + (toggle.isOn ? "on" : "off");
				case Button button:
					return button.IsInteractable() ? "button" : "button not interactable";
				case ScrollRect scroll:
					return "scroll " + scroll.normalizedPosition;
				case HorizontalLayoutGroup row:
					return string.Format(CultureInfo.InvariantCulture, "spacing {0:0.#}", row.spacing);
				case GridLayoutGroup grid:
					return "spacing " + grid.spacing + " cell " + grid.cellSize;
				case LayoutElement element when element.preferredWidth >= 0:
					return string.Format(CultureInfo.InvariantCulture, "preferred width {0:0.#}", element.preferredWidth);
				case Animator animator when animator.parameters.Count > 0:
					return "animator " + string.Join(" ", animator.parameters.Select(p => p.Key + "=" + p.Value));
			}
			return null;
		}

		private static string colorName(Color color)
		{
			if (color.ToString() == Color.white.ToString())
				return string.Empty;
			if (color.ToString() == Color.green.ToString())
				return " green";
			if (color.ToString() == Color.red.ToString())
				return " red";
			if (color.a == 0f)
				return " clear";
			return " " + color;
		}
	}
}
