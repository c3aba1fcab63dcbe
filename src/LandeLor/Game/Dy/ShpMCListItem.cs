/*
 * One product tile in the MC purchase list. Restart loads a CmnSaleItem prefab under m_attachSale,
 * and clear frees it. UpdateDisp draws everything from productData: image, title, price, panel
 * texture, sale period and whether the button can be pressed. The read-only properties turn a
 * missing productData into empty, zero or false values. The button part calls OnClick_Item, which
 * reports this item's index to onClickItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップアイテム（MC） ※ Btn:ShpMCListItemBtnParts
	/// </summary>
	public class ShpMCListItem : UIObject
	{
		/// <summary>
		/// クリック通知
		/// </summary>
		public Action<int> onClickItem
		{
			get;
			set;
		}

		// パネルテクスチャ
		private enum PanelTex
		{
			/// <summary>
			/// These values double as indexes into m_panelUVs, so their order must match the UV
			/// setup.
			/// </summary>
			Normal = 0,		// 通常
			Sale,			// セール
			StartDash,      // スタートダッシュ
		}

		[SerializeField]
		private RectTransform m_attachSale;

		[SerializeField]
		private LoadImageIcon m_uiImage;

		[SerializeField]
		private Text m_uiContent;

		[SerializeField]
		private ManualNumberDigit m_uiPrice;

		[SerializeField]
		private RawImageEx m_uiPanelImage;

		[SerializeField]
		private Text[] m_uiPeriodText;

		[SerializeField]
		private ShpMCListItemBtnParts m_button;

		private CmnSaleItem m_uiSale = null;

		private Rect[] m_panelUVs;
		private Rect[] m_quantityImageUVs;

		//---------------------------------------------------------------------
		/// <summary>
		/// 初期化処理：レイアウト情報から初期化(必要に応じてoverrideすること)
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// アニメのレイアウトビュー
			m_animInOutAbs = layout.FindViewByExId("root_shop_mc_btn_sel_list_btn") as AbsoluteLayout;
			// The tile starts on the go_in animation as soon as the view is found.
			m_animInOutAbs.StartSiblingAnimGoStop("go_in", "go_in");

			// One rect per PanelTex value, so the three entries are filled below.
			m_panelUVs = new Rect[LanbeTix.Utility.EnumCount<PanelTex>()];

			TexUVData uv = uvMan.GetUVData( "buy_sel_btn" );
			m_panelUVs[(int)PanelTex.Normal] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			
			uv = uvMan.GetUVData("buy_sel_btn_value");
			m_panelUVs[(int)PanelTex.Sale] = LayoutUGUIUtility.MakeUnityUVRect(uv);

			uv = uvMan.GetUVData("buy_sel_btn_value2");
			m_panelUVs[(int)PanelTex.StartDash] = LayoutUGUIUtility.MakeUnityUVRect(uv);

			return true;
		}

		/// <summary>
		/// リスタート処理：Co_Opened中のみ動作可能
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupSale());

			SubRefreshCount();
		}

		/// <summary>
		/// クリア処理：Co_Opened中のみ動作可能
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Prefabの破棄
			if (m_uiSale != null)
			{
				// Set to null after freeing, so UpdateDisp skips the sale item and a later restart
				// loads a fresh prefab.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnSaleItem, m_uiSale.gameObject));
				m_uiSale = null;
			}

			SubRefreshCount();
		}

		//-------------------------------------------------------------------------------------------------
		/// <summary>
		/// Sale用Prefabの生成
		/// </summary>
		private IEnumerator Co_SetupSale()
		{
			if (m_attachSale != null)
			{
				// The load callback stores the component. The parenting below relies on that
				// callback having run before the load coroutine returns.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnSaleItem, (GameObject loadObj) => {
					m_uiSale = loadObj.GetComponent<CmnSaleItem>();
				}, true));
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachSale) as AbsoluteLayout;

				DyUtility.SetParent(m_attachSale.transform, attachAbs, m_uiSale.transform, false);
			}
		}

		/// <summary>
		/// インデックス
		/// </summary>
		public int index
		{
			get; set;
		}

		/// <summary>
		/// 商品情報
		/// </summary>
		public PurchaseProductData productData
		{
			get; set;
		}

		/// <summary>
		/// タイトルテキスト
		/// </summary>
		public string contentText
		{
			get
			{
				return (productData != null) ? productData.title : string.Empty;
			}
		}

		/// <summary>
		/// 個数
		/// </summary>
		public int contentQuantity
		{
			get
			{
				return (productData != null) ? productData.quantity : 0;
			}
		}

		/// <summary>
		/// 価格
		/// </summary>
		public int price
		{
			get
			{
				return (productData != null) ? productData.price : 0;
			}
		}

		/// <summary>
		/// セールかどうか
		/// </summary>
		public bool isSale
		{
			get
			{
				return (productData != null) ? productData.isSale : false;
			}
		}

		/// <summary>
		/// パスパックかどうか
		/// </summary>
		public bool isPassPack
		{
			get
			{
				return (productData != null) ? productData.packType == ProductPack.Pass : false;
			}
		}

		/// <summary>
		/// スタートダッシュパックかどうか
		/// </summary>
		public bool isStartDashPack
		{
			get
			{
				return (productData != null) ? productData.packType == ProductPack.StartDash : false;
			}
		}

		/// <summary>
		/// 売り切れかどうか
		/// </summary>
		public bool isSoldout
		{
			get
			{
				// Only a limit of exactly zero counts as sold out; a missing product is never sold
				// out.
				return (productData != null) ? productData.limitCount == 0 : false;
			}
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void UpdateDisp()
		{
			// テクスチャ切り替え
			if (m_uiImage != null)
			{
				// Unlike the properties, this reads productData directly, so productData must be
				// set before UpdateDisp runs with an image present.
				int textureID = PurchaseController.GetTextureIDFromProductID(productData.productID);
				m_uiImage.SetImage(TextureLoader.TextureType.ShopMCPanel, textureID);
			}

			// 商品名テキスト読み込み
			if (m_uiContent != null)
			{
				m_uiContent.text = contentText;
			}

			if (m_uiPrice != null)
			{
				m_uiPrice.SetNumber(price, false);
			}

			if (m_uiSale != null)
			{
				// The sale prefab is hidden here whatever the product's sale state.
				m_uiSale.SetEnable(false);
			}

			// パネル各種切り替え
			if (m_uiPanelImage != null)
			{
				// パネル
				if (isStartDashPack)
				{
					// StartDash takes priority over the other flags. Otherwise a sale or pass pack
					// gets the Sale panel; a pass pack that is not on sale still uses it.
					m_uiPanelImage.uvRect = m_panelUVs[(int)PanelTex.StartDash];
				}
				else if( isSale || isPassPack )
				{
					m_uiPanelImage.uvRect = m_panelUVs[(int)PanelTex.Sale];
				}
				else
				{
					m_uiPanelImage.uvRect = m_panelUVs[(int)PanelTex.Normal];
				}
			}

			// 期限切り替え
			if (m_uiPeriodText != null)
			{
				// Every period label shows the same text, built from the sale end date. All of
				// them are hidden when the product is not on sale.
				if ( isSale ) {
					string str = PurchaseController.GetPeriodText(productData.endSaleDate);
					for (int i = 0; i < m_uiPeriodText.Length; i++) {
						Text text = m_uiPeriodText[i];
						text.enabled = true;
						text.text = str;
					}
				} else {
					for (int i = 0; i < m_uiPeriodText.Length; i++) {
						Text text = m_uiPeriodText[i];
						text.enabled = false;
					}
				}
				
			}

			// 売り切れかどうか
			if (isSoldout)
			{
				// A sold-out product locks the button with SetImpossibleTouch and disables touch.
				// Otherwise the button goes back to off idle with touch on, so a product that
				// becomes available again can be pressed.
				m_button.SetImpossibleTouch();
				m_button.SetEnableTouch(false);
			}
			else
			{
				m_button.ForceOffIdle();
				m_button.SetEnableTouch(true);
			}
		}

		/// <summary>
		/// 表示状態ON/OFF
		/// </summary>
		public void SetAppeared( bool isAppeared )
		{
			// Picks st_in when appeared and st_wait otherwise; nothing happens if there is no
			// animation view.
			if( m_animInOutAbs != null ) {
				if( isAppeared ) {
					m_animInOutAbs.StartSiblingAnimGoStop( "st_in", "st_in" );
				} else {
					m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
				}
			}
		}

		/// <summary>
		/// アイテムがクリックされた
		/// </summary>
		public void OnClick_Item()
		{
			if( onClickItem != null ) {
				// Reports the index set by the list, not productData, so the receiver must look
				// the product up itself.
				onClickItem( index );
			}
		}
	}
}
