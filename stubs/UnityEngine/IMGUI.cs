// Stand-in for Unity's immediate-mode GUI and gizmos: nothing drawn; labels are recorded and a named button can answer pressed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}

	public class GUIContent
	{
		public string text = "";

		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public bool stretchWidth = true;
		public bool stretchHeight;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			normal = new GUIStyleState { textColor = other.normal.textColor };
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
		}

		/// <summary>
		/// Height is estimated rather than measured from a font as in Unity: each character counts
		/// as half the font size wide and a line as 1.2 times the size, with 13 used when fontSize
		/// is 0; 20 characters at size 13 in a width of 100 wrap to 2 lines, 31.2 high.
		/// </summary>
		public float CalcHeight(GUIContent content, float width)
		{
			int size = fontSize == 0 ? 13 : fontSize;
			if (size < 0) return 0f;
			float lineHeight = size * 1.2f;
			string text = content != null && content.text != null ? content.text : "";
			int lines = 0;
			foreach (string line in text.Split('\n'))
			{
				float lineWidth = line.Length * size * 0.5f;
				lines += wordWrap && width > 0f ? System.Math.Max(1, (int)System.Math.Ceiling(lineWidth / width)) : 1;
			}
			return lines * lineHeight;
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		public static List<string> shownLabels = new List<string>();
		public static string pressLabel;

		public static Color color = Color.white;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();

		/// <summary>Before a frame's repaint: its labels start anew, and a press that no button answered is gone.</summary>
		internal static void BeginRepaint()
		{
			shownLabels = new List<string>();
			pressLabel = null;
		}

		internal static void AddLabel(string text) { shownLabels.Add(text ?? ""); }

		internal static bool Pressed(string text)
		{
			text = text ?? "";
			shownLabels.Add("[" + text + "]");
			if (pressLabel == null || pressLabel != text) return false;
			pressLabel = null;
			return true;
		}

		public static void Label(Rect position, string text) { AddLabel(text); }
		public static void Label(Rect position, string text, GUIStyle style) { AddLabel(text); }

		/// <summary>
		/// Returns true only when pressLabel equals this button's text, never from a mouse click as
		/// in Unity, and a match clears the press.
		/// </summary>
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
	}

	public class GUILayoutOption { }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.AddLabel(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.AddLabel(text); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
