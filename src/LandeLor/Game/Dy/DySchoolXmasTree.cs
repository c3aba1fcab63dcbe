/*
 * Builds the Christmas tree scene from the scene's current Christmas info. It shows tree growth
 * stages up to the progress level and hangs a sock item on each character whose sock flag is set.
 * Load returns early when there is no info or the info is the one already applied. Otherwise it
 * runs Unload first, fetches a socks settings asset, creates one pool per sock type sized by how
 * many characters use it, and places items. The pool and asset bundle lists are the state Load
 * fills and Unload releases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DySchoolXmasTree : DySchoolManager.CustomSetting
	{
		/// <summary>ツリー成長レベル.</summary>
		[SerializeField]
		private GameObject[] m_levelObj = null;
		/// <summary>靴下表示オブジェクト（インデックスはキャラクターID）.</summary>
		[SerializeField]
		private GameObject[] m_socksObj = null;

		/// <summary>情報.</summary>
		private NetEventGetXmasInfo m_info = null;

		/// <summary>アイテムアセットバンドルリスト.</summary>
		private List<DyEventItemManager.eAssetBundle> m_listItemAssetBundle =
			new List<DyEventItemManager.eAssetBundle>(16);

		/// <summary>
		/// Distinct sock item types whose pools were created, so Unload disposes each pool once.
		/// </summary>
		private List<DyEventItemManager.eType> m_listPool = new List<DyEventItemManager.eType>(20);
		
		/// <summary>
		/// ロード.
		/// </summary>
		public override IEnumerator Load()
		{
			if (DyScene.Instance.XmasInfo == null)
			{
				yield break;
			}

			// The same reference means this info is already shown, so pools are not rebuilt.
			if (DyScene.Instance.XmasInfo == m_info)
			{
				yield break;
			}

			// Releases the pools and bundles left from previously applied info before new ones are
			// created.
			yield return Unload();
			m_info = DyScene.Instance.XmasInfo;

			// 成長
			int lv = Mathf.Min(m_info.retTreeProgress, m_levelObj.Length - 1);
			// With three level objects and progress 5, lv is clamped to 2 and all three show; with
			// progress 0 only the first shows.
			for (int i = 0; i < m_levelObj.Length; ++i)
			{
				m_levelObj[i].SetActive(i <= lv);
			}

			// 靴下配置元一覧を取得
			List<int> needList = new List<int>(m_info.retXmasCharaInfoList.Count);
			// Keys are character IDs, which also index socks.typeTable and m_socksObj.
			foreach (KeyValuePair<int, NetEventGetXmasInfo.datXmasChara> keyValue in m_info.retXmasCharaInfoList)
			{
				if (keyValue.Value.FlagGetSocks != 0)
				{
					needList.Add(keyValue.Key);
				}
			}

			// 靴下を配置
			if (needList.Count > 0)
			{
				OpenEventSettingAssetManager.openEventSettingAssets assets = null;
				// The callback fills assets later, so the loop below waits a frame at a time until
				// it arrives.
				SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(1051, (s) => assets = s);
				while (assets == null) { yield return null; }

				m_listPool.Clear();

				// イベント靴下設定
				DySchoolXmasSocksSetting socks = assets.GetAssetObject(typeof(DySchoolXmasSocksSetting).Name) as DySchoolXmasSocksSetting;
				// Counts socks per type so each pool gets enough items. For example, characters 1
				// and 3 both mapped to one type give that type a count of 2.
				Dictionary<DyEventItemManager.eType, int> socksDic = new Dictionary<DyEventItemManager.eType, int>(needList.Count);
				for (int i = 0; i < needList.Count; ++i)
				{
					DyEventItemManager.eType type = socks.typeTable[needList[i]];
					int count;
					if (!socksDic.TryGetValue(type, out count))
					{
						socksDic.Add(type, 1);
					}
					else
					{
						// Replaces the stored count with the incremented one.
						socksDic.Remove(type);
						socksDic.Add(type, count + 1);
					}

					if (!m_listPool.Contains(type))
					{
						m_listPool.Add(type);
					}
				}

				foreach (KeyValuePair<DyEventItemManager.eType, int> keyValue in socksDic)
				{
					// Pools are created one after another, and each asset bundle reported is
					// recorded so Unload can release it.
					yield return StartCoroutine(DyScene.Instance.EventItemManager.CreatePool((int)keyValue.Key, keyValue.Value, (ab) => m_listItemAssetBundle.Add(ab)));
				}

				for (int i = 0; i < needList.Count; ++i)
				{
					int chara = needList[i];
					DyEventItemManager.eType type = socks.typeTable[chara];

					// A null item is skipped, so that character gets no sock.
					DyEventItem item = DyScene.Instance.EventItemManager.AllocForce((int)type);

					// 靴下を設置する
					if (item != null)
					{
						item.gameObject.SetActive(true);
						// Passing false keeps the item's local transform values, so it takes its
						// placement from the character's sock anchor.
						item.transform.SetParent(m_socksObj[chara].transform, false);
					}
				}
			}

			// 永遠に通信見えるのでダミー入れる
			yield return null;
		}
		
		/// <summary>
		/// 破棄.
		/// </summary>
		public override IEnumerator Unload()
		{
			for (int i = 0; i < m_listPool.Count; ++i)
			{
				DyScene.Instance.EventItemManager.DisposePool((int)m_listPool[i]);
			}
			m_listPool.Clear();

			for (int i = 0; i < m_listItemAssetBundle.Count; ++i)
			{
				DyScene.Instance.EventItemManager.Unload(m_listItemAssetBundle[i], false);
			}
			m_listItemAssetBundle.Clear();

			yield break;
		}
	}
}
