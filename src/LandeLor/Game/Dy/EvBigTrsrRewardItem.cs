/*
 * Fills one reward panel of the event treasure window. It keeps an item ID, quantity, panel type
 * and obtained flag, and UpdateDisplay turns these into the title text, item image, obtained mark
 * and background UV. InitializeFromLayout must run first to build one background UV per PanelType
 * value and to find the reward_get view.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
  //==========================================================================
  /// <summary>
  /// 大号感謝祭 イベントトレジャーの "報酬パネル" クラス
  /// 各報酬に対応したパネル枠要素( UIObject のクラス)
  /// </summary>
  public class EvBigTrsrRewardItem : UIObject
  {
    //-------------------------------------------------------------------------
    [SerializeField] Text               m_uiTitle;
    [SerializeField] LoadImageIcon      m_uiImage; 
    [SerializeField] LanbeTix.Gfx.RawImageEx m_uiBG;
    UnityEngine.Rect[] m_bgUVs;

    //-------------------------------------------------------------------------
    // 動的に更新する用（念のため保持）
    public int                                panelType;
    public int                                itemID = -1;
    public int                                itemQuantity;
    public bool                          isGet; // 既に獲得しているか？
    LanbeTix.Gfx.ViewBase                        m_viewGetMark;
    //-------------------------------------------------------------------------
    /// <summary>
    /// メインロジック開始前に呼ばれる(レイアウト情報から必要な参照先を抽出)
    /// </summary>
    public override bool InitializeFromLayout( LanbeTix.Gfx.Layout _layout, LanbeTix.Gfx.TexUVListManager _uvMan)
    {
      base.InitializeFromLayout( _layout, _uvMan);

      const string _format = "reward_base_{0:D2}";
      StringBuilder sb = new StringBuilder( _format.Length + 8);
      // The array length equals the number of PanelType values; index i reads the key
      // reward_base_{i+1}, so i = 0 gives reward_base_01, and a missing key gives an empty Rect.
      m_bgUVs = new Rect[ LanbeTix.Utility.EnumCount<NetTreasureItemData.PanelType>()];
      for ( int i = 0; i < m_bgUVs.Length; i++) {
        LanbeTix.StringExtension.Clear( sb);
        sb.AppendFormat( "reward_base_{0:D2}", i + 1);

        LanbeTix.Gfx.TexUVData uvData = _uvMan.GetUVData( sb.ToString());
        m_bgUVs[i] = (null == uvData) ? new Rect() : LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData);
      }

      // チェックマーク
      LanbeTix.Gfx.AbsoluteLayout absSelf = this.layoutRuntime.FindViewBase(this.rectTransform) as LanbeTix.Gfx.AbsoluteLayout;
      if ( null != absSelf) {
        m_viewGetMark = absSelf.FindViewById( "reward_get");
      }

      return true;
    }
    //-------------------------------------------------------------------------
    // 画面上に表示する報酬の名前を組み立てる
    public string titleText
    {
      get
      {
        string _text = string.Empty;
        // An itemID of -1 means no item and gives an empty title; a quantity above 1, for example
        // 3, uses the item_name_multi template with the name and the count.
        if ( -1 != this.itemID) {
          if ( 1 < this.itemQuantity) {
            _text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("item", "item_name_multi");
            // &1 にはアイテム名 &2 に数量のテキストを指定する
            _text = string.Format( _text, DyUtility.GetItemName( this.itemID), this.itemQuantity);
          } else {
            _text = DyUtility.GetItemName( this.itemID);
          }
        }

        return _text;
      }
    }
    //-------------------------------------------------------------------------
    public void UpdateDisplay()
    {
      if ( null != m_uiTitle) {
        m_uiTitle.text = this.titleText;
      }
      if ( null != m_uiImage) {
        if ( -1 != itemID) {
          m_uiImage.SetItemImage( this.itemID, 1);
        }
      }
      if ( null != m_viewGetMark) {
        // The obtained mark is shown only while isGet is true.
        m_viewGetMark.enabled = this.isGet;
      }
      if ( null != m_uiBG && null != m_bgUVs) {
        // An out-of-range panelType is clamped: -2 uses the first background, and any value past
        // the end uses the last.
        int _id = Mathf.Clamp( panelType, 0, m_bgUVs.Length - 1);
        m_uiBG.uvRect = m_bgUVs[ _id];
      }
    }
    //-------------------------------------------------------------------------
  }
}
