/*
 * List row for one owned equipment item (NetOwnEquipData), shown relative to an optional
 * characterData. Co_Restart loads a new-item badge, prepares the icons, resets data and modes,
 * redraws through UpdateDisp, and idles the button. Co_Clear frees the badge and clears the icons
 * and owner icon. The read-only properties derive values from equipData and characterData, with
 * defaults when they are null. UpdateDisp turns those values into icon, owner, rarity, stat, equip
 * state, enhance state, size and badge visuals. CmnListEquipItemBtnParts reports decides through
 * OnClick_Equip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnListEquipItem : UIObject
    {
        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform m_attachNewItem;
        [UnityEngine.SerializeField]
        private LoadImageIcon[] m_uiIcons;
        [UnityEngine.SerializeField]
        private RarityIcon m_uiRarity = null;
        [UnityEngine.SerializeField]
        private ParamIcon m_uiParamIcon;
        [UnityEngine.SerializeField]
        private ManualNumberDigit m_uiParamValue;
        [UnityEngine.SerializeField]
        private EquipStateIcon m_uiEquipState;
        [UnityEngine.SerializeField]
        private EnhanceStateIcon m_uiEnhanceState;
        [UnityEngine.SerializeField]
        private RawImageEx m_uiSizeNG;
        [UnityEngine.SerializeField]
        private LoadImageIcon m_uiOwnerIcon;
        [UnityEngine.SerializeField]
        private CmnListEquipItemBtnParts m_btnParts;

        /// <summary>
        /// Loaded in Co_SetupNew and freed and nulled in Co_Clear. It stays null when there is no
        /// attach point.
        /// </summary>
        private CmnNewItem m_newItem;
        /// <summary>
        /// Chooses the enhance state icon: Equip always shows none, and VersionUp shows the
        /// version-up state.
        /// </summary>
        public enum UseType
        {
            /// <summary>装備.</summary>
            Equip = 0,
            /// <summary>強化.</summary>
            VersionUp,
        }

        public UseType useType;
        /// <summary>
        /// The owner icon is shown only while this is true. Co_Restart resets it to false.
        /// </summary>
        public bool isVisibleOwnerIcon;
        /// <summary>
        /// Chooses which stat paramerterValue returns and which icon ParamIcon shows.
        /// </summary>
        public DyConst.ParamDispMode dispMode = DyConst.ParamDispMode.Defense;

        public Action<CmnListEquipItem> onClickEquip { get; set; }

        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            yield return StartCoroutine(Co_SetupNew());
            yield return StartCoroutine(Co_SetupImage());

            // With no data the redraw shows equipID -1, rarity D, a zero value and state None.
            characterData = null;
            equipData = null;
            useType = UseType.Equip;
            dispMode = DyConst.ParamDispMode.Defense;
            isVisibleOwnerIcon = false;

            UpdateDisp();
            SetIdleButton();

            SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            if (m_newItem != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_newItem.gameObject));
                m_newItem = null;
            }
            // Unlike UpdateDisp, this and Co_SetupImage do not check m_uiIcons for null, so the
            // array must be assigned.
            for (int i = 0; i < m_uiIcons.Length; ++i)
            {
                LoadImageIcon image = m_uiIcons[i];
                image.Clear();
                while (image.doRefreshing)
                {
                    yield return null;
                }
            }

            // The owner icon is optional, so it is cleared only when assigned, and the clear is
            // waited on like the other icons.
            if (m_uiOwnerIcon != null)
            {
                m_uiOwnerIcon.Clear();
                while (m_uiOwnerIcon.doRefreshing)
                {
                    yield return null;
                }
            }

            SubRefreshCount();
        }

        private IEnumerator Co_SetupNew()
        {
            if (m_attachNewItem != null)
            {
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, delegate (UnityEngine.GameObject loadObj)
                {
                    m_newItem = loadObj.GetComponent<CmnNewItem>();
                }, true));
                // Finds the layout view behind the attach point and parents the loaded badge under
                // it. This requires the load callback to have set m_newItem.
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachNewItem) as AbsoluteLayout;
                DyUtility.SetParent(m_attachNewItem.transform, attachAbs, m_newItem.transform);
            }
        }

        private IEnumerator Co_SetupImage()
        {
            for (int i = 0; i < m_uiIcons.Length; ++i)
            {
                LoadImageIcon image = m_uiIcons[i];
                image.Setup();
                while (!image.isReady)
                {
                    yield return null;
                }
                image.Restart();
                while (image.doRefreshing)
                {
                    yield return null;
                }
            }
        }

        public LandeLor.Game.Common.CharacterData characterData { get; set; }

        public LandeLor.Net.NetOwnEquipData equipData { get; set; }

        /// <summary>
        /// False when there is no data; otherwise equipData.IsSizeNG decides.
        /// </summary>
        public bool isSizeNG
        {
            get { return equipData != null ? equipData.IsSizeNG() : false; }
        }
		
        public bool isNew
        {
            get { return equipData != null ? equipData.isNew : false; }
        }

        public long dataID { get { return equipData != null ? equipData.dataID : 0L; } }
        public int equipID { get { return equipData != null ? equipData.id : -1; } }
        public int equipVersion { get { return equipData != null ? equipData.version : 0; } }
        /// <summary>
        /// With no characterData this is -1. It is compared against equipUserID and wearUserID only
        /// after isEquip or isWear is true.
        /// </summary>
        public int characterID { get { return characterData != null ? characterData.id : -1; } }
        public int ownerID { get { return equipData != null ? equipData.ownerID : -1; } }
        public int equipUserID { get { return equipData != null ? equipData.equipUserID : -1; } }
        public int wearUserID { get { return equipData != null ? equipData.wearUserID : -1; } }
        public bool isEquip { get { return equipData != null ? equipData.IsEquip() : false; } }
        public bool isWear { get { return equipData != null ? equipData.IsWear() : false; } }
        /// <summary>
        /// With no data this is FillUp. In VersionUp use, FillUp matches neither MaxLv nor Short,
        /// so it shows the VersionUp icon.
        /// </summary>
        public LandeLor.Net.NetOwnEquipData.VersionUpState versionUpState { get { return equipData != null ? equipData.versionUpState : LandeLor.Net.NetOwnEquipData.VersionUpState.FillUp; } }

        /// <summary>
        /// Only Defense, Attack and Evasion are mapped. HP or Precision, or missing data, gives 0.
        /// For example, Attack returns equipData.attack cast to int.
        /// </summary>
        public int paramerterValue
        {
            get
            {
                if (equipData != null)
                {
                    switch (dispMode)
                    {
                    case DyConst.ParamDispMode.Defense: return (int)equipData.defense;
                    case DyConst.ParamDispMode.Attack: return (int)equipData.attack;
                    case DyConst.ParamDispMode.Evasion: return (int)equipData.evasion;
                    }
                }
                return 0;
            }
        }

        public DyConst.Rarity rarity
        {
            // The raw rarity is cast to DyConst.Rarity; missing data gives D.
            get { return equipData != null ? (DyConst.Rarity)equipData.rarity : DyConst.Rarity.D; }
        }

        public void UpdateDisp()
        {
            if (m_uiIcons != null)
            {
                for (int i = 0; i < m_uiIcons.Length; ++i)
                {
                    // Every icon gets the same ID and version.
                    m_uiIcons[i].SetItemImage(equipID, equipVersion);
                }
            }
            if (m_uiOwnerIcon != null)
            {
                m_uiOwnerIcon.isVisible = isVisibleOwnerIcon;
                if (m_uiOwnerIcon.isVisible)
                {
                    // Shows the owner's mini character icon by ownerID.
                    m_uiOwnerIcon.SetCharacterImage(TextureLoader.CharaPackType.IconMini, ownerID);
                }
            }
            if (m_uiRarity != null)
            {
                m_uiRarity.SetRarity(rarity);
            }
            if (m_uiParamIcon != null)
            {
                m_uiParamIcon.SetParam(dispMode);
            }
            if (m_uiParamValue != null)
            {
                m_uiParamValue.SetNumber(paramerterValue);
            }
            if (m_uiEquipState != null)
            {
                // isEquip is checked before isWear, so an item that is both shows Equip. The
                // viewed character's own state shows plainly; otherwise the other user's ID is
                // passed. For example, characterID 5 with equipUserID 7 calls SetState(Equip, 7).
                if (isEquip)
                {
                    if (characterID == equipUserID)
                    {
                        m_uiEquipState.SetState(EquipStateIcon.State.Equip);
                    }
                    else
                    {
                        m_uiEquipState.SetState(EquipStateIcon.State.Equip, equipUserID);
                    }
                }
                else if (isWear)
                {
                    if (characterID == wearUserID)
                    {
                        m_uiEquipState.SetState(EquipStateIcon.State.Wear);
                    }
                    else
                    {
                        m_uiEquipState.SetState(EquipStateIcon.State.Wear, wearUserID);
                    }
                }
                else
                {
                    m_uiEquipState.SetState(EquipStateIcon.State.None);
                }
            }
			if (m_uiEnhanceState != null)
			{
				switch (useType)
				{
				case UseType.Equip:
				{
					m_uiEnhanceState.SetState(EnhanceStateIcon.State.None);
				} break;
				case UseType.VersionUp:
				{
					// MaxLv maps to LvMax and Short to Shortage. Every other state, FillUp
					// included, maps to VersionUp.
					switch (versionUpState)
					{
					case LandeLor.Net.NetOwnEquipData.VersionUpState.MaxLv: m_uiEnhanceState.SetState(EnhanceStateIcon.State.LvMax); break;
					case LandeLor.Net.NetOwnEquipData.VersionUpState.Short: m_uiEnhanceState.SetState(EnhanceStateIcon.State.Shortage); break;
					default: m_uiEnhanceState.SetState(EnhanceStateIcon.State.VersionUp); break;
					}
				} break;
				}
			}
            if (m_uiSizeNG != null)
			{
				m_uiSizeNG.enabled = isSizeNG;
			}
            if (m_newItem != null)
            {
                // Unlike the crystal row, the badge here ignores use type.
                m_newItem.SetEnable(isNew);
            }
        }

        public void SetEnableTouch(bool _isEnable)
        {
            if (m_btnParts != null)
            {
                m_btnParts.SetEnableTouch(_isEnable);
            }
        }

        public void SetIdleButton()
        {
            if (m_btnParts != null)
            {
                // ForceOffIdle returns the button to its idle state.
                m_btnParts.ForceOffIdle();
            }
        }

        public void SetSelectButton()
        {
            if (m_btnParts != null)
            {
                // The part's ForceDecideIdle also starts its looping decide animation.
                m_btnParts.ForceDecideIdle();
            }
        }

        public void SetLock()
        {
            if (m_btnParts != null)
            {
                // Plays the part's st_bot_imp pose.
                m_btnParts.Lock();
            }
        }

        public void SetSelect()
        {
            if (m_btnParts != null)
            {
                m_btnParts.Select();
            }
        }

        public CmnListEquipItemBtnParts button
        {
            get { return m_btnParts; }
        }

        public void OnClick_Equip()
        {
            if (onClickEquip != null)
            {
                // Passes the row itself to the handler.
                onClickEquip(this);
            }
        }
    }
}
