/*
 * Shows the icons of the main characters who appear in one special school event. SetupData stores
 * the album owner and event IDs, then looks up the event in the school database's
 * specialEventData. UpdateDisplay hides every icon in the serialized list, then gives the icons,
 * in order, the character IDs from the stored event's mainCharacterList. partCharaCount reports
 * how many such characters the stored event has, or 0 when none was found. SetupData has to run
 * before UpdateDisplay, because UpdateDisplay reads only the stored event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アルバム：対象回想に登場する好感度キャラクター一覧を管理
	/// </summary>
	public class AlbmCharaLoves : UIObject
	{
		[SerializeField]
		private List<LoadImageIcon> m_uiCharaIconList;    //!< キャラクターアイコンの一覧.

		private LandeLor.Game.Common.SchoolEventData m_eventData = null;

		/// <summary> 回想データのイベントID </summary>
		public int m_eventID = -1;

		/// <summary> 表示しているアルバムオーナー </summary>
		public int m_ownerCharaID = -1;

		protected override IEnumerator Co_Setup (GameObject src)
		{
			yield break;
		}

		/// <summary>
		/// 表示きているキャラ総数.
		/// </summary>
		public int partCharaCount {
			get {
				if (m_eventData != null) {
					int line_count = 0;
					if (m_eventData.mainCharacterList != null) {
						line_count = m_eventData.mainCharacterList.Length;
					}
					return line_count;
				}
				return 0;
			}
		}


		/// <summary>
		/// 回想データのイベントIDを指定する.
		/// </summary>
		/// <param name="_eventID">Event I.</param>
		public void  SetupData(int _eventID, int _ownerCharaID) {
			m_eventID = _eventID;
			m_ownerCharaID = _ownerCharaID;
			// Clear the event first, so an ID that matches no entry leaves no event:
			// partCharaCount then returns 0 and UpdateDisplay only hides icons.
			m_eventData = null;

			// 回想から取得する.
			LandeLor.Game.Common.SchoolDatabase eventDat = SingletonBehaviour<Common.Database>.Instance.school;

			// Linear scan in which the first event with a matching ID wins.
			for (int i = 0; i < eventDat.specialEventData.Length; i++) 
			{
				Common.SchoolEventData chk_evnet = eventDat.specialEventData [i];
				if (chk_evnet.ID == m_eventID)
				{
					m_eventData = chk_evnet;
					break;
				}
			}
		}

		/// <summary>
		/// 表示を更新する.
		/// </summary>
		public void UpdateDisplay() 
		{

			// キャラクター一覧.
			for(int i=0; i<m_uiCharaIconList.Count; i++){
				LoadImageIcon objImage = m_uiCharaIconList[i];
				// Hide every icon first, so icons left over from an earlier event with more
				// characters don't stay on screen.
				objImage.isVisible = false;
			}


			if (m_eventData != null
			    && m_eventData.mainCharacterList != null) 
			{
				int chr_idx = 0;

				for (int i = 0; i < m_eventData.mainCharacterList.Length; i++) 
				{
					int chara_id = (int)m_eventData.mainCharacterList [i];

					// chr_idx advances together with i, so the character at position i goes to
					// icon i; with 3 characters, icons 0 to 2 are set.
					LoadImageIcon objImage = m_uiCharaIconList [chr_idx];
					objImage.SetCharacterImage (Common.TextureLoader.CharaPackType.Icon, chara_id);
					chr_idx ++;
				}
			}
		}

	}
}
