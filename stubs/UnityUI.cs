// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): buttons, texts, images,
// colour blocks and layout groups as plain values. Nothing is drawn; only the level grid is laid out.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}
}

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor;
		/// <summary>
		/// Both colours are white in this stub, while Unity's default block gives a light grey
		/// highlighted colour.
		/// </summary>
		public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white }; } }
		public static bool operator ==(ColorBlock a, ColorBlock b) { return a.normalColor == b.normalColor && a.highlightedColor == b.highlightedColor; }
		public static bool operator !=(ColorBlock a, ColorBlock b) { return !(a == b); }
		public override bool Equals(object o) { return o is ColorBlock c && this == c; }
		public override int GetHashCode() { return normalColor.GetHashCode(); }
	}

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool IsActive() { return isActiveAndEnabled; }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Selectable : Behaviour
	{
		public ColorBlock colors = ColorBlock.defaultColorBlock;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class LayoutGroup : Behaviour
	{
		public RectOffset padding = new RectOffset();
	}

	public class HorizontalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
		public int constraintCount = 2;

		// the level grid: constraintCount rows, filled column by column from the top left
		internal void layout()
		{
			int n = 0;
			foreach (Transform child in transform)
			{
				if (child.dying || !(child is RectTransform rt)) continue;
				int column = n / constraintCount, row = n % constraintCount;
				rt.sizeDelta = cellSize;
				rt.anchoredPosition = new Vector2(padding.left + column * (cellSize.x + spacing.x) + cellSize.x / 2,
					-(padding.top + row * (cellSize.y + spacing.y) + cellSize.y / 2));
				n++;
			}
		}
	}

	public class LayoutElement : Behaviour
	{
		public float minWidth;
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// This stub lays out at once, and only a GridLayoutGroup on this very rect, while Unity
		/// queues the rebuild for the next canvas update and also handles other layout components.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			GridLayoutGroup grid = rect.GetComponent<GridLayoutGroup>();
			if (grid) grid.layout();
		}
	}
}
