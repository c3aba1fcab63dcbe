/*
 * Loads banned words from a message sheet and masks every match in a text with '*' while keeping
 * all other original characters. Load asks the shared MessageLoader for the sheet, and polling
 * isLoading afterwards copies the words once loading ends. Check matches normalized copies of both
 * the words and the text.
 */
using System.Collections.Generic;
using System.Text;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Core
{
	/// <summary>
	/// NGワードの判定. NGワードの一覧はメッセージシート ng(バンク "ng" の各行の 0 列目)から読み込む.
	/// 判定は全角半角・大文字小文字を区別しない.
	/// </summary>
	public class NGWordManager
	{
		/// <summary>NGワードのバンク名.</summary>
		const string BANK_NAME = "ng";

		/// <summary>伏せ字.</summary>
		const char MASK_CHAR = '*';

		List<string> mWords = new List<string>();
		bool mRequested;

		/// <summary>読み込み中か(読み込みが終わった時にNGワードを取り込む).</summary>
		public bool isLoading
		{
			get
			{
				if (!mRequested)
				{
					return false;
				}
				if (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					return true;
				}
				// Clearing the flag first makes the copy happen once; later reads return false
				// without asking the loader.
				mRequested = false;
				TakeWords();
				return false;
			}
		}

		/// <summary>NGワードの一覧を読み込む. isLoading が false になるまで待つこと.</summary>
		public void Load()
		{
			mRequested = true;
			SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.ng);
		}

		void TakeWords()
		{
			mWords.Clear();
			MessageManager mm = Singleton<MessageManager>.Instance;
			if (!mm.IsExistBank(BANK_NAME))
			{
				return;
			}
			MessageBank bank = mm.GetBank(BANK_NAME);
			for (int i = 0; i < bank.count; ++i)
			{
				string word = Normalize(bank.GetMessageByIndex(i, 0)).Trim();
				if (word.Length > 0)
				{
					mWords.Add(word);
				}
			}
			// The bank is released after copying, so the words then live only in mWords.
			mm.ReleaseBank(BANK_NAME);
		}

		/// <summary>text に NGワードが含まれていれば true.</summary>
		public bool Check(string text)
		{
			string replaced;
			return Check(text, out replaced);
		}

		/// <summary>text に NGワードが含まれていれば true. replaced には NGワードを伏せ字にした text を返す.</summary>
		public bool Check(string text, out string replaced)
		{
			replaced = text;
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			string normalized = Normalize(text);
			char[] masked = null;
			foreach (string word in mWords)
			{
				// Matching runs on the normalized text, yet positions index the original, because
				// Normalize keeps one char per char.
				int pos = normalized.IndexOf(word, System.StringComparison.Ordinal);
				while (pos >= 0)
				{
					if (null == masked)
					{
						masked = text.ToCharArray();
					}
					for (int i = pos; i < pos + word.Length; ++i)
					{
						masked[i] = MASK_CHAR;
					}
					// Searching again from pos + 1 finds overlapping hits; for example, the word
					// "aa" in "aaa" masks 0 to 1, then 1 to 2, giving "***".
					pos = normalized.IndexOf(word, pos + 1, System.StringComparison.Ordinal);
				}
			}
			if (null == masked)
			{
				return false;
			}
			replaced = new string(masked);
			return true;
		}

		/// <summary>1文字ずつ全角半角をそろえ(NFKC)小文字にする. 文字数は変えない.</summary>
		static string Normalize(string text)
		{
			if (null == text)
			{
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (char.IsSurrogate(c))
				{
					sb.Append(c);
					continue;
				}
				// When NFKC turns one char into several or none, the char is kept as is and only
				// lowercased, so the output length always equals the input length.
				string n = c.ToString().Normalize(NormalizationForm.FormKC);
				sb.Append(n.Length == 1 ? char.ToLowerInvariant(n[0]) : char.ToLowerInvariant(c));
			}
			return sb.ToString();
		}
	}
}
