/*
 * Keeps a serialized array of AudioClips and a lazily built map from clip name to array index. The
 * map is built on first lookup or by an explicit MakeNameDictionary call. After that it is not
 * rebuilt when m_clips changes, so the call must be repeated after editing the array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Core
{
	/// <summary>
	/// AudioClip の一覧(プレハブに設定する). 名前からインデックスを引ける.
	/// </summary>
	public class SoundClipList : MonoBehaviour
	{
		[SerializeField]
		AudioClip[] m_clips = new AudioClip[0];

		Dictionary<string, int> mNameDic;

		/// <summary>一覧を返す.</summary>
		public AudioClip[] GetClips()
		{
			return m_clips;
		}

		/// <summary>名前 → インデックスの辞書を作る.</summary>
		public void MakeNameDictionary()
		{
			mNameDic = new Dictionary<string, int>(m_clips.Length);
			for (int i = 0; i < m_clips.Length; ++i)
			{
				AudioClip clip = m_clips[i];
				// Null entries are skipped, and when two clips share a name the lowest index wins
				// because later duplicates are not added.
				if (null != clip && !mNameDic.ContainsKey(clip.name))
				{
					mNameDic.Add(clip.name, i);
				}
			}
		}

		/// <summary>名前からインデックスを引く. 見つからなければ -1.</summary>
		public int FindClipIndex(string clipName)
		{
			if (null == mNameDic)
			{
				MakeNameDictionary();
			}
			int index;
			// A null name returns -1 directly, since Dictionary.TryGetValue would throw on a null
			// key.
			if (null != clipName && mNameDic.TryGetValue(clipName, out index))
			{
				return index;
			}
			return -1;
		}
	}
}
