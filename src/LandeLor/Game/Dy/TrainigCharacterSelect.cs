/*
 * Builds one entry of the training character list. Co_Restart loads a shared character parameter
 * panel and a loading indicator prefab and parents them under their attach points, then creates a
 * render texture and a model camera that draws into the entry's raw image. Co_Clear frees the same
 * resources, and both coroutines are bracketed by AddRefreshCount and SubRefreshCount. The
 * properties read characterData and fall back to defaults when it is null; UpdateDisplay pushes
 * those values into the parameter panel and tints the image by availability. A button part holds a
 * reference back to the entry and reacts when the button enters its Off state.
 */
using UnityEngine;
using LandeLor.Game.Common;
using System.Collections;
using LandeLor.Net;
using LanbeTix;
using Gfx = LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class TrnChrSelCharaListItem : UIObject
    {
        [SerializeField]
        private RectTransform m_attachCharaParam;

        [SerializeField]
        private RectTransform m_attachLoad;

        [SerializeField]
        private Gfx.RawImageEx m_uiCharaImage;

        [SerializeField]
        private UnityEngine.UI.Text m_uiCharaName;

        [SerializeField]
        private UnityEngine.UI.Text m_uiCharaLevel;

        private CmnLoadingItem m_uiLoading;

        private CmnCharaListItem m_uiCharaParam;

        private Camera m_modelCamera;

        private RenderTexture m_modelRenderTexture;

        private LanbeTix.Gfx.ViewBase m_imageView;

        private Gfx.AbsoluteLayout m_attachParamView;

        private DyConst.ParamDispMode m_showMode;

        public System.Action<int> onClickCharacter { get; set; }
        public System.Action<int> onClickCure { get; set; }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The render texture is created with new in Co_SetupRenderingData, so releasing it
            // here covers destruction of the entry without a prior Co_Clear.
            if (m_modelRenderTexture != null)
            {
                Destroy(m_modelRenderTexture);
                m_modelRenderTexture = null;
            }
        }

        public override bool InitializeFromLayout(Gfx.Layout layout, Gfx.TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // Caches the layout view of the character image; UpdateDisplay sets its colour and
            // skips tinting while this is null.
            m_imageView = layoutRuntime.FindViewBase(m_uiCharaImage.transform as RectTransform);

            return true;
        }

        public override IEnumerator Co_Restart()
        {
            // The refresh count is raised for the whole setup and lowered only after
            // UpdateDisplay, so it stays above its starting value while any step is pending.
            AddRefreshCount();

            // The steps run one after another; UpdateDisplay relies on m_uiCharaParam and
            // m_attachParamView, which the first step sets.
            yield return StartCoroutine(Co_SetupCharaParam());
            yield return StartCoroutine(Co_SetupLoading());
            yield return StartCoroutine(Co_SetupRenderingData());

            UpdateDisplay();

            SubRefreshCount();
        }
        
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            if (m_uiCharaParam != null)
            {
                // Each resource is freed only if it was created, and its field is nulled, so
                // running Co_Clear twice frees nothing twice.
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemL, m_uiCharaParam.gameObject));
                m_uiCharaParam = null;
            }

            if (m_uiLoading != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnLoadingItem, m_uiLoading.gameObject));
                m_uiLoading = null;
            }

            if (m_modelCamera != null)
            {
                // The camera's target is detached before the camera is freed and the texture is
                // destroyed below, so the camera no longer refers to that texture.
                m_modelCamera.targetTexture = null;
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MenuModelCamera, m_modelCamera.gameObject));
                m_modelCamera = null;
            }

            if (m_modelRenderTexture != null)
            {
                Destroy(m_modelRenderTexture);
                m_modelRenderTexture = null;
            }

            SubRefreshCount();
        }

        private IEnumerator Co_SetupCharaParam()
        {
            if (m_attachCharaParam != null)
            {
                yield return StartCoroutine(Co_LoadUIObjectPref(
                   UIAssetManager.Type.CmnCharaListItemL,
                    (GameObject loadObj) =>
                    {
                        m_uiCharaParam = loadObj.GetComponent<CmnCharaListItem>();
                    },
                    isLanguageWithString: true
                    ));

                // The load coroutine has finished by this point and its callback has set
                // m_uiCharaParam; the panel's own touch is switched off and its cure tap is routed
                // through OnClick_Cure.
                m_uiCharaParam.SetEnableTouch(false);
                m_uiCharaParam.onClickCure = OnClick_Cure;
                // The as-cast yields null when the attach view is not an AbsoluteLayout, and
                // UpdateDisplay checks for that before using it.
                m_attachParamView = layoutRuntime.FindViewBase(m_attachCharaParam) as Gfx.AbsoluteLayout;

                DyUtility.SetParent(m_attachCharaParam, m_attachParamView, m_uiCharaParam.transform);
            }
        }

        private IEnumerator Co_SetupLoading()
        {
            if (m_attachLoad != null)
            {
                yield return StartCoroutine(Co_LoadUIObjectPref(
                   UIAssetManager.Type.CmnLoadingItem,
                    (GameObject loadObj) =>
                    {
                        m_uiLoading = loadObj.GetComponent<CmnLoadingItem>();
                    },
                    isLanguageWithString: true
                    ));

                // The indicator starts hidden; isEnableLoading switches it on and off later.
                m_uiLoading.isEnabled = false;

                Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachLoad) as Gfx.AbsoluteLayout;

                DyUtility.SetParent(m_attachLoad, attachAbs, m_uiLoading.transform);
            }
        }

        private IEnumerator Co_SetupRenderingData()
        {
            Vector2 texSize = m_uiCharaImage.rectTransform.sizeDelta;
            // The size is the image's sizeDelta truncated to whole pixels, with a 24-bit depth
            // buffer; for example, a 200.7 by 300.2 rect gives a 200 by 300 texture.
            m_modelRenderTexture = new RenderTexture((int)texSize.x, (int)texSize.y, 24);
            m_modelRenderTexture.enableRandomWrite = false;

            m_uiCharaImage.texture = m_modelRenderTexture;

            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

            GameObject go = null;
            GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.MenuModelCamera, (GameObject loadGo) =>
            {
                go = loadGo;
            });

            // LoadPrefab reports through a callback, so this loop waits one frame at a time until
            // the callback has stored the object.
            while (go == null)
            {
                yield return null;
            }

            m_modelCamera = go.GetComponent<Camera>();
            // 配置設定
            m_modelCamera.targetTexture = m_modelRenderTexture;
            // Position, rotation (as Euler angles) and field of view come from the school
            // database; SetParent with worldPositionStays false keeps these local values, so they
            // end up relative to the asset manager's transform.
            m_modelCamera.transform.localPosition = sdb.trainingModelCamPosition;
            m_modelCamera.transform.localRotation = Quaternion.Euler(sdb.trainingModelCamRotation);
            m_modelCamera.fieldOfView = sdb.trainingModelCamFov;
            m_modelCamera.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);
        }

        

        #region プロパティ

        /// <summary>
        /// 所持キャラクターのデータ
        /// </summary>
        public CharacterData characterData { get; set; }

        /// <summary>
        /// 表示モードを設定
        /// </summary>
        public DyConst.ParamDispMode showMode
        {
            get { return m_showMode; }
            set { m_showMode = value; }
        }

        /// <summary>
        /// キャラID
        /// </summary>
        public int charaID
        {
            get
            {
                if (characterData != null)
                {
                    return characterData.id;
                }
                // -1 means no character, and the selection screen tests selectedCharacterID
                // against -1 in the same way.
                return -1;
            }
        }

        /// <summary>
        /// 状態異常
        /// </summary>
        public DyConst.Condition condition
        {
            get
            {
                if (characterData != null)
                {
                    return characterData.condition;
                }
                return DyConst.Condition.Normal;
            }
        }

        /// <summary>
        /// 活動状態
        /// </summary>
        public DyConst.AttendanceType attendance
        {
            get
            {
                if (characterData != null)
                {
                    return characterData.attendance;
                }
                // With no data, attendance reads as Career, so an empty entry is neither dimmed
                // nor made unselectable on that ground.
                return DyConst.AttendanceType.Career;
            }
        }

        /// <summary>
        /// 表示するパラメータの値
        /// </summary>
        public int paramerterValue
        {
            get
            {
                if (characterData != null)
                {
                    // The Attack, Defense and Evasion totals are cast to int, which drops any
                    // fraction; WeaponCategory, any mode not listed and a null characterData all
                    // give 0.
                    switch (showMode)
                    {
                        case DyConst.ParamDispMode.Start:
                            return characterData.status.characterLv;
                        case DyConst.ParamDispMode.Attack:
                            return (int)characterData.status.totalAttack;
                        case DyConst.ParamDispMode.Defense:
                            return (int)characterData.status.totalDefense;
                        case DyConst.ParamDispMode.Evasion:
                            return (int)characterData.status.totalEvasion;
                        case DyConst.ParamDispMode.WeaponCategory:
                            return 0;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// 選択
        /// </summary>
        public bool isSelectedTraining { get; set; }

        /// <summary>
        /// 未決療
        /// </summary>
        public bool isApraxiaCondition
        {
            get
            {
                if (characterData != null)
                {
                    return characterData.isApraxiaCondition;
                }
                return false;
            }
        }

        /// <summary>
        /// 選択可能
        /// </summary>
        public bool isSelectable
        {
            get
            {
                // Selectable only when all three hold: not in the apraxia condition, not already
                // picked for training, and attendance is Career.
                if (isApraxiaCondition || isSelectedTraining || attendance != DyConst.AttendanceType.Career)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 育成モデル用カメラ
        /// </summary>
        public Camera modelCamera
        {
            get
            {
                return m_modelCamera;
            }
        }

        /// <summary>
        /// モデル描画先のイメージオブジェ
        /// </summary>
        public Gfx.RawImageEx modelImage
        {
            get { return m_uiCharaImage; }
        }

        /// <summary>
        /// ローディングのオンオフ
        /// </summary>
        public bool isEnableLoading
        {
            get
            {
                // m_uiLoading is set only by Co_SetupLoading, and only when m_attachLoad is
                // assigned; both accessors read it directly.
                return m_uiLoading.isEnabled;
            }
            set
            {
                m_uiLoading.isEnabled = value;
            }
        }

        #endregion プロパティ



        public void UpdateDisplay()
        {
            // キャラリスト
            if (m_attachParamView != null)
            {
                // The parameter panel is hidden for an entry with no character.
                m_attachParamView.enabled = (characterData != null);
            }
            if (m_uiCharaParam != null)
            {
                m_uiCharaParam.showMode = showMode;
                m_uiCharaParam.isForceShowCondition = true;
                m_uiCharaParam.characterData = characterData;
                // The selection mark and the training-target mark both follow isSelectedTraining.
                m_uiCharaParam.selectType = (isSelectedTraining) ? CmnCharaItem.SelectType.Select : CmnCharaItem.SelectType.None;
                m_uiCharaParam.trainingType = (isSelectedTraining) ? CmnCharaItem.TrainingTargetType.Training : CmnCharaItem.TrainingTargetType.None;
                m_uiCharaParam.UpdateDisplay();
            }

            // 可否状態の色を変える
            if (m_imageView != null)
            {
                SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

                // Dimming depends only on condition and attendance; unlike isSelectable, an entry
                // already chosen for training keeps the selectable colour.
                if (isApraxiaCondition || attendance != DyConst.AttendanceType.Career)
                {
                    m_imageView.Col = sdb.dimmedColor;
                }
                else
                {
                    m_imageView.Col = sdb.selectableColor;
                }
            }
        }

        public void OnClick_Cure(int _charaID)
        {
            // With no handler assigned, the tap does nothing.
            if (onClickCure != null)
            {
                onClickCure(_charaID);
            }
        }
    }


    public class TrnChrSelCharaListItemBtnParts : AnimButtonBaseEx
    {
        [SerializeField]
        private TrnChrSelCharaListItem m_root;
        
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            // ボタンが押されたステートの時だけ動かす
            if (nextState == AnimButtonBaseEx.State.Off) { CallbackDecide(); }
        }
        
        /// <summary>
        /// 決定ボタンが押された時の処理
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }
        }
    }
} // LandeLor.Game.Dy
