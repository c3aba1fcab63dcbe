/*
 * Parses animation text into one Timeline per view ExId and evaluates those timelines frame by
 * frame. A Timeline holds labels that split its frames into segments and, per item, a track of
 * keyframes sorted by frame; Evaluate interpolates between neighbouring keys. A view line opens a
 * Timeline that later label and key lines feed, and Layout.SettingAnimation fetches each view's
 * Timeline through GetTimeline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// レイアウトのフレームアニメーションデータ: ビュー (ExId) ごとのタイムライン
	///
	/// アニメデータ (UTF-8 テキスト、1 行 1 項目、空白区切り、# 以降はコメント):
	///   view &lt;ExId&gt; &lt;フレーム数&gt;           … 以降の label / key の対象ビュー
	///   label &lt;ラベル名&gt; &lt;フレーム&gt;          … ラベル (区間はそのフレームから次のラベルの手前まで)
	///   key &lt;フレーム&gt; &lt;項目&gt;=&lt;値&gt; ...      … キーフレーム
	/// 項目: mx my (位置からの移動量)、sx sy (拡大率)、r (回転、度)、cr cg cb ca (色 0..1)、v (表示 0/1)。
	/// v 以外はキーフレーム間を線形補間、v は直前のキーの値。1 つのファイルに複数の view を書ける。
	/// </summary>
	public class LayoutAnimation
	{
		/// <summary>
		/// 1 ビューのタイムライン
		/// </summary>
		public class Timeline
		{
			/// <summary>
			/// Labels keep file order and may repeat; GetLabelFrame returns the first match.
			/// </summary>
			private readonly List<KeyValuePair<string, int>> mLabels = new List<KeyValuePair<string, int>>();
			private readonly Dictionary<string, SortedList<int, float>> mTracks = new Dictionary<string, SortedList<int, float>>();

			public Timeline(int frameCount)
			{
				this.frameCount = frameCount;
			}

			/// <summary>フレーム数</summary>
			public int frameCount { get; private set; }

			/// <summary>ラベル (名前とフレーム)</summary>
			public IEnumerable<KeyValuePair<string, int>> Labels
			{
				get { return mLabels; }
			}

			/// <summary>
			/// ラベルのフレーム (ない場合は -1)
			/// </summary>
			public int GetLabelFrame(string label)
			{
				foreach (var pair in mLabels) {
					if (pair.Key == label) {
						return pair.Value;
					}
				}
				return -1;
			}

			/// <summary>
			/// フレームから始まる区間の最後のフレーム (次のラベルの手前、なければ最終フレーム)
			/// </summary>
			public int GetSegmentEnd(int frame)
			{
				// The segment ends just before the nearest later label. Example: frameCount 60
				// with labels at 0, 20 and 40: frame 20 gives 39 and frame 45 gives 59. A frame
				// past the end is returned unchanged, since end never drops below it.
				int end = frameCount - 1;
				foreach (var pair in mLabels) {
					if (pair.Value > frame && pair.Value - 1 < end) {
						end = pair.Value - 1;
					}
				}
				return end < frame ? frame : end;
			}

			/// <summary>
			/// 項目のフレームでの値 (キーがない項目は false)
			/// </summary>
			public bool Evaluate(string item, int frame, out float value)
			{
				value = 0f;
				SortedList<int, float> track;
				if (!mTracks.TryGetValue(item, out track) || track.Count == 0) {
					return false;
				}

				var frames = track.Keys;
				var values = track.Values;
				// Before the first key the first value holds, and after the last key the last.
				// Keys 0=0 and 10=1 give 0.4 at frame 4, while v holds the earlier key's value.
				if (frame <= frames[0]) {
					value = values[0];
					return true;
				}
				for (int i = 1; i < frames.Count; ++i) {
					// A frame equal to a key skips to the next pass, where t is 0, so the key's
					// own value comes back.
					if (frame < frames[i]) {
						if (item == "v") {
							value = values[i - 1];
						} else {
							float t = (float)(frame - frames[i - 1]) / (frames[i] - frames[i - 1]);
							value = values[i - 1] + (values[i] - values[i - 1]) * t;
						}
						return true;
					}
				}
				value = values[values.Count - 1];
				return true;
			}

			internal void AddLabel(string label, int frame)
			{
				mLabels.Add(new KeyValuePair<string, int>(label, frame));
			}

			internal void AddKey(string item, int frame, float value)
			{
				SortedList<int, float> track;
				if (!mTracks.TryGetValue(item, out track)) {
					track = new SortedList<int, float>();
					mTracks.Add(item, track);
				}
				// A second key for the same item and frame replaces the first.
				track[frame] = value;
			}
		}

		/// <summary>
		/// Key lines accept only these names; any other throws.
		/// </summary>
		private static readonly string[] ITEMS = { "mx", "my", "sx", "sy", "r", "cr", "cg", "cb", "ca", "v" };

		private readonly Dictionary<string, Timeline> mTimelines = new Dictionary<string, Timeline>();

		/// <summary>
		/// アニメデータの読み込み (何度でも呼べる。同じ ExId は後から読んだものになる)
		/// </summary>
		public void LoadFromBytes(byte[] bytes)
		{
			Timeline current = null;
			string text = Encoding.UTF8.GetString(bytes);
			int lineNo = 0;
			foreach (var rawLine in text.Split('\n')) {
				lineNo++;
				string line = rawLine;
				int comment = line.IndexOf('#');
				if (comment >= 0) {
					line = line.Substring(0, comment);
				}
				string[] f = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0) {
					continue;
				}

				// mTimelines lives across calls, so repeating an ExId in this load or a later one
				// replaces the whole earlier Timeline.
				if (f[0] == "view" && f.Length == 3) {
					current = new Timeline(ParseInt(f[2], lineNo));
					mTimelines[f[1]] = current;
				} else if (f[0] == "label" && f.Length == 3 && current != null) {
					current.AddLabel(f[1], ParseInt(f[2], lineNo));
				} else if (f[0] == "key" && f.Length >= 2 && current != null) {
					int frame = ParseInt(f[1], lineNo);
					for (int i = 2; i < f.Length; ++i) {
						int eq = f[i].IndexOf('=');
						// A field without '=' gives an empty item, which is not in ITEMS and
						// throws.
						string item = eq > 0 ? f[i].Substring(0, eq) : string.Empty;
						if (Array.IndexOf(ITEMS, item) < 0) {
							throw new FormatException("anim line " + lineNo + ": unknown item " + f[i]);
						}
						current.AddKey(item, frame, ParseFloat(f[i].Substring(eq + 1), lineNo));
					}
				} else {
					throw new FormatException("anim line " + lineNo + ": " + rawLine.Trim());
				}
			}
		}

		/// <summary>
		/// ビューのタイムライン (ない場合は null)
		/// </summary>
		public Timeline GetTimeline(string exId)
		{
			Timeline timeline;
			if (exId != null && mTimelines.TryGetValue(exId, out timeline)) {
				return timeline;
			}
			return null;
		}

		private static int ParseInt(string s, int lineNo)
		{
			int v;
			if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) {
				throw new FormatException("anim line " + lineNo + ": bad number " + s);
			}
			return v;
		}

		private static float ParseFloat(string s, int lineNo)
		{
			float v;
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
				throw new FormatException("anim line " + lineNo + ": bad number " + s);
			}
			return v;
		}
	}
}
