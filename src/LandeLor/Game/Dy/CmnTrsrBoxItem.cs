/*
 * Represents one treasure box. It holds its index and revealed item, passes its index to
 * onClickSelect when pressed, plays the open animation, and picks its box texture from a UV table
 * built at layout initialisation. UpdateDisplay pushes the item ID and quantity into the attached
 * icon and sets each box image's UV rectangle. isPlayAnim lets the view wait for the open
 * animation to end.
 */
using System;
using System.Collections;
using LanbeTix.Gfx;
using LandeLor.Net;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// 宝箱アイテム（個）.
  /// </summary>
  public class CmnTrsrBoxItem : UIObject
  {
    private enum BoxState
    {
      Closed,
      Opened,
    }

    [SerializeField]
    RectTransform m_attachIcon;
    [SerializeField]
    private CmnTrsrBoxItemBtnParts m_btnParts;
    [SerializeField]
    RawImageEx[] m_uiBoxImgList;
    
    AbsoluteLayout m_absOpenAnim;
    /// <summary>
    /// Indexed [state, part]: the row is a BoxState value and the column is the image's position in
    /// m_uiBoxImgList.
    /// </summary>
    Rect[,] m_boxUVList;

    /// <summary>
    /// ボタン押下時に呼ばれるコールバック.
    /// </summary>
    public Action<int> onClickSelect { get; set; }


    /// <summary>
    /// レイアウトからの初期化.
    /// レイアウトのポジションなどを反映させる場合に使用する.
    /// </summary>
    /// <param name="layout">レイアウト.</param>
    /// <param name="uvMan">uvマネージャ.</param>
    /// <returns></returns>
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      base.InitializeFromLayout(layout, uvMan);

      AbsoluteLayout abs = layoutRuntime.FindViewBase(rectTransform) as AbsoluteLayout;
      if (abs != null)
      {
        m_absOpenAnim = abs.FindViewByExId("sw_treasure_box_box_01") as AbsoluteLayout;
      }

      // Two rows, one per BoxState value, each holding two parts.
      int stateMax = LanbeTix.Utility.EnumCount<BoxState>();
      int stateCountMax = 2;
      m_boxUVList = new Rect[stateMax,stateCountMax];
      for(int i=0; i<stateMax; i++)
      {
        for(int j=0; j<stateCountMax; j++)
        {
          // Names are 1-based with the part zero-padded, so row 0 part 0 reads box1_01 and row 1
          // part 1 reads box2_02.
          string name = string.Format("box{0}_{1:D2}", i+1, j+1);
          TexUVData uv = uvMan.GetUVData(name);
          // A name missing from the UV manager leaves an empty Rect in the table instead of
          // failing.
          m_boxUVList[i,j] = uv != null ? LayoutUGUIUtility.MakeUnityUVRect(uv) : new Rect();
        }
      }

      return true;
    }

    /// <summary>
    /// 再開.
    /// </summary>
    public override IEnumerator Co_Restart()
    {
      AddRefreshCount();

      if(m_absOpenAnim != null)
      {
        m_absOpenAnim.StartSiblingAnimDefault();
        // Waits one frame after resetting the animation before the refresh count is lowered.
        yield return null;
      }

      SubRefreshCount();
    }

    /// <summary>
    /// クリア.
    /// </summary>
    public override IEnumerator Co_Clear()
    {
      AddRefreshCount();
      SubRefreshCount();
      yield break;
    }

    /// <summary>
    /// アイテムアイコンの添付座標取得 Get.
    /// </summary>
    public RectTransform attachItemIcon { get { return m_attachIcon; } }

    /// <summary>
    /// アイテムアイコン Get or Set.
    /// </summary>
    public CmnItemItem itemIcon { get; set; }

    /// <summary>
    /// 宝箱の種類.
    /// </summary>
    public NetGetTreasure.eBoxType boxType { get; set; }

    /// <summary>
    /// With no open animation node this is false, so callers waiting on it do not block.
    /// </summary>
    public bool isPlayAnim { get { return m_absOpenAnim != null ? m_absOpenAnim.IsPlaying() : false; } }

    /// <summary>
    /// 表示するインデックス.
    /// </summary>
    public int index;

    /// <summary>
    /// アイテムID.
    /// </summary>
    public int itemID = -1;

    /// <summary>
    /// アイテム数量.
    /// </summary>
    public int itemQuantity;

    /// <summary>
    /// 開かれた時の処理.
    /// </summary>
    public void Open()
    {
      if(m_absOpenAnim != null)
      {
        m_absOpenAnim.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
      }
    }

    /// <summary>
    /// ボタン触り判定有効化・無効化.
    /// </summary>
    public void SetEnableTouch(bool _isEnable)
    {
      if (m_btnParts != null) { m_btnParts.SetEnableTouch(_isEnable); }
    }

    /// <summary>
    /// 表示更新.
    /// </summary>
    public void UpdateDisplay()
    {
      if (itemIcon != null)
      {
        itemIcon.itemID = itemID;
        itemIcon.itemNum = itemQuantity;
        itemIcon.UpdateDisplay();
      }

      // 自身の見た目のテクスチャの指定.
      if (m_uiBoxImgList != null && m_boxUVList != null)
      {
        var stateType = BoxState.Closed;
        switch (boxType)
        {
          // The row follows the box type, not whether the box was opened. A Rare box uses the
          // Opened row (box2_*), and any other type uses the Closed row (box1_*).
          case NetGetTreasure.eBoxType.Rare: { stateType = BoxState.Opened; } break;
        }

        for (int i=0; i<m_uiBoxImgList.Length; i++)
        {
          // Image i takes column i, so the table covers at most two images.
          m_uiBoxImgList[i].uvRect = m_boxUVList[(int)stateType, i];
        }
      }
    }

    /// <summary>
    /// ボタン押下時.
    /// </summary>
    public void OnClick_Select()
    {
      // Sends the 1-based index set by the view, which passes it on to the window's onClickBox
      // callback.
      if (onClickSelect != null) { onClickSelect(index); }
    }
  }
}
