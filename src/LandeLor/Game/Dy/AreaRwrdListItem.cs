/*
 * Shows one row of the area reward list. InitializeFromLayout finds the row's animation root and
 * loads two UV rects for the result marker. A caller sets rewardType and rewardData, then calls
 * UpdateDisplay, which writes the derived condition text, result marker, item icon and item text
 * into the UI. When rewardData is null, the derived values fall back to -1, 0, false or an empty
 * string. SetAppeared switches the row between its "in" and "wait" animation states.
 */
using System.Collections;
using UnityEngine;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// エリア報酬：リスト項目.
	/// </summary>
	public class AreaRwrdListItem : UIObject
	{
		//----------------------------------------------------------------
		// Serialize変数
		//----------------------------------------------------------------
		[SerializeField()]	UnityEngine.UI.Text	m_uiConditionTitle;
		[SerializeField()]	LanbeTix.Gfx.RawImageEx	m_uiResult;
		[SerializeField()]	LoadImageIcon	m_uiImage;
		[SerializeField()]	UnityEngine.UI.Text	m_uiContentText;

		//----------------------------------------------------------------
		// メンバー変数
		//----------------------------------------------------------------

		/// <summary>
		/// 報酬の結果テクスチャUV.
		/// </summary>
		Rect[]	m_resultUVs;

		//----------------------------------------------------------------
		// コンストラクタ
		//----------------------------------------------------------------
		public AreaRwrdListItem()
		{
		}

		//================================================================
		// Publicメソッド

		/// <summary>
		/// XmlによるUI情報設定
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// If this view is missing or is not an AbsoluteLayout, the field is null and
			// SetAppeared does nothing.
			m_animInOutAbs = ( layout.FindViewByExId( "root_reward_list_list" ) as LanbeTix.Gfx.AbsoluteLayout );

			const string RESULT_UV_FORMAT = "rew_list_result_{0:D2}";
			// The capacity covers the format plus room for the two-digit number that replaces the
			// placeholder.
			System.Text.StringBuilder sb = new System.Text.StringBuilder( RESULT_UV_FORMAT.Length + 8 );
			m_resultUVs = new Rect[2];
			for( int i = 0; i < m_resultUVs.Length; i ++ ){
				sb.Clear();
				// With i+1 and D2 the names end in "01" and "02". Index 0 holds the completed
				// marker and index 1 the not-completed marker, as UpdateDisplay picks them.
				sb.AppendFormat( RESULT_UV_FORMAT, i+1 );
				LanbeTix.Gfx.TexUVData uvData = uvMan.GetUVData( sb.ToString() );
				m_resultUVs[ i ] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
			}

			return true;
		}

		/// <summary>
		/// リスタートコルーチン.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// This row has nothing to rebuild, so the refresh count is raised and lowered straight
			// away.
			AddRefreshCount();

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// パーツのクリア.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// The refresh count stays raised until the item icon has finished clearing.
			AddRefreshCount();

			if( m_uiImage != null ){
				yield return StartCoroutine( m_uiImage.Co_Clear() );
			}

			SubRefreshCount();
		}

		/// <summary>
		/// 報酬タイプ.
		/// </summary>
		public LandeLor.Net.NetBattleGetStage.RewardData.RewardType	rewardType{get; set;}
		/// <summary>
		/// 報酬データ.
		/// </summary>
		public LandeLor.Net.NetBattleGetStage.RewardData	rewardData{get; set;}

		/// <summary>
		/// 報酬アイテムＩＤ取得.
		/// </summary>
		public int itemID
		{
			get{
				if( rewardData != null ) {
					return rewardData.itemID;
				}
				// -1 stands for no item when no reward data is set.
				return -1;
			}
		}
		/// <summary>
		/// 報酬アイテムバージョン取得.
		/// </summary>
		public int itemVersion
		{
			get{
				// The version is always 1, whatever the reward data holds.
				return 1;
			}
		}

		/// <summary>
		/// 報酬数を取得.
		/// </summary>
		/// <value>The quantity.</value>
		public int quantity
		{
			get{
				if( rewardData != null ) {
					return rewardData.numItem;
				}
				return 0;
			}
		}

		/// <summary>
		/// 報酬のオプション値を取得.
		/// </summary>
		public int optionValue
		{
			get{
				if( rewardData != null ) {
					return rewardData.value;
				}
				return 0;
			}
		}

		/// <summary>
		/// 達成しているか取得.
		/// </summary>
		/// <returns><c>true</c> if this instance is completed; otherwise, <c>false</c>.</returns>
		public bool isCompleted
		{
			get{
				if( rewardData != null ) {
					return rewardData.isRecieved;
				}
				return false;
			}
		}

		/// <summary>
		/// 条件文字列を取得.
		/// </summary>
		public string condition
		{
			get{
				if( rewardData != null ) {
					// An empty string results if the "day" message bank is missing or if
					// rewardType is not one of the four handled cases.
					if( LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank( "day" ) ) {
						switch( rewardType ){
						case LandeLor.Net.NetBattleGetStage.RewardData.RewardType.ClearReward:
							return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day","area_achieve_clear_title");
						case LandeLor.Net.NetBattleGetStage.RewardData.RewardType.RankAhieve:
							return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day","area_achieve_rank_title");
						case LandeLor.Net.NetBattleGetStage.RewardData.RewardType.PerfectAhieve:
							return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day","area_achieve_perfect_title");
						case LandeLor.Net.NetBattleGetStage.RewardData.RewardType.ScoreAchive:
							// The score title is a format string, and optionValue
							// (rewardData.value) is passed to it as the first argument.
							string formatString = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day","area_achieve_score_title");
							return string.Format( formatString, optionValue );
						}
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 報酬アイテム名取得.
		/// </summary>
		public string contentText
		{
			get{
				if( rewardData != null ) {
					string result = string.Empty;

					// A quantity of 1 or less, including 0, shows the plain item name. For
					// example, a quantity of 3 fills the "item_name_multi" format with the name
					// and 3.
					if( 1 < quantity ){
						result = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage( "item", "item_name_multi" );
						result = string.Format( result, DyUtility.GetItemName(itemID), quantity );
					}else{
						result = DyUtility.GetItemName( itemID );
					}
					return result;
				}
				return string.Empty;
			}
		}

		//================================================================
		// メソッド

		/// <summary>
		/// 表示を更新.
		/// </summary>
		public void UpdateDisplay()
		{
			if( m_uiConditionTitle != null ){
				m_uiConditionTitle.text = condition;
			}
			if( m_uiResult != null ){
				// A completed reward shows the "01" marker rect, and any other reward shows "02".
				int index = ( isCompleted )? 0 : 1;
				m_uiResult.uvRect = m_resultUVs[ index ];
			}

			// 報酬アイテム.
			if( m_uiImage != null ){
				// With no reward data, itemID -1 is passed to the icon.
				m_uiImage.SetItemImage( itemID, itemVersion );
			}
			if( m_uiContentText != null ){
				m_uiContentText.text = contentText;
			}
		}

		/// <summary>
		/// 出現状態にする.
		/// </summary>
		/// <param name="isAppeared"></param>
		public void SetAppeared( bool isAppeared )
		{
			if( m_animInOutAbs != null ) {
				if( isAppeared ) {
					// The same state name is passed twice: "st_in" to appear, "st_wait" to reset.
					m_animInOutAbs.StartSiblingAnimGoStop( "st_in", "st_in" );
				} else {
					m_animInOutAbs.StartSiblingAnimGoStop( "st_wait", "st_wait" );
				}
			}
		}
	}
}
