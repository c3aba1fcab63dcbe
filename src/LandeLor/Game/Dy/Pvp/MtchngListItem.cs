/*
 * Shows one opponent entry in a PvP matching list. The caller assigns matchingData and calls
 * UpdateDisplay, which fills the name, leader icon, rating, class, title and weapon-category
 * icons. On select, the item reports the opponent's NPC flag and user ID through onClickSelect.
 * Every property reads matchingData on each access and returns a fallback when it is null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.Pvp
{
	public class MtchngListItem : UIObject
	{
		[SerializeField] Text	m_uiUserName;				//!< ユーザー名.
		[SerializeField] LoadImageIcon		m_uiCharaImage;				//!< キャラアイコン.
		[SerializeField] LoadImageIcon		m_uiClassIcon;				//!< クラスアイコン.
		[SerializeField] ManualNumberDigit	m_uiRate;					//!< レーティング値.
		[SerializeField] LoadImageIcon		m_uiMedalIcon;				//!< 称号アイコン.
		[SerializeField] ManualNumberDigit	m_uiBattleNum;				//!< 戦闘数.
		[SerializeField] ManualNumberDigit	m_uiWinNum;					//!< 勝利数.
		[SerializeField] List<WeaponCategoryIcon> m_uiMemeberCategoryList;	//!< 武器カテゴリ.

		/// <summary>
		/// Read live by every property below; when it is null, they return fallbacks such as -1 for
		/// IDs and 0 for class and rate.
		/// </summary>
		public LandeLor.Net.NetPvpMatchingData matchingData;				//!< マッチング情報.

		/// <summary>
		/// セレクトを押した時のコールバック.
		/// </summary>
		public Action<bool, int> onClickSelect { get; set; }

		/// <summary>
		/// Clear処理.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// Only the class and title icons are released; the character image is left as it is.
			AddRefreshCount();

			// クラスアイコン削除.
			if(null != m_uiClassIcon)
			{
				m_uiClassIcon.RemoveImage();
			}

			if(null != m_uiMedalIcon)
			{
				m_uiMedalIcon.RemoveImage();
			}
				
			SubRefreshCount();
			
			yield break;
		}

		/// <summary>
		/// NPCかどうか.
		/// </summary>
		public bool isNPC
		{
			get
			{
				return matchingData != null ? matchingData.isNPC : false;
			}
		}

		/// <summary>
		/// ユーザーID.
		/// </summary>
		public int userID
		{
			get
			{
				return matchingData != null ? matchingData.userID : -1;
			}
		}

		/// <summary>
		/// ユーザー名.
		/// </summary>
		public string userName
		{
			get
			{
				return matchingData != null ? matchingData.nickName : string.Empty;
			}
		}

		/// <summary>
		/// クラス番号.
		/// </summary>
		public int pvpClass
		{
			get
			{
				return matchingData != null ? matchingData.pvpClass : 0;
			}
		}

		/// <summary>
		/// リーダーキャラ外部キー.
		/// </summary>
		public int leaderCharaID
		{
			get
			{
				return matchingData != null ? matchingData.leaderCharaID : -1;
			}
		}
		
		/// <summary>
		/// レーティング値.
		/// </summary>
		public int rate
		{
			get
			{
				return matchingData != null ? matchingData.rate : 0;
			}
		}
		
		/// <summary>
		/// 編成に入っているキャラ数.
		/// </summary>
		public int memberCount
		{
			get
			{
				// Sets how many weapon-category icons UpdateDisplay enables.
				return matchingData != null ? matchingData.memberCharaList.Count : 0;
			}
		}

		/// <summary>
		/// 称号ID.
		/// </summary>
		public int titleID
		{
			get
			{
				return matchingData != null ? matchingData.titleID : -1;
			}
		}

		/// <summary>
		/// メンバーの武器種を取得.
		/// </summary>
		public WeaponType GetMemberWeaponType(int _index)
		{
			// An out-of-range index or missing data gives WeaponType.Off instead of throwing.
			if(matchingData != null && 0 <= _index && _index < matchingData.memberCharaList.Count)
			{
				int charaID = matchingData.memberCharaList[_index];
				
				return DyUtility.GetCharaWeaponCategory(charaID);
			}
			
			return WeaponType.Off;
		}

		/// <summary>
		/// 表示情報を更新.
		/// </summary>
		public void UpdateDisplay()
		{
			if(m_uiUserName != null)
			{
				m_uiUserName.text = userName;
			}

			if(m_uiCharaImage != null)
			{
				// A leader ID of -1, which is also the fallback for missing data, hides the
				// character image instead of loading one.
				m_uiCharaImage.isVisible = (leaderCharaID != -1);
				
				if(m_uiCharaImage.isVisible)
				{
					m_uiCharaImage.SetCharacterImage(TextureLoader.CharaPackType.Icon, leaderCharaID);
				}
			}

			if(m_uiRate != null)
			{
				m_uiRate.SetNumber(rate);
			}
			
			if(m_uiClassIcon != null)
			{
				m_uiClassIcon.SetPvpClassImage(pvpClass, TextureLoader.PachType.S);
			}

			if(m_uiMemeberCategoryList != null)
			{
				for(int i=0; i<m_uiMemeberCategoryList.Count; ++i)
				{
					WeaponCategoryIcon icon = m_uiMemeberCategoryList[i];
					
					// Example: three members with five icons enable icons 0 to 2 with each
					// member's weapon category, and disable icons 3 and 4.
					if(i < memberCount)
					{
						icon.SetEnable(true);
						icon.SetCategory(GetMemberWeaponType(i));
					}
					else
					{
						icon.SetEnable(false);
					}
				}
			}

			if(null != m_uiMedalIcon) { m_uiMedalIcon.SetTitleImage(titleID, TextureLoader.PachType.S); }

			// 勝敗表示はオフにしておく.
			if(null != m_uiWinNum) { m_uiWinNum.SetEnable(false); }
			if(null != m_uiBattleNum) { m_uiBattleNum.SetEnable(false); }
		}
		
		/// <summary>
		/// 選択する.
		/// </summary>
		public void OnClick_Select()
		{
			if(onClickSelect != null)
			{
				// With no data the callback still runs, receiving false and -1.
				onClickSelect(isNPC, userID);
			}
		}
	}
}
