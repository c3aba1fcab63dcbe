/*
 * Fills one side's panel on the versus screen. It shows the player name and, for each member slot,
 * the character name, level, leader icon and weapon category icon. It also exposes the model
 * image, into which the view puts its camera's render texture. UpdateDisplay reads the SortieData
 * that the view assigns just before calling it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy.Pvp {
	/// <summary>
	/// PVP プレイヤーパラメータパーツ.
	/// </summary>
	public class VsPlayerParamParts : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		//----------------------------------------------------------------
		// Serialize変数
		//----------------------------------------------------------------
		[SerializeField()]	UnityEngine.UI.Text	m_uiPlayerName;
		[SerializeField()]	LanbeTix.Gfx.RawImageEx	m_uiModelImage;
		[SerializeField()]	List<UnityEngine.UI.Text>	m_uiCharaNameList;
		[SerializeField()]	List<ManualNumberDigit>	m_uiCharaLvList;
		[SerializeField()]	List<LanbeTix.Gfx.RawImageEx>	m_uiCharaLeaderIconList;
		[SerializeField()]	List<WeaponCategoryIcon>	m_uiCharaWeaponIconList;
		[SerializeField()]	List<LanbeTix.Gfx.RawImageEx>	m_uiCharaLvImageList;
		[SerializeField()]	List<LanbeTix.Gfx.RawImageEx>	m_uiCharaLvLineList;

		//----------------------------------------------------------------
		// メンバー変数
		//----------------------------------------------------------------

		/// <summary>
		/// 表示する編成データ.
		/// </summary>
		public VersusWindow.SortieData userSortieData;

		//----------------------------------------------------------------
		// コンストラクタ
		//----------------------------------------------------------------
		public VsPlayerParamParts()
		{
		}

		//----------------------------------------------------------------
		// プロパティ
		//----------------------------------------------------------------

		/// <summary>
		/// モデル表示イメージ.
		/// </summary>
		public LanbeTix.Gfx.RawImageEx modelImage
		{
			get{ return m_uiModelImage; }
		}

		/// <summary>
		/// プレイヤー名.
		/// </summary>
		public string playerName
		{
			get{
				// With no formation set, the name is empty.
				if( userSortieData != null ) {
					return userSortieData.userName;
				}
				return string.Empty;
			}
		}

		//================================================================
		// メソッド
		//================================================================

		/// <summary>
		/// 表示を更新.
		/// </summary>
		public void UpdateDisplay()
		{
			if( m_uiPlayerName != null ){
				m_uiPlayerName.text = playerName;
			}

			// If the formation or any slot list is missing, only the player name is updated.
			if( userSortieData == null
				|| m_uiCharaNameList == null
				|| m_uiCharaLvList == null
				|| m_uiCharaWeaponIconList == null
				|| m_uiCharaLeaderIconList == null
				|| m_uiCharaLvLineList == null
				|| m_uiCharaLvImageList == null ){
				return;
			}

			// The slot count comes from the name list, so every other slot list must be at least
			// as long.
			for( int i = 0; i < m_uiCharaNameList.Count; i ++ ){
				// Slots past the member count are hidden. For example, 2 members and 3 slots hide
				// the third slot.
				if( i >= userSortieData.memberList.Count ){
					// メンバーがいない枠は非表示.
					m_uiCharaNameList[i].enabled = false;
					m_uiCharaLvList[i].enabled = false;
					m_uiCharaLvList[i].SetEnable( false );
					m_uiCharaWeaponIconList[i].enabled = false;
					m_uiCharaWeaponIconList[i].SetEnable( false );
					m_uiCharaLeaderIconList[i].enabled = false;
					m_uiCharaLvImageList[i].enabled = false;
					m_uiCharaLvLineList[i].enabled = false;
				} else {
					LandeLor.Game.Common.CharacterStatusData member = userSortieData.memberList[i];

					// キャラ名.
					m_uiCharaNameList[i].enabled = true;
					m_uiCharaNameList[i].text = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFullName( member.characterID );

					// レベル.
					m_uiCharaLvList[i].SetEnable( true );
					m_uiCharaLvList[i].SetNumber( member.characterLv, false );

					// リーダーアイコン.
					m_uiCharaLeaderIconList[i].enabled = ( userSortieData.leaderCharaID == member.characterID );

					// 武器カテゴリ.
					LandeLor.Game.Common.WeaponType weaponType = DyUtility.GetCharaWeaponCategory( member.characterID );
					// The category comes from the character ID, not from the equipped weapon's ID.
					m_uiCharaWeaponIconList[i].SetEnable( true );
					m_uiCharaWeaponIconList[i].SetCategory( weaponType );

					m_uiCharaLvImageList[i].enabled = true;
					m_uiCharaLvLineList[i].enabled = true;
				}
			}
		}
	}
}
