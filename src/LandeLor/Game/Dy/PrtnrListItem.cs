/*
 * A list row that loads a shared friend item prefab, attaches it under an anchor in its own
 * layout, and passes data, view settings and clicks through to it. Setup waits for the layout
 * runtime and then loads the inner item. Until that load finishes, or when no anchor is assigned,
 * the wrapper properties do nothing and report defaults. Clicks on the inner item come back
 * through OnClick_Select and go out through onClickSelect with the user ID.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>パートナー表示用リスト項目</summary>
    public class PrtnrListItem : UIObject
    {
        /// <summary>
        /// The anchor the loaded friend item is attached under; when it is unset, no item is
        /// loaded.
        /// </summary>
        [SerializeField] private RectTransform m_attachFriendItem;
        private ComFriendItem m_friendItem = null;
        public System.Action<int> onClickSelect { get; set; }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // The animation target for the in and wait poses that SetAppeared uses.
            m_animInOutAbs = layout.FindViewByExId("root_formation_help_select_common_friend_sel") as AbsoluteLayout;

            return true;
        }

        protected override IEnumerator Co_Setup(GameObject src)
        {
            FrndListItem srcItem = null;

            if (src != null)
            {
                srcItem = src.GetComponent<FrndListItem>();
            }
            // The layout must be ready before the inner item loads, because attaching it looks up
            // the anchor's layout view.
            while (!layoutRuntime.IsReady)
            {
                yield return null;
            }
            yield return StartCoroutine(Co_SeupFriendItem());
        }

        /// <summary>項目のセットアップ</summary>
        private IEnumerator Co_SeupFriendItem()
        {
            if (m_attachFriendItem != null)
            {
                // The load callback stores the component, so m_friendItem is set when the
                // coroutine resumes and the click hook below can be assigned.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnFriendItem, (loadObj) =>
                {
                    m_friendItem = loadObj.GetComponent<ComFriendItem>();
                }, true));

                //クリック設定
                m_friendItem.onClickSelect = OnClick_Select;

                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachFriendItem) as AbsoluteLayout;
                // Parents the friend item under the anchor, using the anchor's layout view.
                DyUtility.SetParent(m_attachFriendItem.transform, attachAbs, m_friendItem.transform, false);
            }
        }

        /// <summary>アニメフラグセット</summary>
        public void SetAppeared(bool isAppeared)
        {
            if (m_animInOutAbs != null)
            {
                if (isAppeared)
                {
                    // The same stop state is given for both sides, so the row jumps to its pose
                    // instead of animating.
                    m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
                }
                else
                {
                    m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
                }
            }
        }

        /// <summary>使用用途設定(パートナー選択or親友申請リスト)</summary>
        public ComFriendItem.UseType useType
        {
            // While there is no inner item, the getters report fixed defaults: FriendList,
            // Comment, event 0, a null user and user ID -1.
            get { return (m_friendItem != null) ? m_friendItem.useType : ComFriendItem.UseType.FriendList; }
            set
            {
                if (m_friendItem != null)
                {
                    m_friendItem.useType = value;
                }
            }
        }

        /// <summary>表示用途設定</summary>
        public ComFriendItem.ViewType viewType
        {
            get { return (m_friendItem != null) ? m_friendItem.viewType : ComFriendItem.ViewType.Comment; }
            set
            {
                if (m_friendItem != null)
                {
                    m_friendItem.viewType = value;
                }
            }
        }

        /// <summary>イベントID指定</summary>
        public int eventID
        {
            get { return (m_friendItem != null) ? m_friendItem.eventID : 0; }
            set
            {
                if (m_friendItem != null)
                {
                    m_friendItem.eventID = value;
                }
            }
        }
        /// <summary>ユーザーデータ</summary>
        public OtherUserData userData
        {
            get { return (m_friendItem != null) ? m_friendItem.userData : null; }
            set
            { if (m_friendItem != null)
                {
                    m_friendItem.userData = value;
                }
            }
        }

        /// <summary>ユーザーID</summary>
        public int userID
        {
            get { return (m_friendItem != null) ? m_friendItem.userID : -1; }
        }

        /// <summary>情報更新</summary>
        public void UpdateDisplay()
        {
            if (m_friendItem != null)
            {
                m_friendItem.UpdateDisplay();
            }
        }

        /// <summary>操作できるかどうかのフラグセット</summary>
        public void SetEnableTouch(bool _isEnable)
        {
            if (m_friendItem != null)
            {
                m_friendItem.SetEnableTouch(_isEnable);
            }
        }

        /// <summary>選択状態セット</summary>
        public void SetSelect(bool _isSelect)
        {
            if (m_friendItem != null)
            {
                m_friendItem.SetSelect(_isSelect);
            }
        }

        /// <summary>
        /// Passes on the user ID reported by the inner item unchanged.
        /// </summary>
        public void OnClick_Select(int userID)
        {
            onClickSelect?.Invoke(userID);
        }
    }
}
