/*
 * Shows one rental-list entry: a character's mini icon, a selection frame, a coefficient number
 * and an attached friendship-level item, all derived from charaData and friendlyBaseCharaData.
 * Co_Restart loads the icon and the friendship item, then resets the entry to empty; Co_Clear
 * releases both. Callers set the data and the isSelected and isVisibleCoef flags, then call
 * UpdateDisplay to apply them. A finished press on the paired button part reaches OnClick, which
 * hands the character ID to onClick.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{

	// キャラクターレンタルリストアイテム
	public class CmnCharaRentalListItem : UIObject
	{
		#region Field & Property

		[SerializeField]
		private RectTransform m_attachFriendlyLv;					// なかよしレベル
		[SerializeField]
		private LanbeTix.Gfx.RawImageEx m_uiSelectImage;				// 選択画像
		[SerializeField]
		private LoadImageIcon m_uiCharaIcon;						// キャラクターアイコン
		[SerializeField]
		private ManualNumberDigit m_uiParamCoef;					// パラメータ係数
		[SerializeField]
		private CmnCharaRentalListItemBtnParts m_btnParts;

		// なかよしレベル表示アイテム
		private CmnCharaFriendshipItem m_uiFriendlyLv;

		// パラメータ係数テクスチャビュー
		private LanbeTix.Gfx.ViewBase m_paramCoefView;

		/// <summary>
		/// Index 0 holds the unselected frame region and index 1 the selected one. UpdateDisplay
		/// reads them whenever m_uiSelectImage is set, so InitializeFromLayout must have run first.
		/// </summary>
		private Rect[] m_selectUVs;
		public bool isSelected;

		public bool	isVisibleCoef = true;

		public System.Action<int> onClick { get; set; }

		#endregion

		#region Method

		// 初期化
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// 選択時の色を保持しておく
			string uvName;
			// Capacity is the format's length plus room for the number. For i = 0 and 1 the format
			// yields "item_rental_01" and "item_rental_02", which become the unselected and
			// selected frames.
			var sb= new System.Text.StringBuilder( "item_rental_{0:D2}".Length + 8);
			m_selectUVs	= new Rect[2];
			for ( int i=0; i<m_selectUVs.Length; i++) {
				sb.Clear();
				sb.AppendFormat( "item_rental_{0:D2}",( i+1));
				uvName	= sb.ToString();
				LanbeTix.Gfx.TexUVData data = uvMan.GetUVData( uvName );
				m_selectUVs[i]	= LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( data );
			}

			// テクスチャビュー
			m_paramCoefView	= layout.FindViewById( "num");

			return true;
		}

		// リスタート処理
		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();
			// アイコン画像設定
			yield return StartCoroutine( Co_SetupImage() );
			yield return StartCoroutine( Co_SetupFriendlyLv() );
			// Data is reset only after both loads finish, so the UpdateDisplay below draws an
			// empty entry: charaID and paramCoef are 0 and the friendship item gets null data.
			charaData	= null;
			friendlyBaseCharaData	= null;
			isVisibleCoef	= true;
			isSelected	= false;
			UpdateDisplay();
			SubRefreshCount();
		}

		// クリア
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();
			m_uiCharaIcon.Clear();
			while(m_uiCharaIcon.doRefreshing) yield return null;
			if( m_uiFriendlyLv != null) {
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnFriendshipItem, m_uiFriendlyLv.gameObject ));
				m_uiFriendlyLv	= null;
			}
			SubRefreshCount();
		}

		// アイコン画像設定
		private System.Collections.IEnumerator Co_SetupImage()
		{
			// The icon is set up with a null argument and awaited until isReady, then restarted
			// and awaited until its refresh ends, so it is loaded before UpdateDisplay sets its
			// image.
			m_uiCharaIcon.Setup(null);
			while( !m_uiCharaIcon.isReady )	yield return null;

			m_uiCharaIcon.Restart();
			while( m_uiCharaIcon.doRefreshing ) yield return null;
		}

		private System.Collections.IEnumerator Co_SetupFriendlyLv()
		{
			// Without an attach point nothing is loaded, m_uiFriendlyLv stays as it was, and
			// UpdateDisplay skips it while it is null.
			if( m_attachFriendlyLv != null) {
				yield return StartCoroutine(
					Co_LoadUIObjectPref(
					UIAssetManager.Type.CmnFriendshipItem,
					loadObj => {
						m_uiFriendlyLv	= loadObj.GetComponent<CmnCharaFriendshipItem>();
					}
					,true)
				);
				var attachAbs = layoutRuntime.FindViewBase( m_attachFriendlyLv ) as LanbeTix.Gfx.AbsoluteLayout;
				// This uses the m_uiFriendlyLv assigned by the load callback, so that callback has
				// to have run by the time Co_LoadUIObjectPref finishes.
				DyUtility.SetParent( m_attachFriendlyLv.transform, attachAbs, m_uiFriendlyLv.transform, false );
			}
		}

		// ボタンパーツ
		public CmnCharaRentalListItemBtnParts button
		{
			get{ return m_btnParts; }
		}

		// キャラクターデータ
		public CharacterData	charaData { get; set; }

		// 比較対象キャラクターのデータ
		public CharacterData	friendlyBaseCharaData { get;	set;}

		// キャラクターID
		public int charaID {
			get{ return ( charaData == null)? 0 : charaData.id;	}
		}

		// なかよしレベル
		public int friendlyLevel {
			get {
				// 比較なかよしレベル計算
				return( charaData == null || friendlyBaseCharaData == null)? 0 :
					charaData.GetFriendlyLevel( friendlyBaseCharaData.id );
			}
		}

		// タイプ一致補正値
		public int paramCoef {
			get {
				// Like friendlyLevel, this is 0 unless both characters are set. Otherwise it is
				// the rate DyUtility.GetRentalEquipRate gives for the rented character's ID
				// against the base character's ID.
				return( charaData == null || friendlyBaseCharaData == null)? 0 : 
					DyUtility.GetRentalEquipRate( charaData.id, friendlyBaseCharaData.id );
			}
		}

		// 表示の更新
		public void	UpdateDisplay()
		{
			if( m_paramCoefView != null) {
				m_paramCoefView.enabled	= isVisibleCoef;
			}
			if( m_uiSelectImage != null ) {
				// 選択状態の変更
				m_uiSelectImage.uvRect	= ( isSelected)? m_selectUVs[1] : m_selectUVs[0];
			}
			if( m_uiCharaIcon != null ) {
				m_uiCharaIcon.SetCharacterImage( TextureLoader.CharaPackType.IconMini, charaID );
			}
			if( m_uiParamCoef != null ) {
				m_uiParamCoef.SetNumber( paramCoef, false );
			}
			if( m_uiFriendlyLv != null ) {
				m_uiFriendlyLv.characterData		= charaData;
				m_uiFriendlyLv.friendshipBaseCharacterData	= friendlyBaseCharaData;
				m_uiFriendlyLv.UpdateDisp();
			}
		}

		// 選択
		public void OnClick()
		{
			if( onClick != null ) {
				onClick( this.charaID );
			}
		}

		#endregion

	}


	// キャラクターレンタルリストアイテムパーツ
	public class CmnCharaRentalListItemBtnParts : AnimButtonBaseEx
	{
		#region Field & Property

		[SerializeField] private CmnCharaRentalListItem m_root;

		#endregion

		#region Method

		// 状態変更コールバック
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// オンオフ状態からオフアイドル状態に遷移した
			if( preState == State.Off && nextState == State.OffIdle ) {
				// Only the Off to OffIdle transition counts as a finished press; other state
				// changes are ignored.
				CallbackDecide();
			}
		}

		// 決定
		private void CallbackDecide()
		{
			if( m_root == null) return;
			m_root.OnClick();
		}
		#endregion
	}
}
