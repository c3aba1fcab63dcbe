/*
 * One row in the PVP everyone's-ranking list, built from a NetPvpRankingUserData. It fills every
 * Text and icon in its lists with the user's name, wins, rate, rank, class and title, and
 * alternates the row background by index. The owner sets userData, isOwn and index, then calls
 * UpdateDisplay. UpdateDisplay hides the team buttons on the player's own row, plays the own or
 * other animation, and enables the layout root last. Restart and Clear hide the row, and Clear
 * also releases the icons. The team button calls OnClick_Team.
 */
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using UnityEngine.UI;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// ランキングみんなのランク画面 一人分のランク表示データ
    /// </summary>
    public class PvpRankingPvpListItem : UIObject
    {
        [UnityEngine.SerializeField]
        private List<Text> m_uiUserNames = null;
        [UnityEngine.SerializeField]
        private List<Text> m_uiWins = null;
        [UnityEngine.SerializeField]
        private List<Text> m_uiRates = null;
        [UnityEngine.SerializeField]
        private List<Text> m_uiRanks = null;
        /// <summary>
        /// A format string with one placeholder. It is filled with 1 and 2 to name the two
        /// alternating background UV entries.
        /// </summary>
        [UnityEngine.SerializeField]
        private string m_otherBGTexFormat = string.Empty;
        [UnityEngine.SerializeField]
        private RawImageEx m_uiOtherBG = null;
        [UnityEngine.SerializeField]
        private List<LoadImageIcon> m_uiClassImageList = null;
        [UnityEngine.SerializeField]
        private List<LoadImageIcon> m_uiTitleImageList = null;
        [UnityEngine.SerializeField]
        private List<PvpRankingPvpListItemBtnParts> m_btnList = null;

        /// <summary>
        /// Two UV rects built in InitializeFromLayout; UpdateDisplay picks one by the parity of
        /// index.
        /// </summary>
        private UnityEngine.Rect[] m_otherBGTexUVs = null;

        /// <summary>
        /// The sibling animation switch found by id "player". When it is null, no animation plays.
        /// </summary>
        private AbsoluteLayout m_animSwitchAbs = null;

        /// <summary>
        /// Set by the owner before UpdateDisplay. True hides the team buttons and selects animation
        /// 1.
        /// </summary>
        public bool isOwn = false;
        /// <summary>
        /// The row position, used here only to choose between the two background UVs.
        /// </summary>
        public int index = 0;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="uvMan"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // アニメーションのコンポーネントを取得
            m_animSwitchAbs = layout.FindViewById("player") as AbsoluteLayout;

            // 行ごとのUV登録
            var builder = new System.Text.StringBuilder(this.m_otherBGTexFormat.Length + 8);
            // The builder's capacity leaves room for the inserted number. Each entry i gets i + 1,
            // so entry 0 uses the name formatted with 1 and entry 1 the name formatted with 2.
            this.m_otherBGTexUVs = new UnityEngine.Rect[2];
            for (int i = 0; i < this.m_otherBGTexUVs.Length; i++)
            {
                builder.Clear();
                builder.AppendFormat(this.m_otherBGTexFormat, i + 1);
                TexUVData uvData = uvMan.GetUVData(builder.ToString());
                // Converted into a Unity UV rect so UpdateDisplay can assign it straight to the
                // RawImage's uvRect.
                this.m_otherBGTexUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
            }

            return true;
        }

        /// <summary>
        /// ネットデータ
        /// </summary>
        public LandeLor.Net.NetPvpRankingUserData userData
        {
            get; set;
        }
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int userID
        {
            get
            {
                // -1 means there is no user; OnClick_Team opens nothing for it.
                if (userData != null) { return userData.userID; }
                return -1;
            }
        }
        /// <summary>
        /// ユーザー名のテキスト
        /// </summary>
        public string userName
        {
            get
            {
                if (userData != null) { return userData.userName; }
                return string.Empty;
            }
        }
        /// <summary>
        /// 順位のテキスト
        /// </summary>
        public string rankText
        {
            get
            {
                if (userData != null)
                {
                    // 圏外処理
                    string num = string.Empty;
                    // Unlike PvpDetailItemBase.getRankText, a positive rank is also formatted
                    // through the common bank. Without that bank, even a ranked user shows empty
                    // text.
                    if (Singleton<MessageManager>.Instance.IsExistBank("common") == true)
                    {
                        // For example, rank 5 gives rank_number formatted with 5, while 0 or below
                        // gives rank_out_range.
                        if (0 < userData.rank)
                        {
                            num = Singleton<MessageManager>.Instance.GetMessage("common", "rank_number");
                            num = string.Format(num, userData.rank);
                        }
                        else
                        {
                            num = Singleton<MessageManager>.Instance.GetMessage("common", "rank_out_range");
                        }
                    }

                    return num;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 勝利数のテキスト
        /// </summary>
        public string winText
        {
            get
            {
                // Returns empty text rather than "0" when there is no user, so an empty row shows
                // nothing.
                if (userData != null) { return userData.win.ToString(); }
                return string.Empty;
            }
        }
        /// <summary>
        /// 勝率のテキスト
        /// </summary>
        public string rateText
        {
            get
            {
                if (userData != null) { return userData.rate.ToString(); }
                return string.Empty;
            }
        }

        /// <summary>
        /// クラスID
        /// </summary>
        public int classID
        {
            get
            {
                if (userData != null) { return userData.classID; }
                return -1;
            }
        }
        /// <summary>
        /// 称号ID
        /// </summary>
        public int titleID
        {
            get
            {
                if (userData != null) { return userData.titleID; }
                return -1;
            }
        }

        /// <summary>
        /// Only hides the row; the icons stay loaded until Clear.
        /// </summary>
        public override void Restart()
        {
            this.m_layoutRuntime.Layout.Root.enabled = false;
        }

        public override void Clear()
        {
            // Releases every class and title icon that UpdateDisplay loaded, then hides the row.
            if (m_uiClassImageList != null)
            {
                for (int i = 0; i < m_uiClassImageList.Count; i++)
                {
                    m_uiClassImageList[i].RemoveImage();
                }
            }
            if (m_uiTitleImageList != null)
            {
                for (int i = 0; i < m_uiTitleImageList.Count; i++)
                {
                    m_uiTitleImageList[i].RemoveImage();
                }
            }

            this.m_layoutRuntime.Layout.Root.enabled = false;
        }

        public void UpdateDisplay()
        {
            // 自分のデータか
            if (m_btnList != null)
            {
                // Every team button is hidden on the player's own row and shown on other rows,
                // decided by isOwn alone.
                bool isVisible = true;
                for (int i = 0; i < m_btnList.Count; i++)
                {
                    isVisible = isOwn ? false : true;
                    m_btnList[i].SetVisible(isVisible);
                }
            }

            // 更新
            if (m_uiUserNames != null)
            {
                // Every Text in each list receives the same value.
                for (int i = 0; i < m_uiUserNames.Count; i++)
                {
                    m_uiUserNames[i].text = userName;
                }
            }
            if (m_uiWins != null)
            {
                for (int i = 0; i < m_uiWins.Count; i++)
                {
                    m_uiWins[i].text = winText;
                }
            }
            if (m_uiRanks != null)
            {
                for (int i = 0; i < m_uiRanks.Count; i++)
                {
                    m_uiRanks[i].text = rankText;
                }
            }
            if (m_uiRates != null)
            {
                for (int i = 0; i < m_uiRates.Count; i++)
                {
                    m_uiRates[i].text = rateText;
                }
            }
            if (m_uiClassImageList != null)
            {
                for (int i = 0; i < m_uiClassImageList.Count; i++)
                {
                    // Icons are requested with whatever IDs the properties return, which is -1
                    // when userData is null.
                    m_uiClassImageList[i].SetPvpClassImage(classID, LandeLor.Game.Common.TextureLoader.PachType.S);
                }
            }
            if (m_uiTitleImageList != null)
            {
                for (int i = 0; i < m_uiTitleImageList.Count; i++)
                {
                    m_uiTitleImageList[i].SetTitleImage(titleID, LandeLor.Game.Common.TextureLoader.PachType.S);
                }
            }

            if (this.m_uiOtherBG != null)
            {
                // An even index uses the first UV (format filled with 1) and an odd index the
                // second. For example, index 4 uses entry 0 and index 7 uses entry 1.
                this.m_uiOtherBG.uvRect = this.m_otherBGTexUVs[this.index % 2];
            }

            // アニメーション再生
            if (m_animSwitchAbs != null)
            {
                // Sibling animation 1 plays for the player's own row and 0 for others; the same
                // index is passed as both arguments.
                var playIndex = (isOwn) ? 1 : 0;
                m_animSwitchAbs.StartSiblingAnimGoStop(playIndex, playIndex);
            }

            // 表示
            this.m_layoutRuntime.Layout.Root.enabled = true;
        }

        public void OnClick_Team()
        {
            // Without user data userID is -1, so nothing opens.
            if (userID == -1) { return; }

            // The team window reads its target from this static config, so both fields must be set
            // before the transition starts.
            TeamShowWindow.config.userID = userID;
            TeamShowWindow.config.nickname = userName;
            TransitionRoot.ChangeChildOverTransition(UIAssetManager.Type.FormationEditTeamShow, null, true);
        }
    }
}
