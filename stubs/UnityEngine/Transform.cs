// Stand-in of the Unity engine: the transform hierarchy with sibling order, RectTransform's
// anchors, size and offsets, Canvas and CanvasGroup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[NonSerialized]
		private Transform parentTransform;
		[NonSerialized]
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// A plain field here, not tied to the parent chain, unlike Unity, where position is the
		/// world position derived from the hierarchy.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform newParent)
		{
			// Only the child lists change and no local values are adjusted, unlike Unity's
			// SetParent, which by default keeps the world position.
			siblings.Remove(this);
			parentTransform = newParent;
			if (!destroyed)
				siblings.Add(this);
		}

		private List<Transform> siblings
		{
			get { return parentTransform != null ? parentTransform.children : Host.roots; }
		}

		/// <summary>
		/// Finds a direct child by name.
		/// </summary>
		public Transform FindChild(string childName)
		{
			return children.Find(c => !c.destroyed && c.name == childName);
		}

		public int GetSiblingIndex()
		{
			return siblings.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> list = siblings;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}
	}

	/// <summary>
	/// The rect is the parent's size (the screen's for a root) times the anchors' span, plus
	/// sizeDelta; offsets follow Unity's formulas.
	/// </summary>
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchoredPosition;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Rect rect
		{
			get
			{
				RectTransform p = parent as RectTransform;
				Vector2 parentSize = p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
				float w = parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
				float h = parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
	}

	public class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float groupAlpha = 1f;
		public bool interactable = true;

		public float alpha
		{
			get { return groupAlpha; }
			set { groupAlpha = Mathf.Clamp01(value); }
		}
	}
}
