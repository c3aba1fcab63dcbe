/*
 * Entry scene for the student screens. On a forward transition it fetches the character list from
 * the server, decides which menu to open and which character starts selected, and then hands off
 * to that menu. The arguments may carry a menu type first and a character ID after it. Without an
 * ID, the first character left after the school database's filter and sort is chosen, falling back
 * to the unfiltered first entry. A back transition just returns to the previous transition.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Studentシーン.
	/// </summary>
	public class Student : TransitionRoot
	{
		/// <summary> 装備登録したキャラクターの人数. </summary>
		public int applyCharacterCount = 0;

		/// <summary> 選択状態のキャラクター.  </summary>
		public int selectedCharacterID = -1;

		/// <summary> キャラクターのデータリスト. </summary>
		private List<CharacterData> m_charaDataList = new List<CharacterData>();

		/// <summary> 現在有効なデータリスト. </summary>
		private List<CharacterData> m_appliedCharaDataList = new List<CharacterData>();

		/// <summary> 開始遷移.  </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			if (IsBackTrans)
			{
				DyScene.Instance.PrevTransition();
			}
			else
			{
				// Waits for the request to finish before the character and school databases are
				// read below.
				yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetClosetGetCharacterList()));

				selectedCharacterID = -1;
				applyCharacterCount = 0;

				var menu = UIAssetManager.Type.StudentCharacterSelect;
				if (TransitionArgs != null)
				{
					// i advances only when a menu type is present, so the ID is read from index 0
					// or 1. For example, {5} gives the default menu with ID 5.
					int i = 0;
					if (i < TransitionArgs.Length &&
						TransitionArgs[i] is UIAssetManager.Type)
					{
						menu = (UIAssetManager.Type)TransitionArgs[i];
						i++;
					}

					if (i < TransitionArgs.Length &&
						TransitionArgs[i] is int)
					{
						selectedCharacterID = (int)TransitionArgs[i];
					}
				}

				if (selectedCharacterID == -1)
				{
					var cdb = Database.Instance.chara;
					var sdb = Database.Instance.school;

					m_charaDataList.Clear();
					m_appliedCharaDataList.Clear();

					for (int i = 0; i < cdb.GetDataNum_(); i++)
					{
						m_charaDataList.Add(cdb.GetDataByIndex_(i));
					}

					// With no characters at all, selectedCharacterID stays -1.
					if (0 < m_charaDataList.Count)
					{
						DataUtility.FilterDataList(sdb.charaFilterKey, m_charaDataList, m_appliedCharaDataList);
						DataUtility.SortDataList(sdb.charaSortKey, sdb.charaSortOrder, m_appliedCharaDataList);

						// If the filter removes every character, the first unfiltered entry is
						// used instead.
						selectedCharacterID = (0 < m_appliedCharaDataList.Count ? m_appliedCharaDataList[0] : m_charaDataList[0]).id;
					}
				}

				DyScene.Instance.MenuTransition(menu);
			}
		}

		/// <summary> 終了遷移.  </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}
	}
}
