/*
 * Drives one entry of a scrolling gacha list. Refresh stores the entry's index and NetGachaData,
 * then rebuilds the cost readouts, discount overlay, draw buttons, arrow buttons, images,
 * equipment parameters and model rotation in that order. Each frame, Update decays the model's
 * spin, checks whether the profile image overlaps the scroll view on screen, and, while visible
 * with at least two featured slots, steps the featured slot every comeOnChangeIntervalSec. Touches
 * from UITouchManager drag the model, fling it with inertia or report a short tap, and button
 * parts call the OnClick methods, which forward to the owner's delegates. SetScrollRect must be
 * called before any visibility check runs, and SetUICamera supplies the camera for the screen
 * rects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
public class GchTpGachaListItem : UIObject, IUITouchListener
{
    /// <summary>
    /// Cost item ID that makes haveCost read currency balances and RefreshHaveCost use the
    /// two-balance layout. costCurrentcyItemID also falls back to it when no data is set.
    /// </summary>
    private const int CurrencyItemID = 1000001;

    public System.Action<int> onClickDetail { get; set; }
    public System.Action<int, int> onClickGacha { get; set; }
    public System.Action<int, int> onClickFinisherDetail { get; set; }
    public System.Action<int, int> onClickCrystalSkillDetail { get; set; }
    public System.Action<GchTpGachaListItem> onCallbackChange { get; set; }
    public System.Action<GchTpGachaListItem> onCallbackVisible { get; set; }
    public System.Action<GchTpGachaListItem> onCallbackInvisible { get; set; }
    public System.Action<GchTpGachaListItem> onCallbackRotate { get; set; }
    public System.Action<GchTpGachaListItem> onCallbackModelTouch { get; set; }

    [SerializeField] private RectTransform m_attachLoad;
    [SerializeField] private LoadImageIcon m_uiTitle;
    [SerializeField] private LoadImageIcon m_uiDescImage;
    /// <summary>
    /// Cost readouts. Each entry's m_group is matched against layout 1 or 2, and its m_index picks
    /// which of the two quantities it shows.
    /// </summary>
    [SerializeField] private List<GchHaveCost> m_haveCostList;
    [SerializeField] private RawImageEx m_uiModelIamge;
    [SerializeField] private RawImageEx m_uiProfileIamge;
    [SerializeField] private GchTpGachaListItemParam m_uiEquipParam;
    /// <summary>
    /// Button parts of every kind. RefreshGachaButton and RefreshArrowButton filter this list by
    /// partsType and gachaType.
    /// </summary>
    [SerializeField] private List<GchTpGachaListItemBtnParts> m_btnParts;

    private Camera m_uiCamera;
    private ScrollRect m_scrollRect;
    /// <summary>
    /// Scratch buffers reused every frame by UpdateCheckViewArea, so the corner and rect
    /// calculations allocate nothing.
    /// </summary>
    private Vector3[] m_corners = new Vector3[4];
    private Rect m_r1 = new Rect(0, 0, 0, 0);
    private Rect m_r2 = new Rect(0, 0, 0, 0);
    private CmnLoadingItem m_loadItem;
    /// <summary>
    /// True only while a touch that began on the model image is being tracked.
    /// </summary>
    private bool m_isTouchOn;
    private float m_touchOnTime;
    /// <summary>
    /// Per-frame yaw fling speed, set on release and decayed by UpdateInertia.
    /// </summary>
    private float m_inertia;
    private AbsoluteLayout m_animBtnSwitchAbs;

    public GachaSetting gachaSetting { get; set; }
    /// <summary>
    /// Tuning values read from gachaSetting, with fixed fallbacks of 0.5, 0.9 and 10 seconds while
    /// it is unset.
    /// </summary>
    public float rotationSensitivity
    {
        get { return (gachaSetting != null) ? gachaSetting.modelRotationSensitivity : 0.5f; }
    }
    public float rotationDecrement
    {
        get { return (gachaSetting != null) ? gachaSetting.modelRotationDecrement : 0.9f; }
    }
    public float comeOnChangeIntervalSec
    {
        get { return (gachaSetting != null) ? gachaSetting.comeOnChangeIntervalSec : 10.0f; }
    }

    public GchTpGachaListModelInfo crntComeOnObj = new GchTpGachaListModelInfo();
    public GchTpGachaListModelInfo nextComeOnObj = new GchTpGachaListModelInfo();

    /// <summary>
    /// Character IDs parallel to the featured slots, built in Co_Refresh. Slot 0, and any slot
    /// whose item is 99999, holds -1.
    /// </summary>
    private List<int> m_comeOnCharaList;
    /// <summary>
    /// Focused featured slot, kept within 0..comeOnCount-1 by the wraparound in OnClick_Arrow.
    /// </summary>
    private int m_currentFocusComeOnIndex;
    /// <summary>
    /// Seconds since the last featured change or model touch. Auto-advance fires when this reaches
    /// comeOnChangeIntervalSec.
    /// </summary>
    private float m_changeDelta;
    private int m_index;
    private NetGachaData m_gachaData;
    private bool m_isVisible;
    private bool m_isRefreshing;

    //ワンデー値引き
    private AbsoluteLayout m_oneDayDiscountView;
    private ViewBase m_paramRootView;
    public Vector3 rotateModel = Vector3.zero;

    /// <summary>
    /// The order matters here: auto-advance reads the visibility that UpdateCheckViewArea has just
    /// updated.
    /// </summary>
    protected override void Update()
    {
        UpdateInertia();
        UpdateCheckViewArea();
        UpdateCheckComeOn();
    }
    /// <summary>
    /// Projects the scroll viewport and the profile image to screen rects. It raises the visible or
    /// invisible callback only on a transition, so each callback fires once per change rather than
    /// every frame.
    /// </summary>
    void UpdateCheckViewArea()
    {
        if (m_scrollRect == null) { return; }
        if (m_uiProfileIamge == null) { return; }
        var scrollRectTrans = m_scrollRect.transform as RectTransform;
        scrollRectTrans.GetWorldCorners(m_corners);
        CollisionUtility.CalcScreenRect(m_uiCamera, m_corners, ref m_r1);
        m_uiProfileIamge.rectTransform.GetWorldCorners(m_corners);
        CollisionUtility.CalcScreenRect(m_uiCamera, m_corners, ref m_r2);
        var check = CollisionUtility.RectVsRect(m_r1, m_r2);
        if (check)
        {
            if (!m_isVisible)
            {
                OnCallback_Visible();
            }
        }
        else
        {
            if (m_isVisible)
            {
                OnCallback_Invisible();
            }
        }
    }
    private void UpdateCheckComeOn()
    {
        if (m_gachaData == null) { return; }
        // comeOnCount counts the fixed slot plus the list entries, so a gacha with an empty list
        // never auto-rotates.
        if (comeOnCount < 2) { return; }
        if (!isVisible) { return; }
        m_changeDelta += TimeWrapper.deltaTime;
        // With the default 10 s interval at 60 fps, about 600 frames accumulate before the view
        // steps right; OnClick_Arrow also resets the timer.
        if (comeOnChangeIntervalSec <= m_changeDelta)
        {
            m_changeDelta = 0.0f;
            OnClick_Arrow(GchTpGachaListItemBtnParts.ArrowType.Right);
        }
    }
    /// <summary>
    /// Each frame multiplies the speed by rotationDecrement and subtracts it from the yaw. With
    /// 0.9, a fling of 10 subtracts 9, then 8.1, and so on, about 90 in total. The speed snaps to
    /// zero once its magnitude is 0.000002 or less.
    /// </summary>
    private void UpdateInertia()
    {
        if (m_inertia == 0.0f) { return; }
        var isActive = (0.000002f < Mathf.Abs(m_inertia));
        if (isActive)
        {
            m_inertia *= rotationDecrement;
            rotateModel.y -= m_inertia;
            if (onCallbackRotate != null) { onCallbackRotate(this); }
        }
        else
        {
            m_inertia = 0.0f;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Registering here is what makes UITouchManager deliver touches to CallbackTouch.
        SingletonBehaviour<UITouchManager>.Instance.RegistListener(this);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        SingletonBehaviour<UITouchManager>.Instance.UnregistListener(this);
    }
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
        base.InitializeFromLayout(layout, uvMan);
        m_animInOutAbs = layout.FindViewByExId("root_top_gacha_sclobj_gacha") as AbsoluteLayout;
        m_animBtnSwitchAbs = layout.FindViewByExId( "swtbl_btn_gacha_btn_gacha_01" ) as AbsoluteLayout;
        m_paramRootView = layout.FindViewByExId("sw_top_gacha_prm");
        m_oneDayDiscountView = layout.FindViewByExId("sw_top_gacha_sale") as AbsoluteLayout;

        // Disables raycasting on the graphics under the discount overlay, so they do not catch UI
        // raycasts.
        var rtDisc = layoutRuntime.FindRectTransform( m_oneDayDiscountView );  
        DyUtility.SetEnableRaycastInChildrenGraphic( rtDisc, false );


        //NOTE 今はプロフパネル
        if (m_uiProfileIamge != null) { m_uiProfileIamge.enabled = false; }
        return true;
    }
    /// <summary>
    /// Loads the loading indicator, hides the model and description images, and clears the data and
    /// touch state. The item then stays blank until the next Refresh. The refresh counter brackets
    /// the work.
    /// </summary>
    public override IEnumerator Co_Restart()
    {
        AddRefreshCount();
        yield return StartCoroutine(Co_SetupLoading());
        if (m_uiModelIamge != null) { m_uiModelIamge.enabled = false; }
        if (m_uiDescImage != null) { m_uiDescImage.isVisible = false; }
        m_isVisible = false;
        m_gachaData = null;
        m_touchOnTime = 0;
        m_isTouchOn = false;
        SubRefreshCount();
        yield break;
    }
    /// <summary>
    /// Releases the loading prefab and clears the images and cost readouts. m_loadItem is nulled so
    /// a later Co_SetupLoading loads a fresh instance.
    /// </summary>
    public override IEnumerator Co_Clear()
    {
        AddRefreshCount();
        if (m_loadItem != null)
        {
            yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnLoadingItem, m_loadItem.gameObject));
            m_loadItem = null;
        }
        if (m_uiTitle != null) { m_uiTitle.RemoveImage(); }
        if (m_uiDescImage != null) { m_uiDescImage.RemoveImage(); }
        if (m_haveCostList != null)
        {
            for (int i = 0; i < m_haveCostList.Count; i++)
            {
                m_haveCostList[i].Reset();
            }
        }
        SubRefreshCount();
        yield break;
    }
    private IEnumerator Co_SetupLoading()
    {
        if (m_attachLoad != null)
        {
            // m_loadItem is assigned in the load callback, so it is read only after the yield
            // returns. It starts disabled and is reparented under m_attachLoad.
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnLoadingItem, (loadObj) => { m_loadItem = loadObj.GetComponent<CmnLoadingItem>(); }, true));
            m_loadItem.isEnabled = false;
            var attachAbs = layoutRuntime.FindViewBase(m_attachLoad) as AbsoluteLayout;
            DyUtility.SetParent(m_attachLoad, attachAbs, m_loadItem.transform, false);
        }
    }

    public void SetUICamera(Camera _camera)
    {
        m_uiCamera = _camera;
    }
    public void SetScrollRect(ScrollRect _scrollRect)
    {
        m_scrollRect = _scrollRect;
    }

    public int index { get { return m_index; } }
    public bool isVisible { get { return m_isVisible; } }
    public RawImageEx modelImage { get { return m_uiModelIamge; } }
    public RawImageEx profileImage { get { return m_uiProfileIamge; } }
    public CmnLoadingItem loadingItem { get { return m_loadItem; } }
    /// <summary>
    /// These accessors fall back to -1, CurrencyItemID, 0 or false when no data has been set, so
    /// they can be read before Refresh.
    /// </summary>
    public int gachaID { get { return (m_gachaData != null) ? m_gachaData.id : -1; } }
    public int costCurrentcyItemID { get { return (m_gachaData != null) ? m_gachaData.costItemID : CurrencyItemID; } }
    /// <summary>
    /// For the currency item, a paid-only gacha counts payMC and any other gacha counts totalMC.
    /// Any other cost item returns the owned quantity from user data.
    /// </summary>
    public int haveCost
    {
        get
        {
            if (m_gachaData != null)
            {
                var userData = SingletonBehaviour<Database>.Instance.user;
                if (m_gachaData.costItemID == CurrencyItemID)
                {
                    return (m_gachaData.isPay) ? (int)userData.payMC : (int)userData.totalMC;
                }
                else
                {
                    return userData.GetOwnDataQuantity(m_gachaData.costItemID);
                }
            }
            else
            {
                return 0;
            }
        }
    }
    public bool isPayCost { get { return (m_gachaData != null) ? m_gachaData.isPay : false; } }
    /// <summary>
    /// One more than the list length, because slot 0 is a fixed entry ahead of comeOnItemList; a
    /// list of 2 gives 3 slots.
    /// </summary>
    public int comeOnCount { get { return (m_gachaData != null) ? (m_gachaData.comeOnItemList.Count + 1) : 0; } }

    /// <summary>
    /// 引数の位置　のEquipIDを引く
    /// </summary>
    /// <param name="index">何番目か</param>
    /// <returns>引いてきたEquipID</returns>
    public int GetComeOnItemID(int index)
    {
        // Index 0 yields the fixed 99999, and index i above 0 reads list entry i-1, so index 2
        // reads comeOnItemList[1]. An out-of-range index, or no data, returns -1.
        if (m_gachaData != null && 0 <= index && index < comeOnCount)
        {
            return (index == 0) ? 99999 : m_gachaData.comeOnItemList[index - 1];
        }
        else
        {
            return -1;
        }
    }


    /// <summary>
    /// 引数のインデックスから
    /// キャラを引く
    /// </summary>
    public int GetComeOnCharaID(int _index)
    {
        if (m_comeOnCharaList != null && 0 <= _index && _index < m_comeOnCharaList.Count)
        {
            return m_comeOnCharaList[_index];
        }
        else
        {
            return -1;
        }
    }


    public int crntComeOnItemID { get { return GetComeOnItemID(m_currentFocusComeOnIndex); } }
    public int crntComeOnCharaID { get { return GetComeOnCharaID(m_currentFocusComeOnIndex); } }
    /// <summary>
    /// Wraps to slot 0 after the last one: with 3 slots and focus 2, it returns slot 0. With fewer
    /// than two slots there is no next, so it returns -1.
    /// </summary>
    public int nextComeOnItemID
    {
        get
        {
            if (1 < comeOnCount)
            {
                var index = m_currentFocusComeOnIndex + 1;
                if (comeOnCount <= index) { index = 0; }
                return GetComeOnItemID(index);
            }
            else
            {
                return -1;
            }
        }
    }
    public int nextComeOnCharaID
    {
        get
        {
            if (1 < comeOnCount)
            {
                var index = m_currentFocusComeOnIndex + 1;
                if (comeOnCount <= index) { index = 0; }
                return GetComeOnCharaID(index);
            }
            else
            {
                return -1;
            }
        }
    }
    public int gachaCostCount { get { return (m_gachaData != null) ? m_gachaData.costList.Count : 0; } }
    public NetGachaCostData GetCostData(int index)
    {
        if (m_gachaData != null && 0 <= index && index < m_gachaData.costList.Count)
        {
            return m_gachaData.costList[index];
        }
        else
        {
            return null;
        }
    }
    public bool isExistPulicity { get { return (m_gachaData != null) ? m_gachaData.isExistPulicity : false; } }
    public bool isRefreshing { get { return m_isRefreshing; } }

    public void Refresh(int _index, NetGachaData _gachaData)
    {
        StartCoroutine(Co_Refresh(_index, _gachaData));
    }
    /// <summary>
    /// Resets focus, timers and inertia before building the character list, because every Refresh
    /// step below reads crntComeOnItemID or comeOnCount. With no yield before the end, it finishes
    /// inside the StartCoroutine call, and m_isRefreshing is true only while it runs.
    /// </summary>
    private IEnumerator Co_Refresh(int _index, NetGachaData _gachaData)
    {
        m_isRefreshing = true;
        m_index = _index;
        m_gachaData = _gachaData;
        m_currentFocusComeOnIndex = 0;
        m_isVisible = false;
        m_changeDelta = 0.0f;
        m_inertia = 0.0f;
        if (m_comeOnCharaList == null) { m_comeOnCharaList = new List<int>(); }
        m_comeOnCharaList.Clear();
        for (int i = 0; i < comeOnCount; i++)
        {
            var equipID = GetComeOnItemID(i);
            var charaID = -1;
            // The fixed 99999 slot is not looked up and keeps -1.
            if (equipID != 99999)
            {
                charaID = SingletonBehaviour<Database>.Instance.chara.GetGachaEquipCharacterID(equipID);
            }
            m_comeOnCharaList.Add(charaID);
        }

        RefreshHaveCost();
        RefreshOneDayDiscount();
        RefreshGachaButton();
        RefreshArrowButton();

        ReloadImages();
        RefreshEquipParam();
        ResetModelRotate();
        m_isRefreshing = false;
        yield break;
    }
    /// <summary>
    /// Layout 1 shows haveCost in both readouts. For the currency item on a gacha not limited to
    /// paid currency, layout 2 puts payMC at index 0 and freeMC at the other index. Only readouts
    /// whose group matches are shown, and isPay is set on index 0 only for the currency item.
    /// </summary>
    public void RefreshHaveCost()
    {
        var haveCostLayout = 1;
        var haveCost1 = haveCost;
        var haveCost2 = haveCost1;
        if (!isPayCost && costCurrentcyItemID == CurrencyItemID)
        {
            haveCostLayout = 2;
            haveCost1 = (int)SingletonBehaviour<Database>.Instance.user.payMC;
            haveCost2 = (int)SingletonBehaviour<Database>.Instance.user.freeMC;
        }
        if (m_haveCostList != null)
        {
            for (int i = 0; i < m_haveCostList.Count; i++)
            {
                var cost = m_haveCostList[i];
                cost.isVisible = (cost.m_group == haveCostLayout);
                cost.isPay = (cost.m_index == 0 && costCurrentcyItemID == CurrencyItemID);
                cost.SetHaveQuantity((cost.m_index == 0) ? haveCost1 : haveCost2);
            }
        }
    }

    /// <summary>
    /// ワンデー値引きの演出のUIコンポーネント
    /// </summary>
    public void RefreshOneDayDiscount()
    {
        //有効にするかどうかのフラッグを一時退避用→falseにして初期値
        if (m_oneDayDiscountView != null)
        {
            bool oneDayDiscountEnable = false;
            

            // Any DayOnceDiscount cost entry enables the overlay; with no cost entries it stays
            // disabled.
            for (int i = 0; i < gachaCostCount; i++)
            {
                NetGachaCostData costData = GetCostData(i);
                oneDayDiscountEnable |= (costData.costType == GachaCostType.DayOnceDiscount);         // NOTE 目的のイベントが１つでもあったら有効にセットする
            }

            //最終的な判定値にUIコンポーネントの有効状態にする
            m_oneDayDiscountView.enabled = oneDayDiscountEnable;

            //フラッグが有効だったら演出再生
            if (m_oneDayDiscountView.enabled)
            {
                m_oneDayDiscountView.StartAllAnimLoop("lo_");
            }
        }
    }
    private void RefreshGachaButton()
    {
        // First resets every Gacha button to the cost item with count and cost 0, so buttons not
        // matched below keep zeros.
        for (int i = 0; i < m_btnParts.Count; i++)
        {
            var btn = m_btnParts[i];
            if (btn.partsType == GchTpGachaListItemBtnParts.PartsType.Gacha)
            {
                btn.SetCurrecyItemID(costCurrentcyItemID);
                btn.SetCount(0);
                btn.SetCost(false, 0);
            }
        }
        // With two or more cost entries, Multi buttons take entries in list order: the first gets
        // costList[0], the second costList[1]. Otherwise, Single buttons share costList[0], or
        // zeros when the list is empty.
        if (1 < gachaCostCount)
        {
            var index = 0;
            for (int i = 0; i < m_btnParts.Count; i++)
            {
                var btn = m_btnParts[i];
                if (btn.partsType == GchTpGachaListItemBtnParts.PartsType.Gacha &&
                    btn.gachaType == GchTpGachaListItemBtnParts.GachaType.Multi)
                {
                    var cost = GetCostData(index);
                    index++;

                    btn.SetCount(cost.count);

                    btn.SetCost(isPayCost, cost.cost);
                }
            }
        }
        else
        {
            NetGachaCostData cost = null;
            if (1 <= gachaCostCount) { cost = GetCostData(0); }
            for (int i = 0; i < m_btnParts.Count; i++)
            {
                var btn = m_btnParts[i];
                if (btn.partsType == GchTpGachaListItemBtnParts.PartsType.Gacha && 
                    btn.gachaType == GchTpGachaListItemBtnParts.GachaType.Single)
                {
                    var cnt = (cost != null) ? cost.count : 0;
                    btn.SetCount(cnt);
                    btn.SetCost(isPayCost, (cost != null) ? cost.cost : 0);
                }
            }
        }

        // Uses the same two-entry threshold as the branch above to choose which sibling animation
        // plays.
        if ( gachaCostCount < 2 )     // 引く回数が1以下なら単発
        {
            m_animBtnSwitchAbs.StartSiblingAnimGoStop( "2" );
        }
        else
        {
            m_animBtnSwitchAbs.StartSiblingAnimGoStop( "1" );
        }
    }
    private void RefreshEquipParam()
    {
        if (m_uiEquipParam != null)
        {
            // Hides the parameter panel while the fixed 99999 slot is focused. The detail handlers
            // are rebound on every refresh.
            SetVisibleEquipParam(crntComeOnItemID != 99999);
            m_uiEquipParam.equipID = crntComeOnItemID;
            m_uiEquipParam.UpdateDisplay();
            m_uiEquipParam.onClickFinisherDetail = OnClick_FinisherDetail;
            m_uiEquipParam.onClickCrystalSkillDetail = OnClick_CrystalSkillDetail;
        }
    }
    private void RefreshArrowButton()
    {
        for (int i = 0; i < m_btnParts.Count; i++)
        {
            var btn = m_btnParts[i];
            if (btn.partsType == GchTpGachaListItemBtnParts.PartsType.Arrow)
            {
                //先行登場キャラが複数いるならボタン有効にする
                //先行登場が１つならボタン有効にしない
                btn.SetVisible(1 < comeOnCount);
            }
        }
    }
    /// <summary>
    /// Zeroes the yaw, then replaces it with the weapon type's initial rotation when the focused
    /// item maps to a weapon category.
    /// </summary>
    private void ResetModelRotate()
    {
        rotateModel = Vector3.zero;
        WeaponType weaponType = DyUtility.GetWeaponCategory(crntComeOnItemID);
        if (weaponType != WeaponType.NONE)
        {
            var wpnInit = gachaSetting.GetWeaponInitSetting(weaponType);
            rotateModel = wpnInit.rotation;
        }
    }
    public void ReloadImages()
    {
        //ガチャID渡してる
        if ( m_uiTitle != null ) { m_uiTitle.SetImage(TextureLoader.TextureType.GachaTitle, gachaID); }
        if (m_uiDescImage != null)
        {
            //有効なら
            if (isExistPulicity == true)
            {
                m_uiDescImage.SetImage(TextureLoader.TextureType.GachaComeOn, gachaID, 0);
            }
            else
            {
                m_uiDescImage.isVisible = false;
            }
        }
        if (m_haveCostList != null)
        {
            for (int i = 0; i < m_haveCostList.Count; i++)
            {
                m_haveCostList[i].SetCostItem(costCurrentcyItemID);
            }
        }
    }

    public void SetAppeared(bool isAppeared)
    {
        if (m_animInOutAbs != null)
        {
            if (isAppeared)
            {
                m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
            }
            else
            {
                m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
            }
        }
    }
    public void SetVisibleEquipParam(bool _isVisible)
    {
        if (m_paramRootView != null)
        {
            m_paramRootView.enabled = _isVisible;
        }
    }

    public void OnClick_Detail()
    {
        if (onClickDetail != null)
        {
            onClickDetail(gachaID);
        }
    }
    public void OnClick_FinisherDetail(int _id, int _lv)
    {
        if (onClickFinisherDetail != null)
        {
            //動的呼び出し
            onClickFinisherDetail(_id, _lv);
        }
    }
    public void OnClick_CrystalSkillDetail(int _id, int _lv)
    {
        if (onClickCrystalSkillDetail != null)
        {
            // 動的呼び出し
            onClickCrystalSkillDetail(_id, _lv);
        }
    }
    public void OnClick_Gacha(int _count)
    {
        if (onClickGacha != null)
        {
            // 動的呼び出し
            onClickGacha(gachaID, _count);
        }
    }
    /// <summary>
    /// Moves focus one step with wraparound both ways: with 3 slots, Left from 0 goes to 2 and
    /// Right from 2 goes to 0. Resetting the timer gives a manual step a full interval before the
    /// next auto-advance.
    /// </summary>
    public void OnClick_Arrow(GchTpGachaListItemBtnParts.ArrowType _arrowType)
    {
        m_changeDelta = 0.0f;
        m_currentFocusComeOnIndex += (_arrowType == GchTpGachaListItemBtnParts.ArrowType.Left) ? (-1) : (+1);
        if (comeOnCount <= m_currentFocusComeOnIndex)
        {
            m_currentFocusComeOnIndex = 0;
        }
        if (m_currentFocusComeOnIndex < 0)
        {
            m_currentFocusComeOnIndex = comeOnCount - 1;
        }
        OnCallback_ChangeComeOn();
    }

    /// <summary>
    /// Stops any fling and reapplies the new slot's initial rotation and parameters before
    /// notifying the owner.
    /// </summary>
    public void OnCallback_ChangeComeOn()
    {
        m_inertia = 0.0f;
        ResetModelRotate();
        RefreshEquipParam();
        if (onCallbackChange != null) { onCallbackChange(this); }
    }
    public void OnCallback_Visible()
    {
        m_isVisible = true;
        if (onCallbackVisible != null) { onCallbackVisible(this); }
    }
    public void OnCallback_Invisible()
    {
        m_isVisible = false;
        if (onCallbackInvisible != null) { onCallbackInvisible(this); }
    }
    /// <summary>
    /// Touches are ignored while the item is off-screen or has no model image. On records whether
    /// the first object hit at touch begin lies under the model image; Move and End act only if it
    /// did.
    /// </summary>
    public void CallbackTouch(UITouchManager.State _state, TouchInfo _touchInfo, List<GameObject> _results)
    {

        //表示出来てなかったらタッチをはじく
        if (isVisible == false) { return; }
        // モデルのUIコンポーネントなかったら
        if (m_uiModelIamge == null) { return; }

        //タッチの態様調べる
        switch (_state)
        {
            case UITouchManager.State.On:
                m_inertia = 0.0f;
                m_touchOnTime = 0.0f;
                m_isTouchOn = false;

                if (0 < SingletonBehaviour<UITouchManager>.Instance.latestBeginList.Count)
                {
                    var _temp = SingletonBehaviour<UITouchManager>.Instance.latestBeginList[0].transform;
                    //タッチできる有効範囲調べてる
                    if (DyUtility.IsExistHierarchy(m_uiModelIamge.transform, _temp) == true) { m_isTouchOn = true; }
                }
                if (m_isTouchOn == true) { m_touchOnTime = TimeWrapper.realtimeSinceStartup; }
                break;
            case UITouchManager.State.End:
                if (m_isTouchOn == true)
                {
                    var touchObjHit = false;
                    if (0 < SingletonBehaviour<UITouchManager>.Instance.latestEndList.Count)
                    {
                        var _temp = SingletonBehaviour<UITouchManager>.Instance.latestEndList[0].transform;
                        if (DyUtility.IsExistHierarchy(m_uiModelIamge.transform, _temp) == true) { touchObjHit = true; }
                    }

                    m_changeDelta = 0.0f;
                    // Pressing at 5.00 s and releasing on the model at 5.15 s gives 0.15, which is
                    // within 0.2, so the tap callback fires and no inertia is set. Releasing at
                    // 5.30 s, or off the model, instead flings: a dx of 20 at sensitivity 0.5
                    // gives an inertia of 10.
                    if ( touchObjHit == true && TimeWrapper.realtimeSinceStartup - m_touchOnTime <= 0.2f)
                    {
                        if (onCallbackModelTouch != null) { onCallbackModelTouch(this); }
                    }
                    else
                    {
                        //横方向
                        m_inertia = (_touchInfo.position - _touchInfo.prevPosition).x * rotationSensitivity;
                    }

                    m_touchOnTime = 0.0f;
                    m_isTouchOn = false;
                }
                break;
            case UITouchManager.State.Move:
                if (m_isTouchOn == true)
                {
                    //モデルのタッチ処理
                    m_changeDelta = 0.0f;
                    var delta = (_touchInfo.position - _touchInfo.prevPosition).x;
                    // Subtracting means a rightward drag lowers the yaw. UpdateInertia uses the
                    // same sign, so a fling continues the drag direction.
                    rotateModel.y -= delta * rotationSensitivity;
                    if (onCallbackRotate != null) { onCallbackRotate(this); }
                }
                break;
        }
    }
}
}
