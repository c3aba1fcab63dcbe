// ========================================================
// フレンド画面のボタンパーツ.
// ========================================================

using UnityEngine;
using System;
using System.Text;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// A multi-purpose button on the friend screen. Its serialized parts type decides how it dresses
  /// itself from the UV list at layout time and which FrndView handler a press calls. Tab buttons
  /// pick on or off label images from their tab mode. The view-switch button cycles a view type,
  /// shows the matching label and asks the view to redraw its rows. A press is the change from Off
  /// to OffIdle.
  /// </summary>
  public class FrndViewBtnParts : AnimButtonBaseEx
  {
    // ボタンパーツ種別.
    public enum PartsType
    {
      Illegal,
      Tab,
      CheerAllFriend,
      SearchFriend,
      RecommendFriend,
      SearchName,
      ViewSwitch,
    }

    // パーツ種別.
    public PartsType partsType { get { return m_partsType; } }

    // タブ種別.
    public FrndView.Mode tabType { get { return m_tabType; } }

    // ボタンパーツ種別.
    [SerializeField] private PartsType m_partsType = PartsType.Illegal;
    // タブ種別.
    [SerializeField] private FrndView.Mode m_tabType = FrndView.Mode.FriendList;

    // UIルート.
    [SerializeField] private FrndView m_root = null;
    // UIイメージ.
    [SerializeField] private RawImageEx m_uiImage = null;

    // UV情報.
    private Rect[] m_uvRects = null;

    // 切り替え表示.
    private ComFriendItem.ViewType m_viewType = ComFriendItem.ViewType.Comment;

    //---------------------------------------------------------------.
    // レイアウトからの初期化.
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      // 親処理.
      base.InitializeFromLayout(layout, uvMan);

      // ボタンパーツ別処理.
      switch (partsType)
      {
        // For each child image whose name contains "_tc", the first ancestor whose name contains
        // "_on" or "_off" decides which label variant that image gets.
        case PartsType.Tab:
          {
            // タブから、赤色テキストを見つける
            RawImageEx[] redText = GetComponentsInChildren<RawImageEx>(true);
            for (int i = 0; i < redText.Length; i++)
            {
              RawImageEx img = redText[i];
              // 赤色テキストの名前はxxxx_tcがあり、echartのレイアウトでもある.
              if (!img.name.Contains("_tc"))
              {
                continue;
              }
              // 赤色テキストの親から「 "_on" 」と「"_off"」を見つける
              LayoutUGUIUtility.SearchParentGameObject(img.transform,
                delegate (Transform trans)
                {
                  if (trans.name.Contains("_on"))
                  {
                    // The label number is the tab mode plus one, written as two digits; for
                    // example, ApplyingList (2) gives "base_tab_txt_03_on". A missing UV entry
                    // sets an empty rect.
                    TexUVData data = uvMan.GetUVData(string.Format("base_tab_txt_{0:D2}_on", (int)tabType + 1));
                    if (data != null)
                    {
                      img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(data);
                    }
                    else
                    {
                      img.uvRect = new Rect(0f, 0f, 0f, 0f);
                    }
                    return true;
                  }
                  else
                  if (trans.name.Contains("_off"))
                  {
                    TexUVData data = uvMan.GetUVData(string.Format("base_tab_txt_{0:D2}_off", (int)tabType + 1));
                    if (data != null)
                    {
                      img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(data);
                    }
                    else
                    {
                      img.uvRect = new Rect(0f, 0f, 0f, 0f);
                    }
                    return true;
                  }
                  return false;
                }
              );
            }
          }
          break;
        case PartsType.ViewSwitch:
          {
            // アイコンのUV作成.
            StringBuilder strBuilder = new StringBuilder("btn_kirikae_txt_{0:D2}".Length + 8);
            m_uvRects = new Rect[Utility.EnumCount<ComFriendItem.ViewType>()];
            for (int a = 0; a < m_uvRects.Length; ++a)
            {
              strBuilder.Clear();
              strBuilder.AppendFormat("btn_kirikae_txt_{0:D2}", a + 1);
              TexUVData uv = uvMan.GetUVData(strBuilder.ToString());
              if (uv != null)
              {
                m_uvRects[a] = LayoutUGUIUtility.MakeUnityUVRect(uv);
              }
              else
              {
                m_uvRects[a] = new Rect(0f, 0f, 0f, 0f);
              }
            }

            // タイプ別にテキストを切り替え.
            SetViewTypeImage();
          }
          break;
      }

      return true;
    }

    // 表示タイプ.
    public ComFriendItem.ViewType viewType { get { return m_viewType; } private set { m_viewType = value; } }

    // 見た目がかわったとき.
    protected override void CallbackChangeState(State preState, State nextState)
    {
      base.CallbackChangeState(preState, nextState);

      // Only the Off to OffIdle change counts as a press, and the base handling runs first for
      // every change.
      if (preState == State.Off && nextState == State.OffIdle)
      {
        CallbackDecide();
      }
    }

    // 決定.
    private void CallbackDecide()
    {
      if (m_root == null)
      {
        return;
      }

      switch (m_partsType)
      {
        case PartsType.Tab:
          {
            m_root.OnClick_Tab(m_tabType);
          }
          break;

        case PartsType.CheerAllFriend:
          {
            m_root.OnClick_CheerAll();
          }
          break;

        case PartsType.SearchFriend:
          {
            m_root.OnClick_Search();
          }
          break;

        case PartsType.RecommendFriend:
          {
            m_root.OnClick_Recommend();
          }
          break;

        case PartsType.SearchName:
          {
            m_root.OnClick_SearchName();
          }
          break;

        case PartsType.ViewSwitch:
          {
            // Order matters: the type is advanced and the label redrawn before the view is told,
            // because FrndView reads this button's viewType when it redraws its rows.
            UpdateViewType();
            SetViewTypeImage();
            m_root.OnClick_ViewSwitch();
          }
          break;

        default:
          break;
      }
    }

    // 表示タイプの更新.
    private void UpdateViewType()
    {
      // Steps forward and wraps to 0 past the last type; with two types, 0 becomes 1 and 1 becomes
      // 0.
      int type = (int)viewType + 1;
      if (Utility.EnumCount<ComFriendItem.ViewType>() <= type)
      {
        type = 0;
      }
      viewType = (ComFriendItem.ViewType)type;
    }

    // UVの表示.
    private void SetViewTypeImage()
    {
      // Shows the UV of the type after the current one, wrapping the same way as UpdateViewType,
      // so the label shows the view a press would switch to. Does nothing until ViewSwitch
      // initialization has built m_uvRects.
      if (m_uiImage != null && m_uvRects != null)
      {
        int type = (int)m_viewType + 1;
        if (Utility.EnumCount<ComFriendItem.ViewType>() <= type)
        {
          type = 0;
        }
        m_uiImage.uvRect = m_uvRects[type];
      }
    }
  }
}
