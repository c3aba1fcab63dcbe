/*
 * Drives the weapon-information page of the PVP formation screen: it shows the selected
 * character's icon and weapon-type caption, the camera-mode caption and a row of enemy
 * weapon-category icons, and hosts a character status window. InitializeFromLayout finds the
 * layout views and builds UV tables for the two captions. Co_Restart then loads and parents the
 * status window, and Co_Clear frees it and clears the image and enemy data. The refresh methods
 * update the display from caller data, while the click handlers rotate the camera mode or fire
 * onClickDecide, leaving the response to whoever sets those callbacks.
 */
using UnityEngine;
using LanbeTix.Gfx;
using System;
using LandeLor.Game.Common;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.Pvp
{

    /// <summary>
    /// PVP装備画面武器情報ページ.
    /// </summary>    
    public class FormationInfo : UIObject
    {
        [SerializeField]
        private RawImageEx m_uiWeaponDesc;

        [SerializeField]
        private LoadImageIcon m_uiCharaImage;

        [SerializeField]
        private RawImageEx m_uiCameraMode;

        private Rect[] m_weaponDescUVs;
        private Rect[] m_cameraModeUVs;

        private AbsoluteLayout m_absGuide;
        private ViewBase m_vbSelect;
        private AbsoluteLayout m_absCharaStatus;
        [SerializeField]
        private List<WeaponCategoryIcon> m_uiEnemyMemCatList;

        #region アクセサ

        /// <summary>
        /// キャラステータスウインドウコンポーネント.
        /// </summary>
        public CmnCharaStatusWindow CharaStatusWindow { get { return m_charaStatusWindow; } }

        #endregion

        /// <summary>
        /// キャラステータスウインドウ.
        /// </summary>
        private CmnCharaStatusWindow m_charaStatusWindow;

        /// <summary>
        /// RefreshEnemy fills this list itself, so later changes to the caller's list do not reach
        /// it.
        /// </summary>
        private List<PvpCharacterData> m_enemyCharaList = new List<PvpCharacterData>();
        private bool m_isEnableGuide = true;
        public bool isEnableGuide { get { return m_isEnableGuide; } private set { m_isEnableGuide = value; } }
        /// <summary>
        /// -1 stands for no selection; RefreshSelectCharacter hides the selection view for it.
        /// </summary>
        private int m_crntCharaID = -1;
        public int crntCharaID { get { return m_crntCharaID; } }

        public Action onClickDecide { get; set; }

        private WeaponType m_crntWeaponType;
        public WeaponType crntWeaponDesc { get { return m_crntWeaponType; } }

        public Action<FormCamera.CameraMode> onClickCameraMode { get; set; }
        /// <summary>
        /// Starts at Short, but the caption only shows a mode once RefreshCameraMode or
        /// OnClick_CameraMode runs.
        /// </summary>
        private FormCamera.CameraMode m_crntCameraMode = FormCamera.CameraMode.Short;
        public FormCamera.CameraMode crntCameraMode { get { return m_crntCameraMode; } private set { m_crntCameraMode = value; } }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_1_form_btn_battle") as AbsoluteLayout;
            m_absGuide = layout.FindViewByExId("root_1_form_guide") as AbsoluteLayout;
            m_vbSelect = layout.FindViewByExId("root_1_form_form_forte");
            m_absCharaStatus = layout.FindViewByExId("root_1_form_chara_prm_window") as AbsoluteLayout;
            System.Text.StringBuilder buf = new System.Text.StringBuilder("form_forte_{0:D2}".Length + 8);
            // The weapon table starts at suffix "00" (i) while the camera table below starts at
            // "01" (i + 1), so WeaponType value 0 uses "form_forte_00" and CameraMode value 0 uses
            // "form_kirikae_txt_01".
            m_weaponDescUVs = new Rect[Utility.EnumCount<WeaponType>()];
            for (int i = 0; i < m_weaponDescUVs.Length; ++i)
            {
                buf.Clear();
                buf.AppendFormat("form_forte_{0:D2}", i);
                TexUVData uvData = uvMan.GetUVData(buf.ToString());
                // A name missing from the atlas leaves a default Rect rather than failing.
                m_weaponDescUVs[i] = (uvData != null) ? uvData.MakeUnityUVRect() : new Rect();
            }

            buf = new System.Text.StringBuilder("form_kirikae_txt_{0:D2}".Length + 8);
            m_cameraModeUVs = new Rect[Utility.EnumCount<FormCamera.CameraMode>()];
            for (int i = 0; i < m_cameraModeUVs.Length; ++i)
            {
                buf.Clear();
                buf.AppendFormat("form_kirikae_txt_{0:D2}", i + 1);
                TexUVData uvData = uvMan.GetUVData(buf.ToString());
                m_cameraModeUVs[i] = (uvData != null) ? uvData.MakeUnityUVRect() : new Rect();
            }

            return true;
        }

        /// <summary>
        /// UIオブジェクト再生開始.
        /// </summary>
        /// <returns></returns>
        public override System.Collections.IEnumerator Co_Restart()
        {
            // Paired with the SubRefreshCount call at the end of this coroutine.
            AddRefreshCount();

            //ステータスUI
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaStatusWindow, delegate (GameObject loadObj) {
                m_charaStatusWindow = loadObj.GetComponent<CmnCharaStatusWindow>();
            }, true));

            // Places the loaded window under the RectTransform of the chara_prm_window view found
            // in InitializeFromLayout.
            DyUtility.SetParent(m_absCharaStatus.UguiInfo.RectTrans, m_charaStatusWindow.transform, false);

            SubRefreshCount();
            yield break;
        }

        public override System.Collections.IEnumerator Co_Clear()
        {
            AddRefreshCount();

            if(m_uiCharaImage != null)
            {
                m_uiCharaImage.RemoveImage();
            }
            // Only the stored data is cleared; the enemy icons keep their state until RefreshEnemy
            // runs again.
            m_enemyCharaList.Clear();
            if (m_charaStatusWindow != null)
            {
                // The reference is dropped only after the free coroutine finishes.
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaStatusWindow, m_charaStatusWindow.gameObject));
                m_charaStatusWindow = null;
            }
            SubRefreshCount();
            yield break;
        }

        /// <summary>
        /// 敵情報を更新.
        /// </summary>
        /// <param name="_dataList"></param>
        public void RefreshEnemy(List<PvpCharacterData> _dataList)
        {
            m_enemyCharaList.Clear();
            if (_dataList != null)
            {
                m_enemyCharaList.AddRange(_dataList);
            }

            if (m_uiEnemyMemCatList != null)
            {
                // Each icon is hidden first and shown again only if an enemy exists at its index:
                // with three icons and two enemies the third stays hidden, and enemies beyond the
                // icon count are not shown.
                for (int i = 0; i < m_uiEnemyMemCatList.Count; ++i)
                {
                    WeaponCategoryIcon obj = m_uiEnemyMemCatList[i];
                    obj.SetEnable(false);
                    if (i < m_enemyCharaList.Count)
                    {
                        var cat = DyUtility.GetCharaWeaponCategory(m_enemyCharaList[i].characterId);
                        obj.SetEnable(true);
                        obj.SetCategory(cat);
                    }
                }
            }
        }

        /// <summary>
        /// 装備変更時.
        /// </summary>
        /// <param name="_charaID"></param>
        public void RefreshSelectCharacter(int _charaID)
        {
            m_crntCharaID = _charaID;
            // The weapon type is read even when _charaID is -1.
            m_crntWeaponType = DyUtility.GetCharaWeaponCategory(_charaID);

            // For -1 the view is disabled and the image and caption updates are skipped, so the
            // previous ones remain underneath.
            m_vbSelect.enabled = m_crntCharaID != -1;

            if (m_vbSelect.enabled)
            {
                if (null != m_uiCharaImage)
                {
                    m_uiCharaImage.SetCharacterImage(TextureLoader.CharaPackType.Icon, m_crntCharaID);
                }

                if ((null != m_uiWeaponDesc) && (null != m_weaponDescUVs))
                {
                    // The weapon type's integer value indexes a table sized by the number of
                    // WeaponType members.
                    m_uiWeaponDesc.uvRect = m_weaponDescUVs[(int)m_crntWeaponType];
                }

            }
        }

        /// <summary>
        /// カメラ情報を更新.
        /// </summary>
        /// <param name="_mode"></param>
        public void RefreshCameraMode(FormCamera.CameraMode _mode)
        {
            // The mode is stored before the caption is updated, so crntCameraMode is current even
            // when no caption image is bound.
            crntCameraMode = _mode;

            if (null != m_uiCameraMode && null != m_cameraModeUVs)
            {
                m_uiCameraMode.uvRect = m_cameraModeUVs[(int)crntCameraMode];
            }
        }

        public void SetEnableGuide(bool _isEnable)
        {
            isEnableGuide = _isEnable;
            if (m_absGuide != null)
            {
                m_absGuide.enabled = _isEnable;
            }
        }

        /// <summary>
        /// カメラモード変更.
        /// </summary>
        public void OnClick_CameraMode()
        {
            // カメラモード変更
            int value = (int)crntCameraMode;
            // Steps to the next mode and wraps: if CameraMode had three members, value 2 would
            // become 3, equal to the count, and reset to 0.
            value++;
            if (Utility.EnumCount<FormCamera.CameraMode>() <= value)
            {
                value = 0;
            }
            crntCameraMode = (FormCamera.CameraMode)value;

            // Updates the caption for the new mode; the value it stores again is the same.
            RefreshCameraMode(crntCameraMode);

            // Listeners are told only after the caption already shows the new mode.
            if (onClickCameraMode != null)
            {
                onClickCameraMode.Invoke(crntCameraMode);
            }
        }

        /// <summary>
        /// 決定ボタン.
        /// </summary>
        public void OnClick_Decide()
        {
            // With no callback set, the click does nothing.
            if (onClickDecide != null)
            {
                onClickDecide.Invoke();
            }
        }
    }
}
