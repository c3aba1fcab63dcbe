// Stand-in for UnityEngine.GUI, GUILayout and GUILayoutOption (Unity engine): the immediate-mode GUI draws nothing;
// its calls return what the user's input gives. A host queues that input (GUI.QueueClick at a point or on a
// control's text, GUI.QueueText for a text field by its text or its number); it holds for the frame it was queued in
// and the next, and the first control it fits takes it. With no input, buttons return false, toggles, sliders and text
// fields return the value they were given. The texts shown this frame are kept in GUI.shownTexts, the text fields' in
// GUI.shownFields. GUILayout places its controls
// with a simple layout so that clicks at a point reach them too.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Immediate-mode controls placed by rects (GUI coordinates: pixels from the top left).</summary>
	public static class GUI
	{
		/// <summary>Draws the controls of a window.</summary>
		public delegate void WindowFunction(int id);

		/// <summary>Input queued by a host.</summary>
		sealed class Pending
		{
			internal bool m_isText;
			internal Vector2? m_point;
			internal string m_label;
			internal string m_newText;
			internal int m_fieldIndex = -1;
			internal int m_frame;
		}

		static GUISkin s_skin;
		static readonly List<Pending> s_pending = new List<Pending>();
		static readonly Stack<Vector2> s_offsets = new Stack<Vector2>();
		static Vector2 s_offset;
		static readonly List<string> s_shown = new List<string>();
		static readonly List<string> s_shownFields = new List<string>();
		static int s_shownFrame = -1;

		/// <summary>The styles the controls use when given none.</summary>
		public static GUISkin skin
		{
			get
			{
				if (s_skin == null)
				{
					s_skin = ScriptableObject.CreateInstance<GUISkin>();
				}
				return s_skin;
			}
			set { s_skin = value; }
		}

		// ---- host input ----

		/// <summary>Host: a click (tap) at a point in GUI coordinates, taken by the first control whose rect holds it.</summary>
		public static void QueueClick(Vector2 position)
		{
			Queue(new Pending { m_point = position });
		}

		/// <summary>Host: a click on the first button or toggle showing this text (GUILayout controls too).</summary>
		public static void QueueClick(string text)
		{
			Queue(new Pending { m_label = text ?? "" });
		}

		/// <summary>Host: typing into the first text field showing currentText (null: the next text field), leaving newText.</summary>
		public static void QueueText(string currentText, string newText)
		{
			Queue(new Pending { m_isText = true, m_label = currentText, m_newText = newText ?? "" });
		}

		/// <summary>Host: typing into the text field of that number (from 0, in the order they are drawn in a frame), leaving newText.</summary>
		public static void QueueText(int fieldIndex, string newText)
		{
			Queue(new Pending { m_isText = true, m_fieldIndex = fieldIndex, m_newText = newText ?? "" });
		}

		/// <summary>The texts of the text fields shown in the current frame, in the order they are drawn.</summary>
		public static IList<string> shownFields
		{
			get
			{
				Show(null);
				return s_shownFields.AsReadOnly();
			}
		}

		/// <summary>The texts of the labels, boxes, buttons and fields shown in the current frame.</summary>
		public static IList<string> shownTexts
		{
			get
			{
				Show(null);
				return s_shown.AsReadOnly();
			}
		}

		static void Queue(Pending p)
		{
			p.m_frame = Time.frameCount;
			s_pending.Add(p);
		}

		static void Prune()
		{
			s_pending.RemoveAll(p => Time.frameCount > p.m_frame + 1);
		}

		internal static void Show(string text)
		{
			if (s_shownFrame != Time.frameCount)
			{
				s_shownFrame = Time.frameCount;
				s_shown.Clear();
				s_shownFields.Clear();
			}
			if (!string.IsNullOrEmpty(text))
			{
				s_shown.Add(text);
			}
		}

		static bool Holds(Rect? rect, Vector2 point)
		{
			if (!rect.HasValue)
			{
				return false;
			}
			Rect r = rect.Value;
			// Groups and scroll views don't clip here, so a control outside their rect still takes
			// clicks, unlike Unity, which clips controls to the group.
			return new Rect(r.x + s_offset.x, r.y + s_offset.y, r.width, r.height).Contains(point);
		}

		/// <summary>Takes a queued click for a control at rect (null: laid out, no rect) showing text; the click point if one.</summary>
		internal static bool TakeClick(Rect? rect, string text, out Vector2 point)
		{
			Prune();
			point = Vector2.zero;
			foreach (Pending p in s_pending)
			{
				if (p.m_isText)
				{
					continue;
				}
				bool hit = p.m_point.HasValue ? Holds(rect, p.m_point.Value) : p.m_label == (text ?? "");
				if (hit)
				{
					s_pending.Remove(p);
					if (p.m_point.HasValue && rect.HasValue)
					{
						point = p.m_point.Value - s_offset;
					}
					return true;
				}
			}
			return false;
		}

		internal static bool TakeClick(Rect? rect, string text)
		{
			return TakeClick(rect, text, out _);
		}

		/// <summary>The text a field shows after the queued typing meant for it (text itself if none), cut to maxLength.</summary>
		internal static string TakeText(string text, int maxLength)
		{
			Prune();
			Show(null);
			int index = s_shownFields.Count;
			text = text ?? "";
			foreach (Pending p in s_pending)
			{
				if (p.m_isText && (p.m_fieldIndex >= 0 ? p.m_fieldIndex == index : p.m_label == null || p.m_label == text))
				{
					s_pending.Remove(p);
					text = p.m_newText;
					break;
				}
			}
			if (maxLength >= 0 && text.Length > maxLength)
			{
				text = text.Substring(0, maxLength);
			}
			Show(text);
			s_shownFields.Add(text);
			return text;
		}

		static string TextOf(GUIContent content)
		{
			return content != null ? content.text : "";
		}

		static string TextOf(Texture image)
		{
			return image != null ? image.name : "";
		}

		// ---- buttons ----

		/// <summary>True when the user clicked the button this frame.</summary>
		public static bool Button(Rect position, string text)
		{
			Show(text);
			return TakeClick(position, text);
		}

		public static bool Button(Rect position, Texture image)
		{
			return Button(position, TextOf(image));
		}

		public static bool Button(Rect position, GUIContent content)
		{
			return Button(position, TextOf(content));
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Button(position, text);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return Button(position, TextOf(image));
		}

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			return Button(position, TextOf(content));
		}

		/// <summary>True while the user holds the button down (here: the frame a click reaches it).</summary>
		public static bool RepeatButton(Rect position, string text)
		{
			return Button(position, text);
		}

		public static bool RepeatButton(Rect position, Texture image)
		{
			return Button(position, TextOf(image));
		}

		public static bool RepeatButton(Rect position, GUIContent content)
		{
			return Button(position, TextOf(content));
		}

		public static bool RepeatButton(Rect position, string text, GUIStyle style)
		{
			return Button(position, text);
		}

		public static bool RepeatButton(Rect position, Texture image, GUIStyle style)
		{
			return Button(position, TextOf(image));
		}

		public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style)
		{
			return Button(position, TextOf(content));
		}

		/// <summary>The toggle's state: flipped when the user clicked it this frame.</summary>
		public static bool Toggle(Rect position, bool value, string text)
		{
			Show(text);
			return TakeClick(position, text) ? !value : value;
		}

		public static bool Toggle(Rect position, bool value, Texture image)
		{
			return Toggle(position, value, TextOf(image));
		}

		public static bool Toggle(Rect position, bool value, GUIContent content)
		{
			return Toggle(position, value, TextOf(content));
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			return Toggle(position, value, text);
		}

		public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style)
		{
			return Toggle(position, value, TextOf(image));
		}

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			return Toggle(position, value, TextOf(content));
		}

		/// <summary>The slider's value: where the user clicked along it this frame, else value.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2 point;
			if (TakeClick(position, null, out point) && position.width > 0f)
			{
				float t = Mathf.Clamp01((point.x - position.x) / position.width);
				return leftValue + (rightValue - leftValue) * t;
			}
			return value;
		}

		// ---- text ----

		/// <summary>Shows a text (nothing is drawn; the text is added to shownTexts).</summary>
		public static void Label(Rect position, string text)
		{
			Show(text);
		}

		public static void Label(Rect position, Texture image)
		{
			Show(TextOf(image));
		}

		public static void Label(Rect position, GUIContent content)
		{
			Show(TextOf(content));
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Show(text);
		}

		public static void Label(Rect position, Texture image, GUIStyle style)
		{
			Show(TextOf(image));
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Show(TextOf(content));
		}

		/// <summary>Shows a box with a text (added to shownTexts).</summary>
		public static void Box(Rect position, string text)
		{
			Show(text);
		}

		public static void Box(Rect position, Texture image)
		{
			Show(TextOf(image));
		}

		public static void Box(Rect position, GUIContent content)
		{
			Show(TextOf(content));
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
			Show(text);
		}

		public static void Box(Rect position, Texture image, GUIStyle style)
		{
			Show(TextOf(image));
		}

		public static void Box(Rect position, GUIContent content, GUIStyle style)
		{
			Show(TextOf(content));
		}

		/// <summary>The field's text after the user's typing this frame (text itself if none).</summary>
		public static string TextField(Rect position, string text)
		{
			return TakeText(text, -1);
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			return TakeText(text, maxLength);
		}

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			return TakeText(text, -1);
		}

		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			return TakeText(text, maxLength);
		}

		public static string TextArea(Rect position, string text)
		{
			return TakeText(text, -1);
		}

		// ---- groups, scroll views, windows ----

		static void PushOffset(Vector2 by)
		{
			s_offsets.Push(s_offset);
			s_offset += by;
		}

		static void PopOffset(string caller)
		{
			if (s_offsets.Count == 0)
			{
				Debug.LogError(caller + ": there is no group to end.");
				return;
			}
			s_offset = s_offsets.Pop();
		}

		/// <summary>Starts a group: the controls until EndGroup are placed relative to position.</summary>
		public static void BeginGroup(Rect position)
		{
			PushOffset(position.position);
		}

		public static void BeginGroup(Rect position, string text)
		{
			Show(text);
			PushOffset(position.position);
		}

		public static void BeginGroup(Rect position, Texture image)
		{
			BeginGroup(position, TextOf(image));
		}

		public static void BeginGroup(Rect position, GUIContent content)
		{
			BeginGroup(position, TextOf(content));
		}

		public static void BeginGroup(Rect position, GUIStyle style)
		{
			PushOffset(position.position);
		}

		public static void BeginGroup(Rect position, string text, GUIStyle style)
		{
			BeginGroup(position, text);
		}

		public static void BeginGroup(Rect position, Texture image, GUIStyle style)
		{
			BeginGroup(position, TextOf(image));
		}

		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style)
		{
			BeginGroup(position, TextOf(content));
		}

		public static void EndGroup()
		{
			PopOffset("GUI.EndGroup");
		}

		/// <summary>Starts a scroll view: the controls until EndScrollView are placed in viewRect, scrolled by scrollPosition.</summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			// Always returns the scroll position it was given, unlike Unity, which returns the
			// position after the user scrolls.
			PushOffset(position.position - scrollPosition);
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			return BeginScrollView(position, scrollPosition, viewRect);
		}

		public static void EndScrollView()
		{
			PopOffset("GUI.EndScrollView");
		}

		/// <summary>Shows a window: calls func(id) with the controls placed inside clientRect; returns the rect.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Show(text);
			PushOffset(clientRect.position);
			try
			{
				func(id);
			}
			finally
			{
				PopOffset("GUI.Window");
			}
			return clientRect;
		}
	}

	/// <summary>A layout setting of a GUILayout control.</summary>
	public sealed class GUILayoutOption
	{
		internal readonly float m_minWidth;

		internal GUILayoutOption(float minWidth)
		{
			m_minWidth = minWidth;
		}
	}

	/// <summary>
	/// Immediate-mode controls placed one after another from the top left, in rows between BeginHorizontal and
	/// EndHorizontal (each control 100 pixels wide or its MinWidth, 20 high, 4 apart; the layout starts over each
	/// frame). Clicks reach them by point or by text.
	/// </summary>
	public static class GUILayout
	{
		const float k_width = 100f;
		const float k_height = 20f;
		const float k_spacing = 4f;

		static Vector2 s_cursor;
		static float s_rowHeight;
		static int s_horizontal;
		static int s_frame = -1;

		/// <summary>The rect of the next control, moving the cursor past it.</summary>
		static Rect Place(GUILayoutOption[] options)
		{
			StartFrame();
			float width = k_width;
			if (options != null)
			{
				foreach (GUILayoutOption o in options)
				{
					if (o != null)
					{
						width = Mathf.Max(width, o.m_minWidth);
					}
				}
			}
			Rect r = new Rect(s_cursor.x, s_cursor.y, width, k_height);
			Advance(width, k_height);
			return r;
		}

		static void Advance(float width, float height)
		{
			if (s_horizontal > 0)
			{
				s_cursor.x += width + k_spacing;
				s_rowHeight = Mathf.Max(s_rowHeight, height);
			}
			else
			{
				s_cursor.y += height + k_spacing;
			}
		}

		static void StartFrame()
		{
			if (s_frame != Time.frameCount)
			{
				s_frame = Time.frameCount;
				s_cursor = Vector2.zero;
				s_rowHeight = 0f;
				s_horizontal = 0;
			}
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.Show(text);
			return GUI.TakeClick(Place(options), text);
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Place(options);
			GUI.Show(text);
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			Place(options);
			return GUI.TakeText(text, -1);
		}

		/// <summary>Starts a row of controls.</summary>
		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			StartFrame();
			if (s_horizontal == 0)
			{
				s_cursor.x = 0f;
				s_rowHeight = 0f;
			}
			s_horizontal++;
		}

		/// <summary>Ends the row: the next controls go below it.</summary>
		public static void EndHorizontal()
		{
			StartFrame();
			if (s_horizontal == 0)
			{
				Debug.LogError("GUILayout.EndHorizontal: BeginHorizontal must be called first.");
				return;
			}
			s_horizontal--;
			if (s_horizontal == 0)
			{
				s_cursor = new Vector2(0f, s_cursor.y + s_rowHeight + k_spacing);
				s_rowHeight = 0f;
			}
		}

		/// <summary>Leaves pixels of space before the next control.</summary>
		public static void Space(float pixels)
		{
			StartFrame();
			if (s_horizontal > 0)
			{
				s_cursor.x += pixels;
			}
			else
			{
				s_cursor.y += pixels;
			}
		}

		/// <summary>The control is at least minWidth pixels wide.</summary>
		public static GUILayoutOption MinWidth(float minWidth)
		{
			return new GUILayoutOption(minWidth);
		}
	}
}
