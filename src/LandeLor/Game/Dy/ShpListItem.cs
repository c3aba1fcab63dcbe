/*
 * One row of the purchase list, built on the common item icon. Layout initialization picks up the
 * in/out animation node, the background that shows the remaining count, and one background UV per
 * LimitedType. Co_Restart loads the item icon, NEW and SALE prefabs one after another and attaches
 * them to their attach points, and Co_Clear frees them. Callers set itemData, index and mode, then
 * call UpdateDisp, which reads every value through properties that fall back to empty, zero, -1 or
 * false when itemData is null. A tap passes this row's index to onCliskItem.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

using LandeLor.Net;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 購入リストのアイテム.
	/// </summary>
	public class ShpListItem : CmnItemItem 
	{
		/// <summary>
		/// 使用画像の列挙体.
		/// </summary>
		enum LimitedType
		{
			/// <summary>
			/// 通常用.
			/// </summary>
			Common,
			/// <summary>
			/// 期間限定用.
			/// </summary>
			Limited,
		}

		/// <summary>
		/// モード.
		/// </summary>
		public enum Mode
		{
			/// <summary>
			/// ミスリル.
			/// </summary>
			MC,
			/// <summary>
			/// 女神の聖晶石.
			/// </summary>
			Jewel,
		}

		// ----------------------------------------------

		/// <summary>
		/// 使用する画像名の一覧 [ 通常 , 期間限定 ].
		/// </summary>
		static string[] s_texNameList = new string[]
		{
			"buy_sel_btn",
			"buy_sel_btn_ev",
		};

		// ----------------------------------------------

		/// <summary>
		/// アイコン.
		/// </summary>
		[SerializeField]
		RectTransform	m_attachIcon;
		
		// ----------------------------------------------

		/// <summary>
		/// アイコン.
		/// </summary>
		[SerializeField]
		RectTransform	m_attachNew;

		// ----------------------------------------------

		/// <summary>
		/// アイコン.
		/// </summary>
		[SerializeField]
		RectTransform	m_attachSale;

		// ----------------------------------------------

		/// <summary>
		/// 通貨アイコン.
		/// </summary>
		[SerializeField]
		LoadImageIcon	m_uiCurrencyIcon;

		// ----------------------------------------------

		/// <summary>
		/// 名前.
		/// </summary>
		[SerializeField]
		Text	m_uiName;

		// ----------------------------------------------

		/// <summary>
		/// 説明.
		/// </summary>
		[SerializeField]
		Text	m_uiDescription;

		// ----------------------------------------------

		/// <summary>
		/// 所持個数.
		/// </summary>
		[SerializeField]
		ManualNumberDigit m_uiHaveQuantity;

		// ----------------------------------------------

		/// <summary>
		/// 残り個数.
		/// </summary>
		[SerializeField]
		ManualNumberDigit	m_uiRestQuantity;

		// ----------------------------------------------

		/// <summary>
		/// 値段.
		/// </summary>
		[SerializeField] 
		ManualNumberDigit	m_uiPrice;

		// ------------------------------------------------------------

		/// <summary>
		/// 背景.
		/// </summary>
		[SerializeField]
		RawImageEx	m_uiBack;

		// ------------------------------------------------------------

		/// <summary>
		/// 装備アイテム.
		/// </summary>
		CmnItemItem		m_uiIcon;

		/// <summary>
		/// 装備アイテム.
		/// </summary>
		CmnNewItem		m_uiNew;

		/// <summary>
		/// 装備アイテム.
		/// </summary>
		CmnSaleItem		m_uiSale;

		// ------------------------------------------------------------

		/// <summary>
		/// 残り個数の BG.
		/// </summary>
		ViewBase m_restQuantityBG;

		// ------------------------------------------------------------

		/// <summary>
		/// 背景UV
		/// </summary>
		Rect[]	m_backUVs;

		// ----------------------------------------------

		/// <summary>
		/// 使用する通貨
		/// </summary>
		public Mode mode;

		// ----------------------------------------------
		// property action methods

		public System.Action<int> onCliskItem { get; set; }

		// ----------------------------------------------
		// methods

		/// <summary>
		/// 初期化処理. (Sceneから外されたときには呼ばれない＝終了処理はされない)
		/// </summary>
		/// <param name="layout">Layout.</param>
		/// <param name="uvMan">Uv man.</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// The base result is ignored and this override returns true, which marks
			// initialization as done in one pass.
			base.InitializeFromLayout(layout, uvMan);

			// アニメーション
			m_animInOutAbs = layout.FindViewByExId("root_shop_btn_sel_sciobj_list_btn") as AbsoluteLayout;

			// 残り回数を表示する BG
			m_restQuantityBG = layout.FindViewByExId("sw_shop_btn_sel_exchange_base");

			// The array length comes from Utility.EnumCount<LimitedType>() and slot i reads
			// s_texNameList[i], so the name list must have at least as many entries as that count,
			// in the same order as the enum.
			m_backUVs = new Rect[ Utility.EnumCount<LimitedType>() ];
			for( int i = 0; i < m_backUVs.Length; i ++ )
			{
				// ファイル名と、中身を解析し、ＵＶ値を反映する
				TexUVData uvData = uvMan.GetUVData( s_texNameList[ i ] );
				if( uvData != null )
				{
					m_backUVs[ i ] = LayoutUGUIUtility.MakeUnityUVRect( uvData );
				} else {
					// A texture with no UV data gets an empty zero rect rather than leaving the
					// slot unset, so UpdateDisp can index any slot.
					m_backUVs[ i ] = new Rect( 0, 0, 0, 0 );
				}

			}

			// 所持数は別で表示しているので無効にしておく
			var haveQuantityNode = layout.FindViewByExId("sw_shop_kounyusu_num_r");
			// The node may be absent from a layout, so it is hidden only when found.
			if ( haveQuantityNode != null ) {
				haveQuantityNode.enabled = false;
			}

			return true;
		}

		/// <summary>
		/// メニュー開始時の挙動.
		/// </summary>
		/// <returns>The restart.</returns>
		public override IEnumerator Co_Restart()
		{
			// The refresh counter stays raised while all three prefabs load one after another,
			// each waiting for the one before it.
			AddRefreshCount();

			yield return StartCoroutine( Co_SetupIcon() );
			yield return StartCoroutine( Co_SetupNew() );
			yield return StartCoroutine( Co_SetupSale() );

			SubRefreshCount();
		}

		/// <summary>
		/// メニュー終了時の挙動.
		/// </summary>
		/// <returns>The clear.</returns>
		public override IEnumerator Co_Clear()
		{
			// Each prefab is freed under the same asset type it was loaded with, and its field is
			// cleared. UpdateDisp then skips it until Co_Restart loads it again.
			AddRefreshCount();

			// アイコン
			if ( m_uiIcon != null )
			{
				yield return StartCoroutine( Co_FreePrefab( Common.UIAssetManager.Type.CmnItemItem, m_uiIcon.gameObject ) );

				m_uiIcon = null;
			}

			// アイコン
			if ( m_uiNew != null )
			{
				yield return StartCoroutine( Co_FreePrefab( Common.UIAssetManager.Type.CmnNewItem, m_uiNew.gameObject ) );

				m_uiNew = null;
			}

			// アイコン
			if ( m_uiSale != null )
			{
				yield return StartCoroutine( Co_FreePrefab( Common.UIAssetManager.Type.CmnSaleItem, m_uiSale.gameObject ) );

				m_uiSale = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// アイコンの構築.
		/// </summary>
		/// <returns>The setup icon.</returns>
		IEnumerator Co_SetupIcon()
		{
			// With no attach point set, nothing is loaded and m_uiIcon stays null, which
			// UpdateDisp allows for.
			if ( m_attachIcon != null )
			{
				yield return StartCoroutine( Co_LoadUIObjectPref( Common.UIAssetManager.Type.CmnItemItem,
					(GameObject loadObj) =>
					{
						m_uiIcon = loadObj.GetComponent<CmnItemItem>();
					},
					true ) );

				// 親子関係の設定
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachIcon ) as AbsoluteLayout;
				DyUtility.SetParent( m_attachIcon, attachAbs, m_uiIcon.transform, false );
			}
		}
		
		/// <summary>
		/// NEW アイコンの構築.
		/// </summary>
		/// <returns>The setup icon.</returns>
		IEnumerator Co_SetupNew()
		{
			if ( m_attachNew != null )
			{
				// This follows the same load-then-attach steps as the item icon, for the NEW
				// badge. UpdateDisp later shows or hides the badge from isNew.
				yield return StartCoroutine( Co_LoadUIObjectPref( Common.UIAssetManager.Type.CmnNewItem,
					(GameObject loadObj) =>
					{
						m_uiNew = loadObj.GetComponent<CmnNewItem>();
					},
					true ) );

				// 親子関係の設定
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachNew ) as AbsoluteLayout;
				DyUtility.SetParent( m_attachNew, attachAbs, m_uiNew.transform, false );
			}
		}
		
		/// <summary>
		/// SALE アイコンの構築.
		/// </summary>
		/// <returns>The setup icon.</returns>
		IEnumerator Co_SetupSale()
		{
			if ( m_attachSale != null )
			{
				// This follows the same load-then-attach steps for the SALE badge. UpdateDisp
				// later shows or hides it from isSale.
				yield return StartCoroutine( Co_LoadUIObjectPref( Common.UIAssetManager.Type.CmnSaleItem,
					(GameObject loadObj) =>
					{
						m_uiSale = loadObj.GetComponent<CmnSaleItem>();
					},
					true ) );

				// 親子関係の設定
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachSale ) as AbsoluteLayout;
				DyUtility.SetParent( m_attachSale, attachAbs, m_uiSale.transform, false );
			}
		}

		// ------------------------------------------------------------
		// refresh disp

		/// <summary>
		/// データにインスタンスのアクセッサ.
		/// </summary>
		public int index { get; set; }

		/// <summary>
		/// 交換アイテム情報.
		/// </summary>
		public NetExchangeItemData itemData {  get; set; }

		/// <summary>
		/// ストアID.
		/// </summary>
		public string storeID
		{
			get
			{
				// An empty string stands for no item. storeItemDescriptionText compares against it
				// to skip the message lookup.
				if ( itemData != null )
				{
					return itemData.storeItemID;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// アイテムID.
		/// </summary>
		public int itemID
		{
			get
			{
				if ( itemData != null )
				{
					return itemData.itemID;
				}
				// -1 marks no item, and UpdateDisp passes it on to both the base itemID and the
				// loaded icon.
				return -1;
			}
		}

		/// <summary>
		/// 名前.
		/// </summary>
		public string nameText
		{
			get
			{
				if ( itemData != null )
				{
					string text = string.Empty;
					// For a quantity of 2 or more, the multi-name message is used as a format
					// string, with the item name as argument 0 and the quantity as argument 1. A
					// quantity of 0 or 1 shows the bare item name.
					if( 2 <= itemData.quantity )
					{
						// 複数化多言語対応
						text = Singleton<LanbeTix.MessageManager>.Instance.GetMessage(
							"item", "item_name_multi" );
						// 複数化多言語 - フォーマット
						text = string.Format( text, DyUtility.GetItemName(itemData.itemID), itemData.quantity );
					} else
					{
						text = DyUtility.GetItemName(itemData.itemID);
					}
					return text;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 説明.
		/// </summary>
		public string descriptionText
		{
			get
			{
				if ( itemData != null && LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank( "item" ) )
				{
					// The key pads itemID to seven digits. For example, item 42 gives
					// item_desc_0000042, and no item gives item_desc_-000001.
					string textKey = string.Format( "item_desc_{0:D7}", itemID );

					return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage(
						"item",
						textKey );
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// ストアアイテム説明文.
		/// </summary>
		public string storeItemDescriptionText
		{
			get
			{
				// The key appends the raw store ID. For example, store ID abc gives
				// store_item_desc_abc.
				if( storeID != string.Empty )
				{
					string text = string.Format( "store_item_desc_{0}", storeID );

					return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage(
						"item",
						text );
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 所持数.
		/// </summary>
		public int haveQuantity
		{
			get
			{
				// The owned count comes from the user database, not from itemData. It is 0 when
				// the item, the database or its user is missing.
				if ( itemData != null && SingletonBehaviour<Common.Database>.Instance != null && SingletonBehaviour<Common.Database>.Instance.user != null )
				{
					return SingletonBehaviour<Common.Database>.Instance.user.GetOwnDataQuantity( itemData.itemID );
				}
				return 0;
			}
		}

		/// <summary>
		/// 値段.
		/// </summary>
		public int price
		{
			get
			{
				if ( itemData != null )
				{
					return itemData.price;
				}
				return 0;
			}
		}

		/// <summary>
		/// NEW.
		/// </summary>
		public bool isNew
		{
			get
			{
				if ( itemData != null )
				{
					return itemData.isNew;
				}
				return false;
			}
		}
		
		/// <summary>
		/// SALE.
		/// </summary>
		public bool isSale
		{
			get
			{
				if( itemData != null )
				{
					return itemData.isSale;
				}
				return false;
			}
		}

		/// <summary>
		/// 期間限定.
		/// </summary>
		/// <value><c>true</c> if this instance is limited; otherwise, <c>false</c>.</value>
		public bool isLimited
		{
			get
			{
				if ( itemData != null )
				{
					return itemData.isLimited;
				}
				return false;
			}
		}

		/// <summary>
		/// 回数制限あるフラグです.
		/// </summary>
		/// <value><c>true</c> if this instance is exist limit count; otherwise, <c>false</c>.</value>
		public bool isExistLimitCount
		{
			get
			{
				return itemData != null ? itemData.isExistLimitCount : false;
			}
		}

		/// <summary>
		/// 残りの回数制限.
		/// </summary>
		/// <value>The rest limit count.</value>
		public int restLimitCount
		{
			get
			{
				// This is 0 when no item is set. UpdateDisp shows it only when isExistLimitCount
				// is true.
				return itemData != null ? itemData.restCount : 0;
			}
		}

		// ----------------------------------------------
		// Public functions

		/// <summary>
		/// 外観の表示を更新する.
		/// </summary>
		public void UpdateDisp()
		{
			// アイテムアイコンはそれ自体のUpdateDispを呼ぶ
			base.itemID = itemID;
			// The base item display is refreshed first with this row's itemID. The separately
			// loaded icon then gets the same ID with an itemNum of 0.
			base.UpdateDisplay();
			
			if ( m_uiIcon != null )
			{
				m_uiIcon.itemID = itemID;
				m_uiIcon.itemNum = 0;
				m_uiIcon.UpdateDisplay();
			}

			// 通貨アイコン
			if( m_uiCurrencyIcon != null )
			{
				// Each mode shows a fixed item ID with a count of 1 on the currency icon. Any
				// other value leaves the icon as it was.
				switch( mode )
				{
				case Mode.MC:
					m_uiCurrencyIcon.SetItemImage( 1000001, 1 );
					break;
				case Mode.Jewel:
					m_uiCurrencyIcon.SetItemImage( 2000001, 1 );
					break;
				}
			}

			// 名前
			if ( m_uiName != null )
			{
				m_uiName.text = nameText;
			}
			// 説明
			if ( m_uiDescription != null )
			{
				m_uiDescription.text = storeItemDescriptionText;
			}

			// 所持数
			if ( m_uiHaveQuantity != null )
			{
				// The have-quantity counter is switched on every time, and the number is written
				// only if the counter reports itself enabled afterwards.
				m_uiHaveQuantity.SetEnable( true );
				if ( m_uiHaveQuantity.GetEnable() )
				{
					m_uiHaveQuantity.SetNumber( haveQuantity, false );
				}
			}
			// 残り
			if ( m_uiRestQuantity != null )
			{
				// The remaining-count number and its background below both follow
				// isExistLimitCount, so rows without a purchase limit hide both.
				m_uiRestQuantity.SetEnable( isExistLimitCount );
				if ( m_uiRestQuantity.GetEnable() )
				{
					m_uiRestQuantity.SetNumber( restLimitCount, false );
				}
			}

			// 値段
			if ( m_uiPrice != null )
			{
				m_uiPrice.SetNumber( price, false );
			}

			// NEW表示
			if ( m_uiNew != null )
			{
				m_uiNew.SetEnable( isNew );
			}

			// SALE表示
			if ( m_uiSale != null )
			{
				m_uiSale.SetEnable( isSale );
			}

			// 背景
			if ( m_uiBack != null && m_backUVs != null )
			{
				// Limited items use UV slot 1 and all others slot 0. For example, isLimited true
				// picks the rect built from buy_sel_btn_ev.
				int typeIndex = isLimited ? (int)LimitedType.Limited : (int)LimitedType.Common;

				m_uiBack.uvRect = m_backUVs[ typeIndex ];
			}

			// 残り回数を表示する BG
			if( m_restQuantityBG != null )
			{
				m_restQuantityBG.enabled = isExistLimitCount;
			}
		}

		/// <summary>
		/// Appears.( OutSetting 終了後に呼び出す)
		/// </summary>
		public void SetAppeared( bool isAppeared )
		{
			if ( m_animInOutAbs != null )
			{
				// An appeared row is set to st_in and a hidden row to st_wait, each with the same
				// state for go and stop. This does nothing if the animation node was not found
				// during initialization.
				if ( isAppeared )
				{
					m_animInOutAbs.StartSiblingAnimGoStop( "st_in", "st_in" );
				} else
				{
					m_animInOutAbs.StartSiblingAnimGoStop( "st_wait", "st_wait" );
				}
			}
		}

		// ----------------------------------------------
		// Button events

		/// <summary>
		/// ボタン動作.
		/// </summary>
		public void OnClick_Item()
		{
			// This reports the row index, not the item ID, so the listener maps it back to its own
			// data.
			if( onCliskItem != null )
			{
				onCliskItem( index );
			}
		}
	}
}
