/*
 * Displays one owned clothing item in a list: an equip state badge, a loaded item image, a NEW
 * mark and a size-NG mark, all driven by the equipData and characterData assigned from outside.
 * The read-only properties unwrap equipData and fall back to fixed defaults when it is null, so
 * UpdateDisplay works with or without data. Co_Restart loads the NEW mark prefab and prepares the
 * image loader, and Co_Clear frees both. InitializeFromLayout must run before UpdateDisplay so the
 * mark views can be toggled. Taps reach the owner through onClickEquip, which receives the item
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// クロースリストのアイテム.
	/// </summary>
	public class CmnClotheListItem : UIObject
	{
		/// <summary>
		/// ボタンコンポーネント.
		/// </summary>
		[SerializeField] private CmnClotheListItemBtnParts	m_btnParts = null;

		/// <summary>
		/// NewItemの追加先.
		/// </summary>
		[SerializeField] private RectTransform	m_attachNewItem = null;

		/// <summary>
		/// 装備状態アイコン.
		/// </summary>
		[SerializeField] private EquipStateIcon	m_equipState = null;

		/// <summary>
		/// 装備アイコン.
		/// </summary>
		[SerializeField] private LoadImageIcon m_equipIcon = null;

		/// <summary>
		/// サイズNGマーク.
		/// </summary>
		[SerializeField] private RectTransform	m_ngMark = null;

		/// <summary>
		/// 遷移時に取得するキャラクターデータ.
		/// </summary>
		public CharacterData	characterData { get; set; }

		/// <summary>
		/// 装備に紐づくデータ.
		/// </summary>
		public NetOwnEquipData	equipData { get; set; }

		/// <summary>
		/// サイズNGか.
		/// </summary>
		public bool isSizeNG
		{
			// With no equipData every flag reads false and the IDs read -1, except dataID and
			// equipLv, which read 0; rarity falls back to D and versionUpState to FillUp.
			get { return (equipData != null ) ? equipData.IsSizeNG() : false; }
		}
		
		/// <summary>
		/// 新着か.
		/// </summary>
		public bool isNew
		{
			get { return (equipData != null ) ? equipData.isNew : false; }
		}

		/// <summary>
		/// 装備データID.
		/// </summary>
		public long dataID
		{
			get { return ( equipData != null ) ? equipData.dataID : 0; }
		}

		/// <summary>
		/// 装備ID.
		/// </summary>
		public int equipID 
		{ 
			get { return ( equipData != null ) ? equipData.id : -1; }
		}
		
		/// <summary>
		/// 装備ランク.
		/// </summary>
		public int equipLv 
		{ 
			get { return ( equipData != null ) ? equipData.version : 0; }
		}
		
		/// <summary>
		/// キャラクターID.
		/// </summary>
		public int characterID
		{
			// Reads characterData, not equipData; UpdateDisplay compares it with wearUserID to
			// tell whether the item is worn by this list's own character.
			get { return ( characterData != null ) ? characterData.id : -1; }
		}

		/// <summary>
		/// 所有者ID.
		/// </summary>
		public int ownerID
		{ 
			get { return ( equipData != null ) ? equipData.ownerID : -1; }
		}

		/// <summary>
		/// 装備ユーザーID.
		/// </summary>
		public int equipUserID
		{ 
			get { return ( equipData != null ) ? equipData.equipUserID : -1; }
		}

		/// <summary>
		/// 装着ユーザーID.
		/// </summary>
		public int wearUserID 
		{ 
			get { return ( equipData != null ) ? equipData.wearUserID : -1; }
		}

		/// <summary>
		/// 装備済みか.
		/// </summary>
		public bool	isEquip 
		{ 
			get { return ( equipData != null ) ? equipData.IsEquip() : false; }
		}
		
		/// <summary>
		/// 装着済みか.
		/// </summary>
		public bool	isWear 
		{ 
			get { return ( equipData != null ) ? equipData.IsWear() : false; }
		}

		/// <summary>
		/// 装備の成長ステート.
		/// </summary>
		public NetOwnEquipData.VersionUpState	versionUpState 
		{ 
			get { return ( equipData != null ) ? equipData.versionUpState : NetOwnEquipData.VersionUpState.FillUp; }
		}

		/// <summary>
		/// 装備レアリティ.
		/// </summary>
		public DyConst.Rarity rarity 
		{ 
			get { return ( equipData != null ) ? (DyConst.Rarity)equipData.rarity : DyConst.Rarity.D; }
		}

		/// <summary>
		/// ボタン押下時のコールバック.
		/// </summary>
		public Action<CmnClotheListItem> onClickEquip { get; set; }
		
		/// <summary>
		/// NEWアイテムマーク.
		/// </summary>
		private CmnNewItem	m_newItem = null;
		
		/// <summary>
		/// NewMark描画管理.
		/// </summary>
		private ViewBase	m_newMarkView = null;
		
		/// <summary>
		/// SizeNGMark描画管理.
		/// </summary>
		private ViewBase	m_ngMarkView = null;

		/// <summary>
		/// レイアウトを設定してUVテーブルからUVデータを構築する.
		/// </summary>
		/// <param name="layout">Layout.</param>
		/// <param name="uvMan">UV manager.</param>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// NewMark&NGMarkの描画管理を取得
			LayoutUGUIRuntime view = GetComponent<LayoutUGUIRuntime>();
			// Keeps the layout's ViewBase for each mark so UpdateDisplay can show or hide the mark
			// through its enabled flag.
			m_newMarkView = view.FindViewBase( m_attachNewItem );
			m_ngMarkView = view.FindViewBase( m_ngMark );

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end, bracketing both loads and the first display
			// update.
			AddRefreshCount();

			// NewItemの準備.
			yield return StartCoroutine( Co_SetupNew() );

			// 画像の準備.
			yield return StartCoroutine( Co_SetupImage() );

			// 念のためクリア.
			characterData = null;
			// With the data cleared, the following UpdateDisplay draws the empty state: equip
			// state None, the image for equipID -1 at level 0, and both marks hidden.
			equipData = null;
			
			UpdateDisplay();

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// NewItem.
			if ( m_newItem != null )
			{
				// Returns the NEW mark instance through Co_FreePrefab and drops the reference, so
				// a later Co_SetupNew loads a fresh one.
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnNewItem, m_newItem.gameObject ) );
				m_newItem = null;
			}
			
			// 画像.
			m_equipIcon.Clear();
			while(m_equipIcon.doRefreshing) yield return null;

			SubRefreshCount();
		}
				
		/// <summary>
		/// 装備品NEW画像の作成.
		/// </summary>
		private IEnumerator Co_SetupNew()
		{
			if ( m_attachNewItem != null )
			{
				// NEW画像.
				yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnNewItem, (loadObj) =>
				{
					// Runs when the prefab has loaded; the parenting below uses m_newItem, so it
					// relies on this having been set by the time the load coroutine finishes.
					m_newItem = loadObj.GetComponent<CmnNewItem>();

				}, true ));

				// NEW画像の配置定位置を取得.
				AbsoluteLayout	attachAbs = layoutRuntime.FindViewBase(m_attachNewItem) as AbsoluteLayout;

				// 親を設定.
				DyUtility.SetParent( m_attachNewItem.transform, attachAbs, m_newItem.transform, false );
			}
		}

		/// <summary>
		/// 画像の準備.
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_SetupImage()
		{
			if ( m_equipIcon != null )
			{
				// Setup must reach isReady before Restart is called, and the coroutine returns
				// only after the loader stops refreshing.
				m_equipIcon.Setup( null );
				while( ! m_equipIcon.isReady ) yield return null;
				
				// 画像の更新を開始.
				m_equipIcon.Restart();
				while( m_equipIcon.doRefreshing ) yield return null;
			}
		}

		/// <summary>
		/// 表示を更新.
		/// </summary>
		public void UpdateDisplay()
		{
			if ( m_equipState != null )
			{
				if ( isWear )
				{
					// An item worn by this character shows the plain Wear badge; an item worn by
					// someone else also passes wearUserID along with Wear.
					if (  characterID == wearUserID ) m_equipState.SetState( EquipStateIcon.State.Wear );
					else m_equipState.SetState( EquipStateIcon.State.Wear, wearUserID );
				}
				else m_equipState.SetState( EquipStateIcon.State.None );
			}

			// 装備画像の設定.
			if ( m_equipIcon != null ) m_equipIcon.SetClosetItemImage( equipID, equipLv );
			
			// NEW画像表示設定.
			if(m_newMarkView != null)
			{
				// Toggles the ViewBase only, so the loaded NEW prefab stays parented under it
				// between updates.
				m_newMarkView.enabled = isNew;
			}
			
			// SIZENG画像表示設定.
			if(m_ngMarkView != null)
			{
				m_ngMarkView.enabled = isSizeNG;
			}
		}
		
		/// <summary>
		/// ボタンリセット.
		/// </summary>
		public void ResetButton()
		{
			if ( m_btnParts != null ) m_btnParts.ForceOffIdle();
		}

		/// <summary>
		/// タッチ不許可にする.
		/// </summary>
		public void SetLock()
		{
			if ( m_btnParts != null ) m_btnParts.Lock();
		}

		/// <summary>
		/// 装備ボタンが押された.
		/// </summary>
		public void OnClick_Equip()
		{
			// Passes the item itself so the handler can read equipData and the derived properties.
			if ( onClickEquip != null ) onClickEquip( this );
		}
	}
}
