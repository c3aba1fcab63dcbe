/*
 * A group selection button. It shows mini icons for a group's members, and it switches its three
 * size variants of base art between on and off rects depending on whether its GroupNo is the
 * scene's selected group. InitializeFromLayout caches on and off UV rects for each panel size and
 * panel type. Manager and Group must be assigned before Setting runs. Update then re-skins the
 * button only when the selection changes, and a completed press reports GroupNo to the manager.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// メニューボタンの作成
    /// PrefabConvert.
    /// </summary>
    public class CommonMenuGroupButton : AnimButtonBaseEx
    {
        private enum PanelSize
        {
            S,
            M,
            L,
        }
        /// <summary>
        /// Three sizes; m_baseImage is indexed by size and must hold at least this many images.
        /// </summary>
        private static readonly int PANEL_SIZE_NUM = Utility.EnumCount<PanelSize>();

        CommonMenuGroupButtonManager m_manager;

        [SerializeField]
        LoadImageIcon[] m_charaImage;
        [SerializeField] RawImageEx[] m_baseImage;

        /// <summary>
        /// Compared with DyScene.Instance.SelectGroup to decide the selected look.
        /// </summary>
        public int GroupNo = 0;     // 自分のリストNo

        TexUVListManager m_uvMan;
        AbsoluteLayout m_absTable;
        DyGroupSetting.GroupState m_group;

        /// <summary>
        /// Indexed first by panel size and then by panel type.
        /// </summary>
        Rect [][] m_baseRectOn;
        Rect [][] m_baseRectOff;
        /// <summary>
        /// Set by Setting and used as the second index into the rect tables.
        /// </summary>
        DyGroupSetting.GroupState.PanelType m_panelType;
        /// <summary>
        /// Last selection state applied, so Update re-skins only on a change.
        /// </summary>
        bool m_isSelected = false;

        public CommonMenuGroupButtonManager Manager {
            set{ m_manager = value; }
        }

        public DyGroupSetting.GroupState Group {
            set{ m_group = value; }
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_uvMan = uvMan;

            m_absTable = layout.FindViewByExId("swtbl_gsel_txc_chara_00") as AbsoluteLayout;

            TexUVData uvData = null;
            m_baseRectOn = new Rect[PANEL_SIZE_NUM][];
            m_baseRectOff = new Rect[PANEL_SIZE_NUM][];
            for (int idx = 0; idx < PANEL_SIZE_NUM; ++idx)
            {
                Rect[] rectOn = new Rect[DyGroupSetting.GroupState.PANEL_TYPE_NUM];
                Rect[] rectOff = new Rect[DyGroupSetting.GroupState.PANEL_TYPE_NUM];
                for (int n = 0; n < DyGroupSetting.GroupState.PANEL_TYPE_NUM; ++n)
                {
                    // For size 1 and panel type 0 the key is "com_m_btn_gsel_01_on_01". A missing
                    // key leaves that slot as a default Rect.
                    uvData = uvMan.GetUVData(string.Format("com_m_btn_gsel_{0:d2}_on_{1:d2}", idx, n + 1));
                    if (uvData != null)
                    {
                        rectOn[n] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                    }
                    uvData = uvMan.GetUVData(string.Format("com_m_btn_gsel_{0:d2}_off_{1:d2}", idx, n + 1));
                    if (uvData != null)
                    {
                        rectOff[n] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                    }
                }
                m_baseRectOn[idx] = rectOn;
                m_baseRectOff[idx] = rectOff;
            }

            return true;
        }

		protected override void Update()
		{
			base.Update();

            // Checked every frame; the panels are updated only when the selection changes.
            bool isSelect = ( GroupNo == DyScene.Instance.SelectGroup );
            if( isSelect != m_isSelected ) {
                UpdatePanel( isSelect );
                m_isSelected = isSelect;
            }
        }

        public void Setting() {
            // An empty group still plays animation "01", because the count is clamped to at least
            // 1 before being formatted with two digits.
            int cnt = Mathf.Max( 1, m_group.Member.Count );
            m_absTable.StartSiblingAnimGoStop(string.Format("{0:D2}", cnt));

            // One icon is set per member, so m_charaImage needs at least as many entries as the
            // group has members.
            for (int n = 0; n < m_group.Member.Count; ++n) {
                int baseCharId = CharacterLoader.GetOriginalCharaId(m_group.Member[n]);
                m_charaImage[n].SetCharacterImage(TextureLoader.CharaPackType.IconMini, baseCharId);
            }

            bool isShow = true;
            // An empty group uses the Normal panel type and hides the member table.
            if( m_group.Member.Count <= 0 ) {
                m_panelType = DyGroupSetting.GroupState.PanelType.Normal;
                isShow = false;
            } else {
                m_panelType = m_group.Panel;
            }

            m_absTable.enabled = isShow;

            // Applies the current selection immediately and records it, so the next Update does
            // not repeat the work.
            m_isSelected = ( GroupNo == DyScene.Instance.SelectGroup );
            UpdatePanel( m_isSelected );
        }

        void UpdatePanel(bool isSelect) {
            for (int i = 0; i < PANEL_SIZE_NUM; ++i) {
                if (isSelect) {
                    // Each size variant gets the on or off rect for the current panel type.
                    m_baseImage[i].uvRect = m_baseRectOn[i][(int)m_panelType];
                } else {
                    m_baseImage[i].uvRect = m_baseRectOff[i][(int)m_panelType];
                }
            }
        }

        /// <summary>
        /// Skips the base state handling and reports a completed press (Off to OffIdle) with this
        /// button's GroupNo.
        /// </summary>
        protected override void CallbackChangeState(State preState, State nextState)
		{
            if( preState == State.Off && nextState == State.OffIdle ) {
                m_manager.OnClick(GroupNo);
            }
        }
    }
}
