/*
 * Builds the settings screen as a scrollable list made of a sound item and an age item, loaded as
 * prefabs in that order and stacked top to bottom in the scroll support. It relays the items'
 * events outward: volume changes and the age button are forwarded through its own onCallback
 * actions, so the owning menu never touches the items. Co_Restart must run before Refresh or the
 * volume getters, since those read the items it creates, and Co_Clear releases both prefabs.
 * Refresh copies the GameSettings levels and the user's birth type into the items and redraws
 * them.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 設定表示処理.
    /// </summary>
    public class CnfgView : UIObject
    {
        #region シリアライズフィールド
        /// <summary>
        /// スクロールサポート.
        /// </summary>
        [SerializeField] private LayoutUGUIScrollSupport m_scrollSP = null;
        #endregion

        #region 非シリアライズフィールド
        /// <summary>
        /// サウンドリストアイテムオブジェクト.
        /// </summary>
        private CnfgSoundListItem m_soundItem;

        /// <summary>
        /// グラフィックリストアイテムオブジェクト.
        /// </summary>
        private CnfgGraphicListItem m_graphicItem;

        /// <summary>
        /// 年齢設定リストアイテムオブジェクト.
        /// </summary>
        private CnfgAgeListItem m_ageItem;

        /// <summary>
        /// リフレッシュ中か.
        /// </summary>
        private bool m_isRefresh = false;
        #endregion

        #region 動的プロパティ
        /// <summary>
        /// リフレッシュ中か.
        /// </summary>
        public bool isRefresh { get { return m_isRefresh; } }
        #endregion

        #region コールバック
        /// <summary>
        /// Assigned by the owner; each one is null-checked before the matching OnCallback method
        /// below invokes it.
        /// </summary>
        public System.Action<float> onCallbackChangeVolumeBGM { get; set; }
        public System.Action<float> onCallbackChangeVolumeSE { get; set; }
        public System.Action<float> onCallbackChangeVolumeVoice { get; set; }
        public System.Action<GameSettings.RenderingQuality> onCallbackChangeRenderingQuality { get; set; }
        public System.Action onCallbackAge { get; set; }
        #endregion

        #region Accessor

        /// <summary>
        /// Null before Co_Restart has run and again after Co_Clear.
        /// </summary>
        public CnfgAgeListItem ageItem { get { return m_ageItem; } }

        #endregion

        /// <summary>
        /// UIレイアウトから初期化.
        /// </summary>
        /// <param name="layout">レイアウト.</param>
        /// <returns>成否.</returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // 各種レイアウト取得
            m_animInOutAbs = layout.FindViewByExId("root_1_menu_config_back") as AbsoluteLayout;
            // Puts the back layer's animation at its go_in label as soon as the layout is built.
            m_animInOutAbs.StartSiblingAnimGoStop("go_in", "go_in");
            return true;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // The refresh count stays raised for the whole rebuild and is lowered only after the
            // scroll content size is set.
            AddRefreshCount();

            // スクロールサポート初期化
            m_scrollSP.Initialize();

            // リストアイテムセットアップ.
            yield return StartCoroutine(Co_SetupSound());
            // Age is set up after sound, and both must finish before AddScroll, which reads each
            // item's size.
            yield return StartCoroutine(Co_SetupAge());

            var contentSize = Vector2.zero;
            var offset = Vector2.zero;

            //スクロールサポートに追加
            AddScroll(m_soundItem, ref offset, ref contentSize);
            // The order of the AddScroll calls fixes the order on screen, because each call places
            // its item below the previous one.
            AddScroll(m_ageItem, ref offset, ref contentSize);

            // スクロール幅更新
            m_scrollSP.ContentSize = contentSize;

            SubRefreshCount();
        }

        #region お片づけ

        /// <summary>
        /// お片づけ.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            // Each item is freed under the asset type it was loaded with, and its field is then
            // nulled, so a second Co_Clear skips it.
            AddRefreshCount();

            if (m_soundItem != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CnfgSoundListItem, m_soundItem.gameObject));
                m_soundItem = null;
            }

            if (m_ageItem != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CnfgAgeListItem, m_ageItem.gameObject));
                m_ageItem = null;
            }

            SubRefreshCount();
        }

        #endregion

        #region プライベートメソッド

        #region プレハブ小物生成

        /// <summary>
        /// サウンド項目のセットアップ.
        /// </summary>
        /// <returns>The setup sound.</returns>
        private IEnumerator Co_SetupSound()
        {
            // Waits until the prefab has loaded; the callback stores the component, and the change
            // actions are wired only afterwards because m_soundItem is null until then.
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CnfgSoundListItem, loadObj =>
            {
                m_soundItem = loadObj.GetComponent<CnfgSoundListItem>();
            }, true));

            m_soundItem.onCallbackChangeBGM = OnCallback_ChangeVolumeBGM;
            m_soundItem.onCallbackChangeSE = OnCallback_ChangeVolumeSE;
            m_soundItem.onCallbackChangeVoice = OnCallback_ChangeVolumeVoice;
        }

        /// <summary>
        /// グラフィック項目のセットアップ.
        /// </summary>
        /// <returns>The setup graphic.</returns>
        private IEnumerator Co_SetupGraphic()
        {
            // Requests the graphic item prefab and polls once per frame until the load callback
            // hands back an object.
            GameObject go = null;
            GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CnfgGraphicListItem, loadGo => go = loadGo);
            while (go == null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 年齢項目のセットアップ.
        /// </summary>
        /// <returns>The setup age.</returns>
        private IEnumerator Co_SetupAge()
        {
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CnfgAgeListItem, loadObj =>
                {
                    m_ageItem = loadObj.GetComponent<CnfgAgeListItem>();
                }, true));

            // Routes the age item's click to OnCallback_Age, which raises onCallbackAge.
            m_ageItem.onClickAge = OnCallback_Age;
        }

        #endregion

        #endregion

        /// <summary>
        /// スクロールへの項目追加.
        /// </summary>
        /// <param name="obj">スクロールに追加するオブジェクト.</param>
        /// <param name="offset">オフセットの位置.</param>
        /// <param name="contentSize">結果のコンテンツサイズ.</param>
        public void AddScroll(UIObject obj, ref Vector2 offset, ref Vector2 contentSize)
        {
            // Places the item by its centre, which is the offset plus half its size. For example,
            // a first item of size (600, 200) at offset (0, 0) goes to (300, 100) and moves
            // offset.y to 200; a second item of (500, 150) then goes to (250, 275), and offset.y
            // becomes 350.
            m_scrollSP.AddView(obj.gameObject, offset.x + obj.size.x * 0.5f, offset.y + obj.size.y * 0.5f);

            // 次の項目の開始位置
            offset.y += obj.size.y;

            // コンテントサイズの更新
            if (contentSize.x < obj.size.x)
            {
                // The content width tracks the widest item so far; in the example above it stays
                // 600.
                contentSize.x = obj.size.x;
            }
        }

        #region コールバック

        /// <summary>
        /// 設定したレンダリングクオリティ取得.
        /// </summary>
        public GameSettings.RenderingQuality renderingQuality { get { return m_graphicItem.renderingQuality; } }

        /// <summary>
        /// 設定した音量（BGM）取得.
        /// </summary>
        public float volumeBGM { get { return m_soundItem.volumeBGM; } }

        /// <summary>
        /// 設定した音量（SE）取得.
        /// </summary>
        public float volumeSE { get { return m_soundItem.volumeSE; } }

        /// <summary>
        /// 設定した音量（Voice）取得.
        /// </summary>
        public float volumeVoice { get { return m_soundItem.volumeVoice; } }

        #region 設定の反映

        /// <summary>
        /// 設定を反映.
        /// </summary>
        /// <param name="_setting">設定.</param>
        public void Refresh(GameSettings _setting)
        {
            // Co_Refresh has no yield before its end, so it runs to completion inside this
            // StartCoroutine call.
            StartCoroutine(Co_Refresh(_setting));
        }

        /// <summary>
        /// 設定を反映.
        /// </summary>
        /// <param name="_setting">設定.</param>
        private IEnumerator Co_Refresh(GameSettings _setting)
        {
            // isRefresh reads true while UpdateDisplay below fires the sound item's change
            // actions, which reach the onCallbackChangeVolume actions through this view.
            m_isRefresh = true;

            {   // サウンドの設定
                // Assigning the volume fields alone does not move the gauges; UpdateDisplay
                // replays them.
                m_soundItem.volumeBGM = _setting.soundBgmLevel;
                m_soundItem.volumeSE = _setting.soundSeLevel;
                m_soundItem.volumeVoice = _setting.soundVoiceLevel;
                m_soundItem.UpdateDisplay();
            }

            {   // 年齢の設定
                // The age comes from the user database, not from the settings passed in.
                m_ageItem.AgeType = Database.Instance.user.birthType;
                m_ageItem.UpdateDisplay();
            }

            m_isRefresh = false;

            yield break;
        }

        #endregion

        #region コールバック発行

        /// <summary>
        /// Forwarded from the sound item on every BGM change, including the changes that
        /// UpdateDisplay replays.
        /// </summary>
        public void OnCallback_ChangeVolumeBGM(float value)
        {
            if (onCallbackChangeVolumeBGM != null)
            {
                onCallbackChangeVolumeBGM(value);
            }
        }

        public void OnCallback_ChangeVolumeSE(float value)
        {
            if (onCallbackChangeVolumeSE != null)
            {
                onCallbackChangeVolumeSE(value);
            }
        }

        public void OnCallback_ChangeVolumeVoice(float value)
        {
            if (onCallbackChangeVolumeVoice != null)
            {
                onCallbackChangeVolumeVoice(value);
            }
        }

        public void OnCallback_ChangeRenderingQuality(GameSettings.RenderingQuality quality)
        {
            if (onCallbackChangeRenderingQuality != null)
            {
                onCallbackChangeRenderingQuality(quality);
            }
        }

        public void OnCallback_Age()
        {
            if (onCallbackAge != null)
            {
                onCallbackAge();
            }
        }

        #endregion

        #endregion
    }
}
