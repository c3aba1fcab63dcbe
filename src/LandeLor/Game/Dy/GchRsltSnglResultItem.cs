/*
 * Shows one gacha result: a background character image, a 3D model rendered into a RenderTexture
 * through a loaded camera, rarity and new-item animations, optional equipment status, held-cost
 * widgets and action buttons. Co_Restart builds these pieces once, Refresh fills them from a
 * result entry, and Co_Clear releases them. Every appear, skip and leave transition runs through
 * the one m_workTransition slot, so starting any of them stops the one in progress. The
 * m_isPlayTransition and m_isRefreshing flags, which the owning view polls, are set synchronously
 * when each coroutine starts. The view also receives button clicks through the onClick delegates.
 */
namespace LandeLor.Game.Dy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using LandeLor.Game.Common;
    using LandeLor.Game.Menu;
    using LandeLor.Net;
    using LanbeTix;
    using LanbeTix.Gfx;

    public class GchRsltSnglResultItem : UIObject
    {
        /// <summary>
        /// Called by Update on the first ended touch in a frame, only while isPlayingDemo is true.
        /// </summary>
        private Action m_onTouchScreen;
        private bool m_isExecuteDemo;
        /// <summary>
        /// Computed in Co_Refresh and applied to the gacha buttons by both Co_AppearDirect and
        /// Co_SkipAppearDirect.
        /// </summary>
        private bool m_isValidGachaBtn;
        [SerializeField]
        private RectTransform m_attachStatus;
        [SerializeField]
        private List<GchHaveCost> m_haveCostList;
        [SerializeField]
        private LoadImageIcon m_uiCharaImage;
        /// <summary>
        /// Every image in this list is given the same render texture, which is sized from the first
        /// entry.
        /// </summary>
        [SerializeField]
        private List<RawImageEx> m_uiModelImages;
        /// <summary>
        /// Holds both gacha and skip buttons. partsType tells them apart, so SetEnabelSkip touches
        /// only the skip buttons and the appear coroutines touch only the gacha buttons.
        /// </summary>
        [SerializeField]
        private List<GchRsltSnglResultItemBtnParts> m_btnParts;
        /// <summary>
        /// Five layouts indexed by result rarity from 0 to 4, filled in InitializeFromLayout. A
        /// rarity outside that range makes indexing throw.
        /// </summary>
        private List<AbsoluteLayout> m_animRarityAbsList;
        private AbsoluteLayout m_animSwitchAbs;
        private AbsoluteLayout m_animNewAbs;
        /// <summary>
        /// Stays -1 until the first Co_Refresh looks up the character for the result item.
        /// </summary>
        private int m_execCharaID = -1;
        private CmnEquipStatusItem m_uiStatus;
        private Camera m_modelCamera;
        private RenderTexture m_modelRenderTexture;
        private bool m_isPlayTransition;
        private bool m_isRefreshing;
        private NetGachaGetData m_resultData;
        private GchTempDatabase m_tempDatabase;
        /// <summary>
        /// Handles to the running coroutines, so that a new Refresh or transition can stop the
        /// previous one instead of running alongside it.
        /// </summary>
        private IEnumerator m_workRefresh;
        private IEnumerator m_workRefreshModel;
        private IEnumerator m_workTransition;

        public void AppearDirect()
        {
            if (this.m_workTransition != null)
            {
                base.StopCoroutine(this.m_workTransition);
            }
            this.m_workTransition = this.Co_AppearDirect();
            // StartCoroutine runs the body up to its first yield before returning, so
            // isPlayTransition already reads true when the caller starts polling.
            base.StartCoroutine(this.m_workTransition);
        }

        private IEnumerator Co_AppearDirect()
        {
            this.m_isPlayTransition = true;
            using (List<GchRsltSnglResultItemBtnParts>.Enumerator enumerator = this.m_btnParts.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GchRsltSnglResultItemBtnParts current = enumerator.Current;
                    if (current.partsType == GchRsltSnglResultItemBtnParts.PartsType.Gacha)
                    {
                        // Gacha buttons are shown only when Co_Refresh found the pull affordable
                        // and of the normal cost type.
                        current.SetVisible(this.m_isValidGachaBtn);
                    }
                }
            }
            this.m_animInOutAbs.StartSiblingAnimIn();
            yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
            DyConst.EquipmentType equipType = DyUtility.GetEquipType(this.m_resultData.itemID);
            // Slot 0 is the buffer filled by the view's Co_DirectPrior. The model is shown only
            // after the in animation has finished.
            DyPlayer g = GachaResult.GetModelFromBuffer(0);
            g.SetActive(true);
            g.SetDisplayWeapon(equipType == DyConst.EquipmentType.Weapon);
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            // The gacha setting's offset is added to both the model position and the camera
            // position in Co_Refresh, so moving the offset keeps the model in frame.
            g.transform.localPosition = this.gachaSetting.gachaResultModelPosition + this.gachaSetting.gachaResultOffsetPosition;
            g.transform.localRotation = Quaternion.Euler(this.gachaSetting.gachaResultModelRotation);
            GachaResult.CallGachaMotion(g, g.CharacterID, equipType);
            using (List<RawImageEx>.Enumerator enumerator2 = this.m_uiModelImages.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    // These images display the camera's render texture, so the model becomes
                    // visible only now.
                    enumerator2.Current.enabled = true;
                }
            }
            GachaResult.instance.PlayDirectFXEffect((DyConst.Rarity) this.m_resultData.rarity, true);
            this.m_workTransition = null;
            // If this coroutine is stopped early, the flag stays true until the replacing
            // coroutine clears it.
            this.m_isPlayTransition = false;
            yield break;
        }

        public void AppearItem()
        {
            if (this.m_workTransition != null)
            {
                base.StopCoroutine(this.m_workTransition);
            }
            this.m_workTransition = this.Co_AppearItem();
            base.StartCoroutine(this.m_workTransition);
        }

        private IEnumerator Co_AppearItem()
        {
            this.m_isPlayTransition = true;
            // The rarity layout is picked by the raw rarity value, for example 2 selects the third
            // entry, "sw_result_mov_03_chara".
            AbsoluteLayout animRarityAbs = this.m_animRarityAbsList[this.m_resultData.rarity];
            // The in/out layout is held still while the rarity logo plays in, then moves on to its
            // second in state.
            this.m_animInOutAbs.StartSiblingAnimGoStop("st_stop", "st_stop");
            animRarityAbs.StartSiblingAnimIn();
            yield return base.StartCoroutine(this.Co_WaitAnim(animRarityAbs));
            animRarityAbs.StartSiblingAnimLoop("logo_");
            this.m_animInOutAbs.StartSiblingAnimGoStop("go_in_02", "st_in_02");
            // The layout's enabled flag mirrors isFirstGet as set in Co_Refresh, so the New badge
            // animates only for a first acquisition.
            if (this.m_animNewAbs.enabled)
            {
                this.m_animNewAbs.StartSiblingAnimIn();
            }
            yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
            this.m_animInOutAbs.StartSiblingAnimLoop("logo_");
            if (this.m_animNewAbs.enabled)
            {
                this.m_animNewAbs.StartSiblingAnimLoop("logo_");
            }
            this.m_workTransition = null;
            this.m_isPlayTransition = false;
            yield break;
        }

        /// <summary>
        /// Does nothing. This item's appearance is driven instead through AppearDirect and
        /// AppearItem.
        /// </summary>
        public override void AppearMain()
        {
        }

        public override IEnumerator Co_Restart()
        {
            this.AddRefreshCount();
            // Order matters: Co_SetupRenderingData creates the camera that Co_Refresh later
            // configures without a null check, so Restart must finish before Refresh.
            yield return base.StartCoroutine(this.Co_SetupBG());
            yield return base.StartCoroutine(this.Co_SetupRenderingData());
            yield return base.StartCoroutine(this.Co_SetupStatus());
            this.SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            this.AddRefreshCount();
            this.m_uiCharaImage.Clear();
            while (this.m_uiCharaImage.doRefreshing)
            {
                yield return null;
            }
            if (this.m_modelCamera != null)
            {
                // The target texture is detached before the camera is freed and the texture
                // destroyed below, so the released camera no longer refers to it.
                this.m_modelCamera.targetTexture = null;
                yield return base.StartCoroutine(this.Co_FreePrefab(UIAssetManager.Type.MenuModelCamera, this.m_modelCamera.gameObject));
                this.m_modelCamera = null;
            }
            if (this.m_modelRenderTexture != null)
            {
                UnityEngine.Object.Destroy(this.m_modelRenderTexture);
                // Fields are nulled so that OnDestroy and a repeated Clear skip what is already
                // released.
                this.m_modelRenderTexture = null;
            }
            if (this.m_uiStatus != null)
            {
                yield return base.StartCoroutine(this.Co_FreePrefab(UIAssetManager.Type.CmnEquipStatusItem, this.m_uiStatus.gameObject));
                this.m_uiStatus = null;
            }
            if (this.m_haveCostList != null)
            {
                for (int i = 0; i < this.m_haveCostList.Count; i++)
                {
                    this.m_haveCostList[i].Reset();
                }
            }
            this.SubRefreshCount();
        }

        private IEnumerator Co_Leave()
        {
            this.m_isPlayTransition = true;
            // The out animation runs only when the in/out layout is enabled, and the wait covers
            // only that layout. The direct FX is cleared in either case.
            if (this.m_animInOutAbs.enabled)
            {
                this.m_animInOutAbs.StartSiblingAnimOut();
                this.m_animRarityAbsList[this.m_resultData.rarity].StartSiblingAnimOut();
                if (this.m_animNewAbs.enabled)
                {
                    this.m_animSwitchAbs.StartSiblingAnimOut();
                }
                yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
            }
            GachaResult.instance.ClearDirectFXEffect();
            this.m_workTransition = null;
            this.m_isPlayTransition = false;
            yield break;
        }

        private IEnumerator Co_Refresh(GchTempDatabase _tempDatabase, NetGachaGetData _resultData)
        {
            this.m_isRefreshing = true;
            this.m_resultData = _resultData;
            this.m_tempDatabase = _tempDatabase;
            // The character id selects the background image here and is exposed through
            // execCharaID for the view's voice call.
            this.m_execCharaID = this.m_tempDatabase.GetGachaEquipCharacterID(_resultData.itemID);
            this.m_uiCharaImage.isVisible = true;
            this.m_uiCharaImage.SetImage(TextureLoader.TextureType.GachaBG, this.m_execCharaID);
            if (this.m_uiStatus != null)
            {
                this.m_uiStatus.useType = CmnEquipStatusItem.UseType.Gacha;
                // Status is shown for the item's level-1 equipment data. It is skipped when
                // Co_SetupStatus found no attach point.
                this.m_uiStatus.equipData = DyUtility.GetEquipLvData(this.m_resultData.itemID, 1);
                this.m_uiStatus.UpdateDisplay();
            }
            int costItemID = this.m_tempDatabase.GetCostCurrencyItemID();
            bool isPayCost = this.m_tempDatabase.IsPayCost();
            GachaCostType costType = this.m_tempDatabase.GetGachaCostTypeSelectedGacha();
            // The gacha button starts valid only for the normal cost type. For any currency other
            // than item 0xf4241, the pull must also be affordable: a normal pull with too little
            // of that currency gives false.
            this.m_isValidGachaBtn = costType == GachaCostType.Normal;
            if (costItemID != 0xf4241)
            {
                this.m_isValidGachaBtn &= this.m_tempDatabase.IsEnoughHaveCostSelectedGacha();
            }
            int cost = this.m_tempDatabase.GetCost();
            for (int j = 0; j < this.m_btnParts.Count; j++)
            {
                GchRsltSnglResultItemBtnParts btn = this.m_btnParts[j];
                if (btn.partsType == GchRsltSnglResultItemBtnParts.PartsType.Gacha)
                {
                    btn.SetCurrecyItemID(costItemID);
                    btn.SetCost(isPayCost, cost);
                }
            }
            this.m_animNewAbs.enabled = this.m_resultData.isFirstGet;
            // The switch state name is rarity + 1 as text, so rarity 0 selects "1" and rarity 4
            // selects "5".
            this.m_animSwitchAbs.StartSiblingAnimGoStop((this.m_resultData.rarity + 1).ToString());
            // Cost widgets and the camera are set up only once the background image has finished
            // loading, so isRefreshing covers the whole load.
            while (this.m_uiCharaImage.isLoading)
            {
                yield return null;
            }
            if (this.m_haveCostList != null)
            {
                for (int k = 0; k < this.m_haveCostList.Count; k++)
                {
                    this.m_haveCostList[k].SetCostItem(costItemID);
                }
            }
            this.RefreshHaveCost();
            // The camera was left inactive in Co_SetupRenderingData and is activated and placed
            // here using the gacha setting, which must already be assigned.
            this.m_modelCamera.gameObject.SetActive(true);
            this.m_modelCamera.transform.localPosition = this.gachaSetting.gachaResultModelCamPosition + this.gachaSetting.gachaResultOffsetPosition;
            this.m_modelCamera.transform.localRotation = Quaternion.Euler(this.gachaSetting.gachaResultModelCamRotation);
            this.m_modelCamera.fieldOfView = this.gachaSetting.gachaResultModelCamFov;
            this.m_modelCamera.backgroundColor = this.gachaSetting.gachaResultModelCamClearColor;
            // The skip button stays hidden until the view's cover setup shows it.
            this.SetEnabelSkip(false);
            this.m_workRefresh = null;
            this.m_workRefreshModel = null;
            this.m_isRefreshing = false;
            yield break;
        }

        private IEnumerator Co_SetupBG()
        {
            // Setup must report ready before Restart is called, and Restart must finish refreshing
            // before the image can take a SetImage call.
            this.m_uiCharaImage.Setup(null);
            while (!this.m_uiCharaImage.isReady)
            {
                yield return null;
            }
            this.m_uiCharaImage.Restart();
            while (this.m_uiCharaImage.doRefreshing)
            {
                yield return null;
            }
            yield break;
        }

        private IEnumerator Co_SetupRenderingData()
        {
            Vector2 texSize = (this.m_uiModelImages[0].transform as RectTransform).sizeDelta;
            // The texture size is the first model image's sizeDelta truncated to ints, and 0x18 is
            // the depth-buffer bit count passed to the RenderTexture constructor.
            this.m_modelRenderTexture = new RenderTexture((int) texSize.x, (int) texSize.y, 0x18);
            this.m_modelRenderTexture.enableRandomWrite = false;
            int i = 0;
            while (i < this.m_uiModelImages.Count)
            {
                this.m_uiModelImages[i].texture = this.m_modelRenderTexture;
                i++;
            }
            // One frame passes before the camera prefab is requested.
            yield return null;
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            yield return base.StartCoroutine(this.Co_LoadUIObjectPref(UIAssetManager.Type.MenuModelCamera, loadObj => this.m_modelCamera = loadObj.GetComponent<Camera>(), true));
            this.m_modelCamera.targetTexture = this.m_modelRenderTexture;
            this.m_modelCamera.gameObject.SetActive(false);
            // The camera is parented under the asset manager, not under this item, and kept
            // inactive until Co_Refresh has positioned it.
            this.m_modelCamera.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);
        }

        private IEnumerator Co_SetupStatus()
        {
            // Without an attach point m_uiStatus stays null, and Co_Refresh and Co_Clear both skip
            // the status.
            if (m_attachStatus == null)
            {
                yield break;
            }

            yield return base.StartCoroutine(this.Co_LoadUIObjectPref(UIAssetManager.Type.CmnEquipStatusItem, loadObj => this.m_uiStatus = loadObj.GetComponent<CmnEquipStatusItem>(), true));

            // Detail clicks from the status panel are routed through this item's own handlers, so
            // the view receives them through the same delegates as the buttons.
            this.m_uiStatus.onClickDetailFinisher = new Action<int, int>(this.OnClick_SkillDetail);
            this.m_uiStatus.onClickDetailTraining = new Action<int, int>(this.OnClick_TrainingDetail);

            var attachAbs = this.layoutRuntime.FindViewBase(m_attachStatus) as AbsoluteLayout;
            DyUtility.SetParent(m_attachStatus, attachAbs, this.m_uiStatus.transform, false);
        }

        /// <summary>
        /// Polls every frame and ends on the first frame where the layout is no longer playing.
        /// </summary>
        private IEnumerator Co_WaitAnim(AbsoluteLayout _abs)
        {
            while (_abs.IsPlaying())
            {
                yield return null;
            }
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            // The layouts are looked up by id. The as-cast leaves a field null when the id is
            // missing or the view is not an AbsoluteLayout.
            base.m_animInOutAbs = layout.FindViewByExId("root_1_result_01_chara_bg") as AbsoluteLayout;
            this.m_animSwitchAbs = layout.FindViewByExId("swtbl_result_mov_mov_01") as AbsoluteLayout;
            this.m_animNewAbs = layout.FindViewByExId("sw_result_new_new") as AbsoluteLayout;
            StringBuilder sb = new StringBuilder(0x20);
            this.m_animRarityAbsList = new List<AbsoluteLayout>();
            // Builds ids "sw_result_mov_01_chara" through "sw_result_mov_05_chara", so list index
            // i holds the layout numbered i + 1.
            for (int i = 0; i < 5; i++)
            {
                sb.Clear();
                sb.AppendFormat("sw_result_mov_{0:D2}_chara", i + 1);
                AbsoluteLayout item = layout.FindViewByExId(sb.ToString()) as AbsoluteLayout;
                this.m_animRarityAbsList.Add(item);
            }
            // Returns true whatever the lookups found.
            return true;
        }

        /// <summary>
        /// Each OnClick handler forwards to the matching delegate assigned by the owner and does
        /// nothing when none is set.
        /// </summary>
        public void OnClick_Back()
        {
            if (this.onClickBack != null)
            {
                this.onClickBack();
            }
        }

        public void OnClick_Gacha(int _numberOfTimes)
        {
            if (this.onClickGacha != null)
            {
                this.onClickGacha(_numberOfTimes);
            }
        }

        public void OnClick_Skip()
        {
            if (this.onClickSkip != null)
            {
                this.onClickSkip();
            }
        }

        public void OnClick_SkillDetail(int _skillID, int _skillLv)
        {
            if (this.onClickSkillDetail != null)
            {
                this.onClickSkillDetail(_skillID, _skillLv);
            }
        }

        public void OnClick_TrainingDetail(int _trainingID, int _trainingLv)
        {
            if (this.onClickTrainingDetail != null)
            {
                this.onClickTrainingDetail(_trainingID, _trainingLv);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (this.m_modelRenderTexture != null)
            {
                // Releases the render texture when the object is destroyed without Co_Clear having
                // run first.
                UnityEngine.Object.Destroy(this.m_modelRenderTexture);
                this.m_modelRenderTexture = null;
            }
        }

        public void Refresh(GchTempDatabase _tempDatabase, NetGachaGetData _resultData)
        {
            // Both refresh coroutines are stopped so that an earlier refresh cannot overwrite the
            // new result data after this one starts.
            if (this.m_workRefresh != null)
            {
                base.StopCoroutine(this.m_workRefresh);
            }
            if (this.m_workRefreshModel != null)
            {
                base.StopCoroutine(this.m_workRefreshModel);
            }
            this.m_workRefresh = this.Co_Refresh(_tempDatabase, _resultData);
            base.StartCoroutine(this.m_workRefresh);
        }

        /// <summary>
        /// Reads m_tempDatabase, so it requires a prior Co_Refresh to have set it.
        /// </summary>
        public void RefreshHaveCost()
        {
            int costItemID = this.m_tempDatabase.GetCostCurrencyItemID();
            int haveCost = this.m_tempDatabase.GetHaveCost();
            bool isPayCost = this.m_tempDatabase.IsPayCost();
            int groupIndex = 1;
            int payValue = this.m_tempDatabase.GetHaveCost();
            int freeValue = payValue;
            // By default group 1 is shown, with both widget slots displaying the held cost. When
            // the pull is not paid and the currency is item 0xf4241, group 2 is shown instead,
            // with the user's paid and free balances split across the slots.
            if (!isPayCost && (costItemID == 0xf4241))
            {
                groupIndex = 2;
                payValue = (int) SingletonBehaviour<Database>.Instance.user.payMC;
                freeValue = (int) SingletonBehaviour<Database>.Instance.user.freeMC;
            }
            if (this.m_haveCostList != null)
            {
                for (int i = 0; i < this.m_haveCostList.Count; i++)
                {
                    GchHaveCost gchHaveCost = this.m_haveCostList[i];
                    // Each widget is shown only if its group matches. Index 0 takes the pay value
                    // and any other index the free value. For example, in group 2 the widget with
                    // index 0 shows payMC and the widget with index 1 shows freeMC.
                    gchHaveCost.isVisible = gchHaveCost.m_group == groupIndex;
                    gchHaveCost.isPay = (gchHaveCost.m_index == 0) && (costItemID == 0xf4241);
                    gchHaveCost.SetHaveQuantity((gchHaveCost.m_index == 0) ? payValue : freeValue);
                }
            }
        }

        /// <summary>
        /// Returns the visuals to the waiting state: the background image and model images are
        /// hidden, the skip button is hidden and the direct FX is cleared.
        /// </summary>
        public void ResetTransition()
        {
            if (this.m_workTransition != null)
            {
                base.StopCoroutine(this.m_workTransition);
                this.m_workTransition = null;
            }
            this.m_animInOutAbs.StartSiblingAnimGoStop("st_wait");
            this.m_animNewAbs.StartAllAnimGoStop("st_wait");
            this.m_uiCharaImage.isVisible = false;
            for (int i = 0; i < this.m_uiModelImages.Count; i++)
            {
                this.m_uiModelImages[i].enabled = false;
            }
            this.SetEnabelSkip(false);
            GachaResult.instance.ClearDirectFXEffect();
        }

        public void SetEnabelSkip(bool _isEnable)
        {
            if (this.m_btnParts != null)
            {
                for (int i = 0; i < this.m_btnParts.Count; i++)
                {
                    GchRsltSnglResultItemBtnParts btn = this.m_btnParts[i];
                    if (btn.partsType == GchRsltSnglResultItemBtnParts.PartsType.Skip)
                    {
                        btn.SetVisible(_isEnable);
                    }
                }
            }
        }

        public void SkipAppearDirect()
        {
            if (this.m_workTransition != null)
            {
                base.StopCoroutine(this.m_workTransition);
                this.m_workTransition = null;
            }
            // Runs the instant form of Co_AppearDirect, with the same model placement and FX but
            // no waiting on the in animation.
            this.m_workTransition = this.Co_SkipAppearDirect();
            base.StartCoroutine(this.m_workTransition);
        }

        private IEnumerator Co_SkipAppearDirect()
        {
            this.m_isPlayTransition = true;
            using (List<GchRsltSnglResultItemBtnParts>.Enumerator enumerator = this.m_btnParts.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GchRsltSnglResultItemBtnParts current = enumerator.Current;
                    if (current.partsType == GchRsltSnglResultItemBtnParts.PartsType.Gacha)
                    {
                        current.SetVisible(this.m_isValidGachaBtn);
                    }
                }
            }
            // The in/out layout jumps straight to its "st_in" state instead of playing in.
            this.m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
            DyConst.EquipmentType equipType = DyUtility.GetEquipType(this.m_resultData.itemID);
            DyPlayer g = GachaResult.GetModelFromBuffer(0);
            g.SetActive(true);
            g.SetDisplayWeapon(equipType == DyConst.EquipmentType.Weapon);
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            g.transform.localPosition = this.gachaSetting.gachaResultModelPosition + this.gachaSetting.gachaResultOffsetPosition;
            g.transform.localRotation = Quaternion.Euler(this.gachaSetting.gachaResultModelRotation);
            GachaResult.CallGachaMotion(g, g.CharacterID, equipType);
            // Five frames pass after the motion call before the model images are enabled and the
            // FX plays.
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            using (List<RawImageEx>.Enumerator enumerator2 = this.m_uiModelImages.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    enumerator2.Current.enabled = true;
                }
            }
            GachaResult.instance.PlayDirectFXEffect((DyConst.Rarity) this.m_resultData.rarity, true);
            this.m_workTransition = null;
            this.m_isPlayTransition = false;
            yield break;
        }

        public void SkipAppearItem()
        {
            if (this.m_workTransition != null)
            {
                base.StopCoroutine(this.m_workTransition);
            }
            this.m_workTransition = this.Co_SkipAppearItem();
            base.StartCoroutine(this.m_workTransition);
        }

        /// <summary>
        /// Puts every layout straight into its looping state without waiting. Since nothing yields
        /// before the end, the transition is already over when SkipAppearItem returns.
        /// </summary>
        private IEnumerator Co_SkipAppearItem()
        {
            this.m_isPlayTransition = true;
            AbsoluteLayout animRarityAbs = this.m_animRarityAbsList[this.m_resultData.rarity];
            this.m_animInOutAbs.StartSiblingAnimGoStop("st_stop", "st_stop");
            animRarityAbs.StartSiblingAnimLoop("logo_");
            this.m_animInOutAbs.StartSiblingAnimLoop("logo_");
            if (this.m_animNewAbs.enabled)
            {
                this.m_animNewAbs.StartSiblingAnimLoop("logo_");
            }
            this.m_workTransition = null;
            this.m_isPlayTransition = false;
            yield break;
        }

        public void SkipLeave()
        {
            if (this.m_workTransition != null)
            {
                base.StopCoroutine(this.m_workTransition);
            }
            this.m_workTransition = this.Co_SkipLeave();
            base.StartCoroutine(this.m_workTransition);
        }

        private IEnumerator Co_SkipLeave()
        {
            this.m_isPlayTransition = true;
            if (this.m_animInOutAbs.enabled)
            {
                // Jumps the layouts straight to their "st_out" states instead of playing the out
                // animations that Co_Leave waits on.
                this.m_animInOutAbs.StartSiblingAnimGoStop("st_out", "st_out");
                this.m_animRarityAbsList[this.m_resultData.rarity].StartSiblingAnimGoStop("st_out", "st_out");
                if (this.m_animNewAbs.enabled)
                {
                    this.m_animSwitchAbs.StartSiblingAnimGoStop("st_out", "st_out");
                }
            }
            GachaResult.instance.ClearDirectFXEffect();
            this.m_workTransition = null;
            this.m_isPlayTransition = false;
            yield break;
        }

        protected override void Update()
        {
            // At most one callback per frame: the loop stops at the first touch that has ended.
            if (this.isPlayingDemo && (0 < InputManager.Instance.TouchCount))
            {
                for (int i = 0; i < InputManager.Instance.TouchCount; i++)
                {
                    TouchInfo info = InputManager.Instance.GetTouchInfo(i);
                    if (info.isEnded)
                    {
                        if (this.m_onTouchScreen != null)
                        {
                            this.m_onTouchScreen();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same as LeaveMain: plays the out animations through the shared transition slot.
        /// </summary>
        public void Leave()
        {
            this.LeaveMain();
        }

        public override void LeaveMain()
        {
            if (this.m_workTransition != null)
            {
                base.StopCoroutine(this.m_workTransition);
            }
            this.m_workTransition = this.Co_Leave();
            base.StartCoroutine(this.m_workTransition);
        }

        public Action onClickBack { get; set; }

        public Action<int> onClickGacha { get; set; }

        public Action<int, int> onClickSkillDetail { get; set; }

        public Action<int, int> onClickTrainingDetail { get; set; }

        public Action onClickSkip { get; set; }

        public bool isPlayingDemo
        {
            get
            {
                return this.m_isExecuteDemo;
            }
        }

        public override bool isPlayTransition
        {
            get
            {
                return this.m_isPlayTransition;
            }
        }

        public bool isRefreshing
        {
            get
            {
                return this.m_isRefreshing;
            }
        }

        public int execCharaID
        {
            get
            {
                return this.m_execCharaID;
            }
        }

        public DyConst.Rarity rarity
        {
            get
            {
                if (this.m_resultData != null)
                {
                    return (DyConst.Rarity) this.m_resultData.rarity;
                }
                // D is returned before any result data has arrived. Otherwise the raw rarity value
                // is cast to the enum.
                return DyConst.Rarity.D;
            }
        }

        /// <summary>
        /// Assigned by the owning view in Co_Restart and set to null in its Co_Clear.
        /// </summary>
        public GachaSetting gachaSetting { get; set; }
    }
}
