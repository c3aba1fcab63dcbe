/*
 * Drives one treasure box slot in the event window. It holds an item ID, quantity, index and box
 * type, switches its two box images between normal and rare UVs, plays an opening animation, and
 * passes its index out through onClickSelect when its button part reports a decision.
 * InitializeFromLayout must run first, because it finds the animation view and fills the two UV
 * lists that UpdateDisplay indexes. Co_Restart and Co_Clear wrap their work in AddRefreshCount and
 * SubRefreshCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
  //==========================================================================
  /// <summary>
  /// 大号感謝祭 イベントトレジャーの "ボックスアイテム" クラス
  /// </summary>
  public class EvBigTrsrBoxItem : UIObject
  {
    //-------------------------------------------------------------------------
    // アイテムアイコンの取り付け先
    [SerializeField]
    RectTransform m_attachIcon;
    /// <summary>
    /// Button part whose decide transition calls OnClick_Select; SetEnableTouch goes through it.
    /// </summary>
    [SerializeField]
    EvBigTrsrBoxItemBtnParts m_btnParts;
    //-------------------------------------------------------------------------
    public System.Action<int> onClickSelect
    {
      set; get;
    }

    //---------------------------------------
    // ボックス画像の表示UVを調整する用のオブジェクト

    [SerializeField] LanbeTix.Gfx.RawImageEx  m_imgBox1;     // 動的UV管理
    [SerializeField] LanbeTix.Gfx.RawImageEx  m_imgBox2;     // 動的UV管理
    CmnItemItem                            m_itemIcon;    // アイテムアイコンのオブジェクト
    //---------------------------------------
    // ウィンドウの開始で演出を入れる用
    LanbeTix.Gfx.AbsoluteLayout m_absOpenAnim;

    // 箱の種類ごとのUVを管理するための配列
    List<Rect> m_uvBox1List;
    /// <summary>
    /// Each list gets exactly two entries, index 0 for normal and 1 for rare; a missing UV key
    /// leaves an empty Rect.
    /// </summary>
    List<Rect> m_uvBox2List;
    
    //-------------------------------------------------------------------------
    // 動的に更新する用（念のため保持しておく用）
    public int                                 itemID   = -1;
    public int                                 itemQuantity;
    public int                                 index;
    public LandeLor.Net.NetGetTreasure.eBoxType   boxType
    {
      set; get;
    }
    //-------------------------------------------------------------------------
    public override bool InitializeFromLayout( LanbeTix.Gfx.Layout _layout, LanbeTix.Gfx.TexUVListManager _uvMan)
    {
      base.InitializeFromLayout( _layout, _uvMan);

      //--------------------
      // ウィンドウの開始アニメーション管理用の View インスタンス取得
      LanbeTix.Gfx.AbsoluteLayout absSelf = this.layoutRuntime.FindViewBase(this.rectTransform) as LanbeTix.Gfx.AbsoluteLayout;
      if ( null != absSelf) {
        // Without the layout view or this child, Open and the start animation do nothing and
        // isPlayAnim stays false.
        m_absOpenAnim = absSelf.FindViewByExId("sw_treasure_box_box_01") as LanbeTix.Gfx.AbsoluteLayout;
      }
      
      //--------------------
      // UV 差し替え用の配列
      m_uvBox1List = new List<Rect>();
      m_uvBox2List = new List<Rect>();

      // Reads the keys box1_01, box1_02, box2_01 and box2_02; for example, i = 1 gives box1_02 and
      // box2_02.
      for ( int i = 0; i < 2; i++) {
        string keyName1 = string.Format( "box1_{0:D2}", i + 1);
        string keyName2 = string.Format( "box2_{0:D2}", i + 1);
        
        LanbeTix.Gfx.TexUVData uvData1 = _uvMan.GetUVData( keyName1);
        m_uvBox1List.Add( (null == uvData1) ? new Rect() : LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData1));
        LanbeTix.Gfx.TexUVData uvData2 = _uvMan.GetUVData( keyName2);
        m_uvBox2List.Add( (null == uvData2) ? new Rect() : LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData2));
      }

      return true;
    }

    //-----------------------------------------------------------------------------------------
    // 再開する際の追加処理
    public override IEnumerator Co_Restart()
    {
      // The counter is raised while the start animation is started and lowered after one frame;
      // the wait covers only that frame, not the whole animation.
      AddRefreshCount();

      // ウィンドウが表示開始するときのアニメーション
      if ( null != m_absOpenAnim) {
        m_absOpenAnim.StartSiblingAnimDefault();
        yield return null;
      }

      SubRefreshCount();
    }
    //-----------------------------------------------------------------------------------------
    // 終了する際の追加処理
    public override IEnumerator Co_Clear()
    {
      AddRefreshCount();

      // Nothing is cleared, but the counter pair keeps the same bracketing as Co_Restart.
      SubRefreshCount();
      yield break;
    }
    //-----------------------------------------------------------------------------------------
    public RectTransform attachItemIcon
    {
      get { return this.m_attachIcon;}
    }
    //-----------------------------------------------------------------------------------------
    public CmnItemItem itemIcon
    {
      set
      {
        m_itemIcon = value;
      }
      get
      {
        return m_itemIcon;
      }
    }
    //---------------------------------------
    // ウィンドウの開始で演出中か？の情報
    public bool isPlayAnim
    {
      get
      {
        if ( null != m_absOpenAnim) {
          return m_absOpenAnim.IsPlaying();
        }
        return false;
      }
    }
    //-----------------------------------------------------------------------------------------
    public void Open()
    {
      if ( null != m_absOpenAnim) {
        m_absOpenAnim.StartSiblingAnimGoStop( "go_bot_on", "st_bot_decide");
      }
    }
    //-----------------------------------------------------------------------------------------
    public void SetEnableTouch( bool _isEnable)
    {
      if ( this.m_btnParts != null) {
        this.m_btnParts.SetEnableTouch( _isEnable);
      }
    }
    //-----------------------------------------------------------------------------------------
    public void UpdateDisplay()
    {
      // The icon is updated only when one has been assigned from outside through itemIcon.
      if ( null != m_itemIcon) {
        m_itemIcon.itemID = this.itemID;
        m_itemIcon.itemNum = this.itemQuantity;
        m_itemIcon.UpdateDisplay();
      }

      //---------------------
      // 箱の種類に応じて描画するUVを差し替える
      int _param = 0;
      // Rare maps to UV index 1 and every other box type to index 0, matching the two entries
      // built in InitializeFromLayout.
      switch ( boxType)
      {
        case NetGetTreasure.eBoxType.Rare: // レア
          _param = 1;
          break;
        default:
          _param = 0;
          break;
      }
      m_imgBox1.uvRect = m_uvBox1List[_param];
      m_imgBox2.uvRect = m_uvBox2List[_param];
    }

    //-----------------------------------------------------------------------------------------
    // ボタンから通知して
    public void OnClick_Select()
    {
      // 叩いた時に自身のインデックスを外側に伝えて制御する
      if ( null != this.onClickSelect) {
        // Nothing happens when no handler is set; passing the index lets one handler serve every
        // box.
        this.onClickSelect( this.index);
      }
    }
    //-------------------------------------------------------------------------
  }
}
