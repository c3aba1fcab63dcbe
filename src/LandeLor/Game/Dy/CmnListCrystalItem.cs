/*
 * List row for one crystal (NetCrystalData). InitializeFromLayout finds the mark views and the
 * views that switch on use type. Co_Restart loads a new-item badge under m_attachNewItem, prepares
 * the crystal image, resets data and modes, redraws, and idles the button. Co_Clear frees the
 * badge and clears the image. The read-only properties derive values from crystalData, with
 * defaults when it is null, and UpdateDisplay applies them. CmnListCrystalItemBtnParts reports
 * decides through OnClick_Crystal to onClickCrystal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnListCrystalItem : UIObject
    {
        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform m_attachNewItem;
        [UnityEngine.SerializeField]
        private CmnListCrystalItemBtnParts m_btnParts;

        [UnityEngine.SerializeField]
        private LoadImageIcon m_uiCryImage;
        [UnityEngine.SerializeField]
        private List<StatusParam> m_uiParamList;

        /// <summary>
        /// Loaded in Co_SetupNewIcon and freed and nulled in Co_Clear. It stays null when there is
        /// no attach point.
        /// </summary>
        private CmnNewItem m_newItem;
        /// <summary>
        /// These two views are also in m_switchViewList. UpdateDisplay therefore sets them from the
        /// use type first, then sets them again from the crystal's own flags.
        /// </summary>
        private ViewBase m_viewRegistMark;
        private ViewBase m_viewSkillMark;

        /// <summary>
        /// Icon disables every switch view and hides the new badge in UpdateDisplay.
        /// </summary>
        public enum UseType
        {
            /// <summary>通常.</summary>
            Normal = 0,
            /// <summary>アイコン.</summary>
            Icon,
        }

        public UseType useType;
        /// <summary>
        /// Selects which boost value paramerterValue returns. Co_Restart sets it back to Defense.
        /// </summary>
        public DyConst.ParamDispMode dispMode = DyConst.ParamDispMode.Defense;
        /// <summary>
        /// Holds only the views actually found, so it can have fewer than six entries.
        /// </summary>
        private List<ViewBase> m_switchViewList;

        public Action<CmnListCrystalItem> onClickCrystal { get; set; }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // The base result is ignored; this override always returns true.
            base.InitializeFromLayout(layout, uvMan);

            m_viewRegistMark = layout.FindViewByExId("root_list_item_jewel_select");
            m_viewSkillMark = layout.FindViewByExId("root_list_item_jewel_charaskill");

            //Switchが切り替わるレイアウト
            string[] switchLayoutExIds = new string[]{
                "root_list_item_jewel_prm_4",
                "root_list_item_jewel_prm_3",
                "root_list_item_jewel_prm_2",
                "root_list_item_jewel_prm",
                "root_list_item_jewel_select",
                "root_list_item_jewel_charaskill"
            };

            m_switchViewList = new List<ViewBase>(switchLayoutExIds.Length);
            // A view that cannot be found is skipped rather than added as null, so UpdateDisplay's
            // loop needs no null check.
            for (int i = 0; i < switchLayoutExIds.Length; ++i)
            {
                ViewBase view = layout.FindViewByExId(switchLayoutExIds[i]);
                if (view != null)
                {
                    m_switchViewList.Add(view);
                }
            }

            return true;
        }

        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            // The badge loads before the image is set up, and both finish before the data reset
            // and redraw.
            yield return StartCoroutine(Co_SetupNewIcon());
            yield return StartCoroutine(Co_SetupImage());

            // With crystalData null, crystalID becomes -1, so the redraw hides the image and all
            // marks.
            crystalData = null;
            useType = UseType.Normal;
            dispMode = DyConst.ParamDispMode.Defense;

            UpdateDisplay();
            ResetButton();

            SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            if (m_newItem != null)
            {
                // The badge prefab is handed back before the image is cleared, and the reference
                // is dropped so that UpdateDisplay skips it.
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_newItem.gameObject));
                m_newItem = null;
            }
            m_uiCryImage.Clear();
            while (m_uiCryImage.doRefreshing)
            {
                yield return null;
            }
            SubRefreshCount();
        }

        private IEnumerator Co_SetupNewIcon()
        {
            if (m_attachNewItem != null)
            {
                // The callback keeps the loaded object's CmnNewItem component. The code after the
                // load relies on it being non-null for the reparenting.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, delegate (UnityEngine.GameObject loadObj)
                {
                    m_newItem = loadObj.GetComponent<CmnNewItem>();
                }, true));
                // Finds the layout view behind the attach point and parents the badge under it.
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachNewItem) as AbsoluteLayout;
                DyUtility.SetParent(m_attachNewItem.transform, attachAbs, m_newItem.transform);
            }
        }
        private IEnumerator Co_SetupImage()
        {
            // Same two-step wait as the icon setup elsewhere: Setup until isReady, then Restart
            // until refreshing ends.
            m_uiCryImage.Setup();
            while (!m_uiCryImage.isReady)
            {
                yield return null;
            }
            m_uiCryImage.Restart();
            while (m_uiCryImage.doRefreshing)
            {
                yield return null;
            }
        }

        public CmnListCrystalItemBtnParts button
        {
            get { return m_btnParts; }
        }

        public LandeLor.Net.NetCrystalData crystalData { get; set; }

        public bool isRegisted
        {
            get { return crystalData != null ? crystalData.isEquip : false; }
        }

        public bool isNew
        {
            get { return crystalData != null ? crystalData.isNew : false; }
        }

        /// <summary>
        /// The defaults for missing data are 0L and -1. UpdateDisplay treats crystalID -1 as having
        /// no image.
        /// </summary>
        public long dataID { get { return crystalData != null ? crystalData.dataID : 0L; } }
        public int crystalID { get { return crystalData != null ? crystalData.ID : -1; } }
        /// <summary>
        /// The stat values are cast to int, so any fraction is dropped.
        /// </summary>
        public int attack { get { return crystalData != null ? (int)crystalData.attack : 0; } }
        public int defense { get { return crystalData != null ? (int)crystalData.defense : 0; } }
        public int precision { get { return crystalData != null ? (int)crystalData.precision : 0; } }
        public int evasion { get { return crystalData != null ? (int)crystalData.evasion : 0; } }

        /// <summary>
        /// Only a positive skillID counts as a skill; 0 or a negative value shows no skill mark.
        /// </summary>
        public bool isHaveSkill
        {
            get { return crystalData != null ? (0 < crystalData.skillID) : false; }
        }

        /// <summary>
        /// Returns a boost value, not the base stats used in UpdateDisplay. For example, with
        /// dispMode HP it returns boostHP cast to int. A mode not listed here, or missing data,
        /// gives 0.
        /// </summary>
        public int paramerterValue
        {
            get
            {
                if (crystalData != null)
                {
                    switch (dispMode)
                    {
                    case DyConst.ParamDispMode.HP: return (int)crystalData.boostHP;
                    case DyConst.ParamDispMode.Defense: return (int)crystalData.boostDefense;
                    case DyConst.ParamDispMode.Attack: return (int)crystalData.boostAttack;
                    case DyConst.ParamDispMode.Evasion: return (int)crystalData.boostEvasion;
                    case DyConst.ParamDispMode.Precision: return (int)crystalData.boostPrecision;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// The part's ForceOffIdle also clears its selection flag.
        /// </summary>
        public void ResetButton()
        {
            if (m_btnParts != null)
            {
                m_btnParts.ForceOffIdle();
            }
        }

        public void SetSelect(bool isSelect)
        {
            if (m_btnParts != null)
            {
                m_btnParts.SetSelect(isSelect);
            }
        }

        public void SetEnableTouch(bool isEnable)
        {
            if(m_btnParts != null)
            {
                m_btnParts.SetEnableTouch(isEnable);
            }
        }

        public void On()
        {
            if (m_btnParts != null)
            {
                m_btnParts.On();
            }
        }

        /// <summary>
        /// Calls the button's Decide rather than an off method.
        /// </summary>
        public void Off()
        {
            if (m_btnParts != null)
            {
                m_btnParts.Decide();
            }
        }

        public void UpdateDisplay()
        {
            var isNormalUse = useType == UseType.Normal;

            //Switch切り替え一括処理
            if (m_switchViewList != null)
            {
                for (int i = 0; i < m_switchViewList.Count; i++)
                {
                    m_switchViewList[i].enabled = isNormalUse;
                }
            }

            if (m_uiCryImage != null)
            {
                // The image is visible only while crystalID is not -1, and it is set only in that
                // case.
                m_uiCryImage.isVisible = crystalID != -1;
                if (m_uiCryImage.isVisible)
                {
                    m_uiCryImage.SetItemImage(crystalID);
                }
            }

            if(m_newItem != null)
            {
                // The badge shows only in Normal use for a new crystal.
                m_newItem.SetEnable(useType == UseType.Normal && isNew == true);
            }

            if (m_viewRegistMark != null)
            {
                // Runs after the switch loop, so a registered crystal keeps its mark even in Icon
                // use.
                m_viewRegistMark.enabled = isRegisted;
            }
            if (m_viewSkillMark != null)
            {
                m_viewSkillMark.enabled = isHaveSkill;
            }

            if (m_uiParamList != null)
            {
                for (int i = 0; i < m_uiParamList.Count; ++i)
                {
                    StatusParam param = m_uiParamList[i];
                    // Each StatusParam takes the stat matching its own mode. Modes not listed here
                    // are left unchanged.
                    switch (param.mode)
                    {
                    case StatusParam.Param.Attack: param.SetNumber(attack); break;
                    case StatusParam.Param.Defense: param.SetNumber(defense); break;
                    case StatusParam.Param.Precision: param.SetNumber(precision); break;
                    case StatusParam.Param.Evasion: param.SetNumber(evasion); break;
                    }
                }
            }
        }

        public void OnClick_Crystal()
        {
            if (onClickCrystal != null)
            {
                // Passes the row itself, so the handler can read crystalData and call SetSelect on
                // it.
                onClickCrystal(this);
            }
        }
    }
}
