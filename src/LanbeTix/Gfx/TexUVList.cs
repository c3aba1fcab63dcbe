/*
 * Parses UV list text into one TexUVList per texture line, each holding its rectangles by name.
 * Parse goes line by line: it strips comments and splits on spaces, tabs and carriage returns. A
 * texture line starts a new list, and rectangle lines after it are added to that list. Any other
 * nonblank line throws FormatException with its line number, as does a number that fails to parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 1 枚のテクスチャアトラスの UV リスト (名前付きの矩形)
	///
	/// UV リストデータ (UTF-8 テキスト、1 行 1 項目、空白区切り、# 以降はコメント):
	///   texture &lt;テクスチャ名&gt; &lt;幅&gt; &lt;高さ&gt;      … リストの開始 (リスト名 = テクスチャ名)
	///   &lt;UV 名&gt; &lt;x&gt; &lt;y&gt; &lt;幅&gt; &lt;高さ&gt;          … 矩形 (ピクセル、テクスチャ左上原点)
	/// 1 ファイルに複数の texture 行を書ける。
	/// </summary>
	public class TexUVList
	{
		private readonly Dictionary<string, TexUVData> mDic = new Dictionary<string, TexUVData>();

		public TexUVList(string name, int textureWidth, int textureHeight)
		{
			this.name = name;
			this.textureWidth = textureWidth;
			this.textureHeight = textureHeight;
		}

		/// <summary>リスト名 (テクスチャ名)</summary>
		public string name { get; private set; }

		public int textureWidth { get; private set; }
		public int textureHeight { get; private set; }

		/// <summary>UV の指すテクスチャ (分かっている場合)</summary>
		public UnityEngine.Texture texture { get; set; }

		/// <summary>
		/// UV データの取得 (ない場合は null)
		/// </summary>
		public TexUVData GetUVData(string name)
		{
			TexUVData data;
			// A null name returns null instead of throwing from the dictionary.
			if (name != null && mDic.TryGetValue(name, out data)) {
				return data;
			}
			return null;
		}

		/// <summary>
		/// UV リストデータの読み込み
		/// </summary>
		public static List<TexUVList> Parse(byte[] bytes)
		{
			var result = new List<TexUVList>();
			TexUVList current = null;
			string text = Encoding.UTF8.GetString(bytes);
			int lineNo = 0;
			// lineNo counts from 1 and includes blank and comment-only lines, so error messages
			// match the file's line numbers.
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
				// A "texture" line with five fields is not caught here; while a list is open it
				// becomes a rectangle named texture.
				if (f[0] == "texture" && f.Length == 4) {
					current = new TexUVList(f[1], ParseInt(f[2], lineNo), ParseInt(f[3], lineNo));
					result.Add(current);
				} else if (f.Length == 5 && current != null) {
					// A repeated name within one list overwrites the earlier rectangle. A
					// rectangle line before any texture line throws.
					current.mDic[f[0]] = new TexUVData(current, f[0],
						ParseFloat(f[1], lineNo), ParseFloat(f[2], lineNo), ParseFloat(f[3], lineNo), ParseFloat(f[4], lineNo));
				} else {
					throw new FormatException("uvlist line " + lineNo + ": " + rawLine.Trim());
				}
			}
			return result;
		}

		private static int ParseInt(string s, int lineNo)
		{
			int v;
			// Integer style rejects values such as 256.0 for a texture size.
			if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) {
				throw new FormatException("uvlist line " + lineNo + ": bad number " + s);
			}
			return v;
		}

		private static float ParseFloat(string s, int lineNo)
		{
			float v;
			// Invariant culture keeps '.' as the decimal separator whatever the device locale.
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
				throw new FormatException("uvlist line " + lineNo + ": bad number " + s);
			}
			return v;
		}
	}
}
