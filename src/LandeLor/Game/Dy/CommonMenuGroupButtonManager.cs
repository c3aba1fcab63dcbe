/*
 * Builds a horizontal row of group buttons inside a scroll area, one button per entry in the
 * scene's group list. InitializeFromLayout caches the layout and two arrow views, hides the
 * arrows, and registers CoroutineRebuild with DyScene as an after-time-progress callback. Rebuild
 * restarts that coroutine directly. The coroutine loads button prefabs into a pool that is kept
 * across rebuilds and lays the buttons out by slot width; it centres the row when it fits, and
 * otherwise shows the arrows and scrolls the selected group to the middle. OnDisable frees the
 * pool and unregisters the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy
{
  public class CommonMenuGroupButtonManager : LanbeTix.Gfx.LayoutUGUIScriptBase
  {
    [SerializeField]
    private LanbeTix.Gfx.LayoutUGUIScrollSupport m_scrollSupport;
    private LanbeTix.Gfx.Layout m_layout; // レイアウト.
    /// <summary>
    /// The two arrow views, found by the formatted IDs ending 00 and 01. They are enabled only when
    /// the row is wider than the scroll range.
    /// </summary>
    private LanbeTix.Gfx.AbsoluteLayout[] m_absArrow = new LanbeTix.Gfx.AbsoluteLayout[2];
    /// <summary>
    /// Loaded button objects reused across rebuilds; index i holds the button for group i. Rebuilds
    /// only grow the list, and OnDisable empties it after freeing each entry.
    /// </summary>
    private List<GameObject> m_buttonPool = new List<GameObject>(20); // ボタン情報.

    public CommonMenuGroupButtonManager()
    {
    }

    public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
    {
      m_layout = layout;

      for (int i = 0; i < 2; i++)
      {
        m_absArrow[i] = m_layout.FindViewByExId(string.Format("sw_scr_gsel_lo_yaji_{0:D2}", i)) as LanbeTix.Gfx.AbsoluteLayout;
        m_absArrow[i].enabled = false;
      }

      // Called here so the rebuild callback is registered as part of initialization.
      this.OnEnable();

      return true;
    }

    private void OnEnable()
    {
      DyScene.Instance.RegisterAfterTimeProgressCallback(this.CoroutineRebuild);
    }

    public void Rebuild()
    {
      // Stopping every coroutine on this component first means only one rebuild runs at a time;
      // two interleaved rebuilds would both add buttons to the pool and views to the scroll
      // support.
      StopAllCoroutines();
      StartCoroutine(this.CoroutineRebuild());
    }

    private IEnumerator CoroutineRebuild()
    {
      // 生成位置の計算
      DyGroupSetting groupSetting = DyScene.Instance.GroupSetting;
      int groupCount = groupSetting.GroupList.Count;

      // ボタン個数の調整
      LanbeTix.Gfx.LayoutUGUIRuntime buttonRuntime = null;
      // With an empty pool, the first button is loaded here so its layout can give the button
      // size. Otherwise the first pooled button supplies the size, and the scroll support is
      // emptied before the views are added again.
      if (m_buttonPool.Count == 0)
      {
        GameObject buttonObj = null;
        GameManager.Instance.uiAssetManager.LoadPrefab(Common.UIAssetManager.Type.CommonMenuGroupButton, go => { buttonObj = go; });
        // LoadPrefab hands back the object through its callback, so this polls once per frame
        // until buttonObj is set, then waits until the layout runtime is ready to be queried.
        while (buttonObj == null)
        {
          yield return null;
        }
        buttonRuntime = buttonObj.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
        while (buttonRuntime.IsReady == false)
        {
          yield return null;
        }

        m_buttonPool.Add(buttonObj);
      }
      else
      {
        buttonRuntime = m_buttonPool[0].GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
        m_scrollSupport.RemoveAllView(false);
      }

      // Loads more buttons until there is one per group; a pool that is already large enough is
      // left as it is.
      for (int i = m_buttonPool.Count; i < groupCount; ++i)
      {
        GameObject buttonObj = null;
        GameManager.Instance.uiAssetManager.LoadPrefab(Common.UIAssetManager.Type.CommonMenuGroupButton, go => { buttonObj = go; });
        while (buttonObj == null)
        {
          yield return null;
        }
        LanbeTix.Gfx.LayoutUGUIRuntime buttonRuntime2 = buttonObj.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
        while (buttonRuntime2.IsReady == false)
        {
          yield return null;
        }

        m_buttonPool.Add(buttonObj);
      }
      // Surplus buttons are deactivated, not freed, so a later rebuild with more groups can reuse
      // them.
      for (int i = groupCount; i < m_buttonPool.Count; ++i)
      {
        m_buttonPool[i].SetActive(false);
      }

      var view = buttonRuntime.Layout.FindViewByExId("sw_btn_gsel_anim_layout_root");
      float buttonSizeX = view.Width;
      float buttonSizeY = view.Height;

      // このテーブルのサイズ分だけ間隔があく.
      float[] tableSizeX = new float[] { buttonSizeX, 176, 176, 176, 196 };

      Vector2 contentSize = Vector2.zero;

      float rangeX = m_scrollSupport.RangeSize.x;
      float sizeX = 0f;
      // Sums the slot width of every group. A group with one member uses the button's own width,
      // two to four members use 176, and five use 196.
      for (int i = 0; i < groupCount; ++i)
      {
        int ofs = i;
        DyGroupSetting.GroupState group = groupSetting.GroupList[ofs];
        float xx = tableSizeX[this.GetSizeTableOffset(group)];
        sizeX += xx;
      }
      // Left margin that centres the row. Example: rangeX 800 and three two-member groups give
      // sizeX 528, so the margin is (800 - 528) / 2 = 136.
      contentSize.x += (rangeX - sizeX) / 2f;

      // 左端と右端の矢印表示の対応
      bool isScroll = false;
      // A negative margin means the row overflows the range. The margin is clamped to 0, both
      // arrows are shown, and isScroll marks that the selected button must be centred by
      // scrolling.
      if (contentSize.x < 0f)
      {
        contentSize.x = 0f;

        for (int i = 0; i < 2; ++i)
        {
          m_absArrow[i].enabled = true;
        }
        isScroll = true;
      }
      else
      {
        for (int i = 0; i < 2; ++i)
        {
          m_absArrow[i].enabled = false;
        }
      }

      // Every button is placed at half the button height, its vertical centre.
      contentSize.y += buttonSizeY / 2f;

      float startPos = 0f;
      for (int i = 0; i < groupCount; ++i)
      {
        int ofs = i;
        DyGroupSetting.GroupState group = groupSetting.GroupList[ofs];
        GameObject buttonObj = m_buttonPool[i];
        buttonObj.SetActive(true);

        RectTransform rt = buttonObj.transform as RectTransform;
        rt.anchoredPosition = Vector2.zero;

        // Each button sits at the centre of its slot: x advances half a slot, the view is added
        // there, then x advances the other half. Example: margin 136 and a 176 slot put the first
        // button at 224 and start the next slot at 312.
        float xx = tableSizeX[this.GetSizeTableOffset(group)] / 2f;

        contentSize.x += xx;

        m_scrollSupport.AddView(buttonObj, contentSize.x, contentSize.y);

        // Keeps the selected group's centre x for the scroll adjustment after the layout is
        // applied.
        if (ofs == DyScene.Instance.SelectGroup)
        {
          startPos = contentSize.x;
        }

        contentSize.x += xx;

        // The button gets its manager, index and group state before Setting applies them.
        CommonMenuGroupButton buttonScript = buttonObj.GetComponent<CommonMenuGroupButton>();
        buttonScript.Manager = this;
        buttonScript.GroupNo = ofs;
        buttonScript.Group = group;
        buttonScript.Setting();
      }

      // Width ends as margin plus all slot widths, the right edge of the last slot.
      m_scrollSupport.ContentSize = contentSize;

      // 先に反映しないとレイアウトが正常に行われない
      yield return null;

      m_scrollSupport.ContentPos = Vector2.zero;
      // Shifts content so the selected centre meets the range centre. Example: rangeX 800 and
      // startPos 1000 give x = 400 - 1000 = -600.
      if (isScroll == true)
      {
        // 選択されているグループボタンが真ん中になるように調整する.
        m_scrollSupport.ContentPos = new Vector2(rangeX / 2f - startPos, 0f);
      }
    }

    private int GetSizeTableOffset(DyGroupSetting.GroupState group)
    {
      // Slot index is the member count minus one, clamped to 0 so an empty group uses the first
      // slot.
      return Mathf.Max(0, group.Member.Count - 1);
    }

    private void OnDisable()
    {
      if (m_scrollSupport != null)
      {
        m_scrollSupport.RemoveAllView(false);
      }
      for (int i = 0; i < m_buttonPool.Count; ++i)
      {
        // Pooled objects go back to the asset manager, and clearing the pool makes the next
        // rebuild load every button again.
        GameManager.Instance.uiAssetManager.FreePrefab(Common.UIAssetManager.Type.CommonMenuGroupButton, m_buttonPool[i]);
      }
      m_buttonPool.Clear();
      if (DyScene.Instance != null)
      {
        // The guard lets this teardown run when the scene instance no longer exists.
        DyScene.Instance.UnregisterAfterTimeProgressCallback(this.CoroutineRebuild);
      }
    }

    private void OnDestroy()
    {
      // Repeats OnDisable's release. If OnDisable already ran, the pool is empty and the loop does
      // nothing.
      this.OnDisable();
    }

    public void OnClick(int groupNo)
    {
      // groupNo is the index that CoroutineRebuild assigned to the clicked button.
      DyScene.Instance.ChangeGroup(groupNo);
    }
  }
}
