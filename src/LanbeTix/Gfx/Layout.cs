/*
 * Turns layout text into a tree of views rooted at an AbsoluteLayout, then attaches UVs and
 * animation timelines by walking that tree. LoadFromBytes must run first: the other members do
 * nothing, or return null or false, while Root is null. Each line's leading tabs give its depth,
 * Tokenize splits the rest, CreateView and SetItem build the view, and a stack of the open layout
 * at each depth picks its parent. Any malformed line throws a FormatException carrying its line
 * number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using LandeLor.Game.Menu;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// レイアウト: レイアウトデータから作るビューの木
	///
	/// レイアウトデータ (UTF-8 テキスト、1 行 1 ビュー、# 以降はコメント):
	///   &lt;タブ x 深さ&gt;&lt;種類&gt; &lt;ID&gt; [&lt;項目&gt;=&lt;値&gt; ...]
	/// 最初の行がルート (深さ 0、種類 abs)、以降は行頭のタブの数で親子を表す (親は直前の 1 段浅い abs / scroll)。
	/// 種類: abs (AbsoluteLayout)、img (ImageView)、btn (ImageButton)、text (TextView)、scroll (ScrollView)。
	/// 項目: exid (拡張 ID、省略時は ID)、x y (位置)、w h (大きさ)、sx sy (拡大率)、r (回転、度)、
	///   col (色 RRGGBB か RRGGBBAA)、v (表示 0/1)、uv (img / btn の UV 名)、uvtouch (btn の押下時の UV 名)、
	///   text (文字列、空白を含むときは "..." で囲む)、size (文字の大きさ)、cw ch (scroll の中身の大きさ)。
	/// </summary>
	public class Layout
	{
		public Layout() : this(false)
		{
		}

		/// <param name="isSubLayout">他のレイアウトに貼り込むレイアウトか (LayoutUGUIRuntime はルートも子オブジェクトとして作る)</param>
		public Layout(bool isSubLayout)
		{
			IsSubLayout = isSubLayout;
		}

		/// <summary>他のレイアウトに貼り込むレイアウトか</summary>
		public bool IsSubLayout { get; private set; }

		/// <summary>ルート</summary>
		public AbsoluteLayout Root { get; private set; }

		/// <summary>文字の設定</summary>
		public FontInfo fontInfo { get; set; }

		/// <summary>
		/// レイアウトデータの読み込み
		/// </summary>
		public void LoadFromBytes(byte[] bytes)
		{
			// Replaces Root outright, so SettingTexture and SettingAnimation must run again for
			// the new tree.
			Root = Parse(Encoding.UTF8.GetString(bytes));
		}

		/// <summary>
		/// 画像ビューの UV を UV リストから引いて設定
		/// </summary>
		public void SettingTexture(TexUVListManager uvMan)
		{
			if (Root != null) {
				SettingTexture(Root, uvMan);
			}
		}

		/// <summary>
		/// ビューにアニメーションのタイムラインを設定 (拡張 ID で対応付ける)
		/// </summary>
		public void SettingAnimation(LayoutAnimation anim)
		{
			if (Root != null) {
				SettingAnimation(Root, anim);
			}
		}

		public ViewBase FindViewById(string id)
		{
			return Root == null ? null : Root.FindViewById(id);
		}

		public ViewBase FindViewByExId(string exId)
		{
			return Root == null ? null : Root.FindViewByExId(exId);
		}

		public bool IsPlayingAll()
		{
			return Root != null && Root.IsPlayingAll();
		}

		public void StartAllAnimGoStop(string go, string stop = null)
		{
			if (Root != null) {
				Root.StartAllAnimGoStop(go, stop);
			}
		}

		public void StartAllAnimIn()
		{
			if (Root != null) {
				Root.StartAllAnimIn();
			}
		}

		public void StartAllAnimLoop(string start, string end = null)
		{
			if (Root != null) {
				Root.StartAllAnimLoop(start, end);
			}
		}

		/// <summary>
		/// アニメーションを進める
		/// </summary>
		public void Update(float deltaTime)
		{
			if (Root != null) {
				Root.Tick(deltaTime);
			}
		}

		private static void SettingTexture(ViewBase view, TexUVListManager uvMan)
		{
			// A button is also an ImageView, so it gets its normal UV in the next check too;
			// without a uvtouch item, a null name goes to GetUVData.
			var button = view as ImageButton;
			if (button != null) {
				button.TouchUVData = uvMan.GetUVData(button.TouchUVName);
			}
			var image = view as ImageView;
			if (image != null) {
				image.UVData = uvMan.GetUVData(image.UVName);
			}
			var layout = view as AbsoluteLayout;
			if (layout != null) {
				for (int i = 0; i < layout.viewCount; ++i) {
					SettingTexture(layout[i], uvMan);
				}
			}
		}

		private static void SettingAnimation(ViewBase view, LayoutAnimation anim)
		{
			// Matched on ExId, not Id; a view with no timeline in anim keeps the one it had.
			var timeline = anim.GetTimeline(view.ExId);
			if (timeline != null) {
				view.FrameAnimation.Timeline = timeline;
			}
			var layout = view as AbsoluteLayout;
			if (layout != null) {
				for (int i = 0; i < layout.viewCount; ++i) {
					SettingAnimation(layout[i], anim);
				}
			}
		}

		//------------------------------------------------------------------
		// レイアウトデータの解析
		//------------------------------------------------------------------

		private static AbsoluteLayout Parse(string text)
		{
			AbsoluteLayout root = null;
			var stack = new List<AbsoluteLayout>();
			int lineNo = 0;
			// Splitting on LF and trimming CR accepts both line endings; blank and comment lines
			// still count, so reported numbers match the text.
			foreach (var rawLine in text.Split('\n')) {
				lineNo++;
				string line = rawLine.TrimEnd('\r');
				int depth = 0;
				// Only tabs count; a space-indented child line stays at depth 0 and fails the
				// depth check.
				while (depth < line.Length && line[depth] == '\t') {
					depth++;
				}
				var tokens = Tokenize(line.Substring(depth), lineNo);
				if (tokens.Count == 0) {
					continue;
				}
				if (tokens.Count < 2) {
					throw Error(lineNo, "type and id needed");
				}

				var view = CreateView(tokens[0], lineNo);
				view.Id = tokens[1];
				// An exid item later on the line overwrites this default.
				view.ExId = tokens[1];
				for (int i = 2; i < tokens.Count; ++i) {
					int eq = tokens[i].IndexOf('=');
					if (eq <= 0) {
						throw Error(lineNo, "item=value expected: " + tokens[i]);
					}
					SetItem(view, tokens[i].Substring(0, eq), tokens[i].Substring(eq + 1), lineNo);
				}
				// Runs after all items, so the animation base is the view's final parsed
				// transform.
				view.viewAnimation.SetBase(view.TransformData);

				// The first real line seeds stack[0]; any later depth-0 line fails the depth
				// check, so there is one root.
				if (root == null) {
					root = view as AbsoluteLayout;
					if (depth != 0 || root == null) {
						throw Error(lineNo, "the first view must be an abs at depth 0");
					}
					stack.Add(root);
					continue;
				}
				// stack[d] is the view opened at depth d, so a line may go at most one level
				// deeper than the previous one. Example: after depths 0, 1, 2 the stack holds 3
				// entries; a depth-1 line trims it to 1 and attaches to the root, while depth 4
				// throws.
				if (depth < 1 || depth > stack.Count) {
					throw Error(lineNo, "bad depth");
				}
				stack.RemoveRange(depth, stack.Count - depth);
				// A null slot means the view one level up is not an AbsoluteLayout and cannot take
				// children.
				if (stack[depth - 1] == null) {
					throw Error(lineNo, "parent is not an abs");
				}
				stack[depth - 1].AddView(view);
				// Non-layout views push null, keeping the stack length at depth + 1 and rejecting
				// any child put under them.
				stack.Add(view as AbsoluteLayout);
			}
			if (root == null) {
				throw new FormatException("layout: no view");
			}
			return root;
		}

		private static ViewBase CreateView(string type, int lineNo)
		{
			switch (type) {
			case "abs":
				return new AbsoluteLayout();
			case "img":
				return new ImageView();
			case "btn":
				return new ImageButton();
			case "text":
				return new TextView();
			case "scroll":
				return new ScrollView();
			}
			throw Error(lineNo, "unknown type " + type);
		}

		private static void SetItem(ViewBase view, string item, string value, int lineNo)
		{
			switch (item) {
			case "exid":
				view.ExId = value;
				return;
			case "x":
				view.X = ParseFloat(value, lineNo);
				return;
			case "y":
				view.Y = ParseFloat(value, lineNo);
				return;
			case "w":
				view.Width = ParseFloat(value, lineNo);
				return;
			case "h":
				view.Height = ParseFloat(value, lineNo);
				return;
			case "sx":
				view.ScaleX = ParseFloat(value, lineNo);
				return;
			case "sy":
				view.ScaleY = ParseFloat(value, lineNo);
				return;
			case "r":
				view.TransformData.Rot = ParseFloat(value, lineNo);
				return;
			case "col":
				view.TransformData.Col = ParseColor(value, lineNo);
				return;
			case "v":
				// Any value above 0.5 shows the view: 1 shows it, 0 hides it.
				view.enabled = ParseFloat(value, lineNo) > 0.5f;
				return;
			}

			// Items past this point are accepted only by the view types that use them; anything
			// else throws. ImageButton is also an ImageView, so uv works on btn.
			var image = view as ImageView;
			var button = view as ImageButton;
			var textView = view as TextView;
			var scroll = view as ScrollView;
			if (image != null && item == "uv") {
				image.UVName = value;
			} else if (button != null && item == "uvtouch") {
				button.TouchUVName = value;
			} else if (textView != null && item == "text") {
				textView.Text = value;
			} else if (textView != null && item == "size") {
				// Truncated toward zero: size=12.7 gives 12.
				textView.FontSize = (int)ParseFloat(value, lineNo);
			} else if (scroll != null && item == "cw") {
				scroll.ContentWidth = ParseFloat(value, lineNo);
			} else if (scroll != null && item == "ch") {
				scroll.ContentHeight = ParseFloat(value, lineNo);
			} else {
				throw Error(lineNo, "unknown item " + item);
			}
		}

		/// <summary>
		/// 空白区切り ("..." は 1 語、# 以降はコメント)
		/// </summary>
		private static List<string> Tokenize(string line, int lineNo)
		{
			var tokens = new List<string>();
			var sb = new StringBuilder();
			bool quoted = false;
			bool any = false;
			// A quote only switches quoted mode and is dropped, so a"b c"d yields the single token
			// ab cd; inside quotes, '#' and spaces are kept. The any flag lets a pair of quotes
			// with nothing between them become an empty token.
			foreach (char c in line) {
				if (quoted) {
					if (c == '"') {
						quoted = false;
					} else {
						sb.Append(c);
					}
				} else if (c == '"') {
					quoted = true;
					any = true;
				} else if (c == '#') {
					break;
				} else if (c == ' ' || c == '\t') {
					if (any) {
						tokens.Add(sb.ToString());
						sb.Length = 0;
						any = false;
					}
				} else {
					sb.Append(c);
					any = true;
				}
			}
			if (quoted) {
				throw Error(lineNo, "unclosed quote");
			}
			if (any) {
				tokens.Add(sb.ToString());
			}
			return tokens;
		}

		private static float ParseFloat(string s, int lineNo)
		{
			float v;
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
				throw Error(lineNo, "bad number " + s);
			}
			return v;
		}

		private static Color ParseColor(string s, int lineNo)
		{
			uint v;
			// Only six or eight hex digits pass; HexNumber rejects a 0x prefix or a sign.
			if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) {
				throw Error(lineNo, "bad colour " + s);
			}
			if (s.Length == 6) {
				// Six digits get an opaque alpha byte: FF8000 becomes FF8000FF, giving (1, 0.502,
				// 0, 1).
				v = (v << 8) | 0xff;
			}
			return new Color((v >> 24) / 255f, ((v >> 16) & 0xff) / 255f, ((v >> 8) & 0xff) / 255f, (v & 0xff) / 255f);
		}

		private static FormatException Error(int lineNo, string message)
		{
			return new FormatException("layout line " + lineNo + ": " + message);
		}
	}
}
