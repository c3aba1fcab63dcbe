/*
 * Draws the treasure window's contents: the reward list, the selectable boxes, the explanation
 * text and the player's MC total. Co_Restart prepares each box with a 1-based index, no item and
 * an item icon prefab, and Co_Clear undoes that. The owning window pushes settings through the Set
 * methods and then calls Refresh. Its coroutine fills the rewards, opens the box whose index
 * matches the opened ID, and locks input once an only-once box has been used. It waits for the
 * animations before clearing isRefreshing_, and box, shop and close presses go up through the
 * three callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// 共通:宝箱ウィンドウ.内部画面制御.
  /// </summary>
  public class CmnTreasureWindowView : UIObject
  {
    [SerializeField]
    ManualNumberDigit m_uiHaveMC;
    [SerializeField]
    Text m_uiMessage;
    [SerializeField]
    List<CmnTrsrRewardItem> m_rewardItemList;
    [SerializeField]
    List<CmnTrsrBoxItem> m_boxItemList;

    /// <summary>
    /// 宝箱で開けた際のBoxID位置.
    /// </summary>
    int m_openBoxID;
    /// <summary>
    /// 宝箱の必要MC.
    /// </summary>
    int m_costMC;
    /// <summary>
    /// 宝箱,種類.
    /// </summary>
    NetGetTreasure.eBoxType m_boxType;

    /// <summary>
    /// 1回のみ開けることが出来るかいなか
    /// </summary>
    bool m_isOpenOnlyOnce;

    /// <summary>
    /// SetTreasureData adds the caller's entries into these lists, so clearing the caller's lists
    /// later does not empty them.
    /// </summary>
    List<NetTreasureItemData> m_treasureItemList = new List<NetTreasureItemData>();
    public List<NetGetItemData> m_getItemList = new List<NetGetItemData>();

    /// <summary>
    /// 閉じるボタン押下時に呼ばれるコールバック.
    /// </summary>
    public Action onClickClose { get; set; }

    /// <summary>
    /// ショップボタン押下時に呼ばれるコールバック.
    /// </summary>
    public Action onClickShopMC { get; set; }

    /// <summary>
    /// 宝箱押下時に呼ばれるコールバック.
    /// </summary>
    public Action<int> onClickBox { get; set; }

    /// <summary>
    /// Looked up in InitializeFromLayout and shown only when the box can be opened once.
    /// </summary>
    ViewBase m_vbOnlyOnceMessage; //<! 一回しか開けれない時のメッセージ.
    ViewBase[] m_vbCostConnections; //<! コストをかける時(コネクション)のViewBabseリスト.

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

      m_animInOutAbs = layout.FindViewByExId("root_1_tresure_ha_reward_txt") as AbsoluteLayout;
      m_vbOnlyOnceMessage = layout.FindViewByExId("root_1_tresure_01_comment");

      // IDs of layout nodes that Co_Refresh shows only while opening is still allowed.
      string[] connections = new string[]{
        "root_1_tresure_02",
      };
      m_vbCostConnections = new ViewBase[connections.Length];
      for(int i=0; i<connections.Length; i++) { m_vbCostConnections[i] = layout.FindViewByExId(connections[i]); }

      return true;
    }

    /// <summary>
    /// 再開.
    /// </summary>
    public override IEnumerator Co_Restart()
    {
      // The refresh count is raised for the whole restart and lowered at the end, bracketing the
      // yields below.
      AddRefreshCount();

      if(m_uiMessage != null) { m_uiMessage.text = string.Empty; }
      if (m_animInOutAbs != null) { m_animInOutAbs.StartSiblingAnimDefault(); }

      for (int i=0; i<m_rewardItemList.Count; i++)
      {
        var item = m_rewardItemList[i];
        yield return StartCoroutine(item.Co_Restart());
      }

      for (int i=0; i<m_boxItemList.Count; i++)
      {
        var item = m_boxItemList[i];
        yield return StartCoroutine(item.Co_Restart());

        if(item.attachItemIcon != null)
        {
          // アイテム生成.
          yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem,
            (GameObject loadObj) => { item.itemIcon = loadObj.GetComponent<CmnItemItem>(); }));

          // The icon inside the box is for display only; touches go to the box's own button.
          item.itemIcon.SetEnableTouch(false);

          AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(item.attachItemIcon) as AbsoluteLayout;
          DyUtility.SetParent(item.attachItemIcon, attachAbs, item.itemIcon.transform);
        }
        // Boxes are numbered from 1, matching the IDs compared with m_openBoxID in Co_Refresh. An
        // itemID of -1 marks a box with nothing revealed, which keeps it touchable.
        item.index = i + 1;
        item.itemID = -1;
        item.itemQuantity = 0;
        item.onClickSelect = OnClick_Box;
        item.SetEnableTouch(true);
      }

      SubRefreshCount();
    }

    /// <summary>
    /// クリア.
    /// </summary>
    public override IEnumerator Co_Clear()
    {
      AddRefreshCount();

      for (int i=0; i<m_rewardItemList.Count; i++)
      {
        var item = m_rewardItemList[i];
        yield return StartCoroutine(item.Co_Clear());
      }

      for (int i=0; i<m_boxItemList.Count; i++)
      {
        var item = m_boxItemList[i];
        item.index = 0;
        item.itemID = -1;
        item.itemQuantity = 0; 
        yield return StartCoroutine(item.Co_Clear());

        if (item.itemIcon != null)
        {
          // The icon prefab is freed and the reference cleared, so the next Co_Restart loads a new
          // one.
          yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, item.itemIcon.gameObject));
          item.itemIcon = null;
        }
      }

      SubRefreshCount();
    }

    /// <summary>
    /// 宝箱タイプの設定.
    /// </summary>
    /// <param name="_boxType">Box type.</param>
    public void SetBoxType(NetGetTreasure.eBoxType _boxType)
    {
      m_boxType = _boxType;
    }

    /// <summary>
    /// 1回のみ開けれるかの設定.
    /// </summary>
    public void SetOpenOnlyOnce(bool _isOnlyOnce)
    {
      m_isOpenOnlyOnce = _isOnlyOnce;
    }

    /// <summary>
    /// 必要MCの設定.
    /// </summary>
    public void SetCostMC(int _cost)
    {
      m_costMC = _cost;
    }

    /// <summary>
    /// 選ばれた宝箱の設定.
    /// </summary>
    public void SetOpenBoxID(int _id)
    {
      m_openBoxID = _id;
    }

    /// <summary>
    /// 宝箱データの設定.
    /// </summary>
    public void SetTreasureData(List<NetTreasureItemData> _treasureList, List<NetGetItemData> _getList)
    {
      m_treasureItemList.Clear();
      m_getItemList.Clear();
      if (_treasureList != null) { m_treasureItemList.AddRange(_treasureList); }
      if (_getList != null) { m_getItemList.AddRange(_getList); }
    }

    /// <summary>
    /// 表示アップデート.
    /// </summary>
    public void Refresh()
    {
      StartCoroutine(Co_Refresh());
    }

    IEnumerator Co_Refresh()
    {
      isRefreshing_ = true;

      // 獲得済みの宝箱数.
      int openCount = 0;
      // Counts entries already marked isGet. With m_isOpenOnlyOnce true, any count above 0 makes
      // canExecute false, which hides the cost nodes and removes touch from every box. Example:
      // only-once set and one entry got gives false, while without the flag opening stays allowed
      // whatever the count.
      for (int i=0; i<m_treasureItemList.Count; i++)
      {
        if(m_treasureItemList[i].isGet) { ++openCount; }
      }

      // 操作を受け付けるかのフラグ(一定回数以上開けている時は暗転させる).
      bool canExecute = !(m_isOpenOnlyOnce == true && 0 < openCount);

      // テキスト回りの表示.
      if (m_vbOnlyOnceMessage != null) { m_vbOnlyOnceMessage.enabled = m_isOpenOnlyOnce; }

      // コストをかけるViewBase.
      if (m_vbCostConnections != null)
      {
        for(int i=0; i<m_vbCostConnections.Length; i++)
        {
          var vb = m_vbCostConnections[i];
          if (vb != null) { vb.enabled = canExecute; }
        }
      }

      // 説明テキスト.
      if (m_uiMessage != null)
      {
        m_uiMessage.text = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_message");
        // The loaded message is used as a format string, and its placeholder takes m_costMC.
        m_uiMessage.text = string.Format(m_uiMessage.text, m_costMC);
      }

      // 報酬.
      for (int i=0; i<m_rewardItemList.Count; i++)
      {
        var item = m_rewardItemList[i];
        // Reward slots beyond the number of treasure entries are left as they were.
        if (i < m_treasureItemList.Count)
        {
          var data = m_treasureItemList[i];
          item.itemID = data.itemID;
          item.itemQuantity = data.quantity;
          item.isGet = data.isGet;
          item.UpdateDisplay();
        }
      }

      // 宝箱.
      bool doOpenBox = false;
      for (int i=0; i<m_boxItemList.Count; i++)
      {
        var item = m_boxItemList[i];
        item.boxType = m_boxType;

        NetGetItemData data = null;
        // Only the box whose index equals m_openBoxID receives the first get-item entry and opens.
        // With an empty get list or an ID of -1, no box opens.
        if (0 < m_getItemList.Count && item.index == m_openBoxID)
        {
          data = m_getItemList[0];
        }

        if(data != null)
        {
          item.itemID = data.itemID;
          item.itemQuantity = data.quantity;

          GameSound.PlaySE(GameSound.SeID.Menu_CommonOk);
          item.Open();
          doOpenBox = true;
        }
        item.UpdateDisplay();
        // A box stays touchable only while it has no item and opening is allowed, so an opened box
        // cannot be pressed again.
        item.SetEnableTouch((item.itemID == -1) && (canExecute == true));
      }

      RefreshHaveCost();

      // The label hide animation plays only when exactly one entry is marked isGet, and the
      // coroutine waits for it to finish.
      if (openCount == 1 && m_animInOutAbs != null)
      {
        m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
        while (m_animInOutAbs.IsPlaying()) { yield return null; }
      }

      // After an open, every box's open animation is awaited, so isRefreshing_ turns false only
      // once the reveal has played.
      if(doOpenBox)
      {
        for (int i=0; i<m_boxItemList.Count; i++)
        {
          var item = m_boxItemList[i];
          while (item.isPlayAnim) { yield return null; }
        }
      }

      isRefreshing_ = false;
    }

    /// <summary>
    /// 所持MC更新.
    /// </summary>
    public void RefreshHaveCost()
    {
      if(m_uiHaveMC != null)
      {
        var userData = SingletonBehaviour<Database>.Instance.user;
        m_uiHaveMC.SetNumber((int)userData.totalMC);
      }
    }

    /// <summary>
    /// 閉じる時.
    /// </summary>
    protected override IEnumerator Co_LeaveMain()
    {
      // The transition count is held while the show-label animation plays, so the leave step lasts
      // until that animation finishes.
      AddTransitionCount();

      if (m_animInOutAbs != null)
      {
        m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
        while (m_animInOutAbs.IsPlaying()) { yield return null; }
      }

      SubTransitionCount();
    }

    /// <summary>
    /// 閉じるボタン押下時.
    /// </summary>
    public void OnClick_Close()
    {
      if (onClickClose != null) { onClickClose(); }
    }

    /// <summary>
    /// ショップボタン押下時.
    /// </summary>
    public void OnClick_ShopMC()
    {
      if (onClickShopMC != null) { onClickShopMC(); }
    }

    /// <summary>
    /// 宝箱押下時.
    /// </summary>
    public void OnClick_Box(int _index)
    {
      if (onClickBox != null) { onClickBox(_index); }
    }
  }
}
