/*
 * One page of the banner carousel. Setup loads one CmnCampaignItem per campaign attach point and
 * parents each one there, disabled. Rebuild sets the limit label from the banner text or the
 * remaining time, waits for GameAssetManager to be idle, registers Co_LoadedLayout as the loaded
 * callback, requests the banner's layout by bannerID and waits for loading to end. Co_LoadedLayout
 * sorts the loaded objects by name, builds a Layout with its animations, instantiates the root
 * prefab and attaches it under m_attachDLBanner. Rebuild and PlayAnim share m_work, so starting
 * either one stops the other, and Release destroys the instance and unloads by the stored hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// バナーリストアイテム.
    /// </summary>
    public class CmnBannerListItem : UIObject
    {
        /// <summary>
        /// イベント用のDLバナーのアタッチ先.
        /// </summary>
        [SerializeField]
        private RectTransform m_attachDLBanner = null;

        /// <summary>
        /// キャンペーンのアタッチ先リスト.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_attachCampaignList = null;

        /// <summary>
        /// 期間ラベル.
        /// </summary>
        [SerializeField]
        private Text m_uiLimit = null;

        /// <summary>
        /// キャンペーンリスト.
        /// </summary>
        private List<CmnCampaignItem> m_uiCampaignList = null;

        /// <summary>
        /// バナーレイアウト.
        /// </summary>
        private LayoutUGUIRuntime m_bannerLayout = null;

        /// <summary>
        /// コルーチン.
        /// </summary>
        private IEnumerator m_work = null;

        /// <summary>
        /// バナーのハッシュ.
        /// </summary>
        private int m_bannerLayoutHash = 0;

        /// <summary>
        /// リビルド中かどうか.
        /// </summary>
        private bool m_isRebuilding = false;

        /// <summary>
        /// クリア中かどうか.
        /// </summary>
        private bool m_isClearing = false;

        /// <summary>
        /// クリア完了かどうか.
        /// </summary>
        private bool m_isCleared = true;

        /// <summary>
        /// バナ－を押下時のコールバック
        /// </summary>
        public Action onClickBanner
        { get; set; }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="layout">レイアウト.</param>
        /// <param name="uvMan">UVリストマネージャ.</param>
        /// <returns></returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
            // The label is cleared at initialization; Co_Rebuild fills it later.
            m_animInOutAbs = layout.FindViewByExId("root_quest_select_btn_ctg_sclobj_btn") as AbsoluteLayout;

            if (m_uiLimit != null)
            {
                // 初期化時にバナーデータがないためラベルを空に.
                m_uiLimit.text = string.Empty;
            }

            return true;
		}

        /// <summary>
        /// セットアップ コルーチン.
        /// </summary>
        /// <param name="src">カテゴリーのプレファブ.</param>
        /// <returns></returns>
        protected override IEnumerator Co_Setup(GameObject src = null)
        {
            // src is read as a QstSelCategoryItem, or null when no prefab is given.
            var srcItem = (src != null)
                ? src.GetComponent<QstSelCategoryItem>()
                : null;

            while (!layoutRuntime.IsReady)
            {
                yield return null;
            }

            yield return StartCoroutine(Co_SetupCampaign(srcItem));            
        }

        /// <summary>
        /// キャンペーンのセットアップ.
        /// </summary>
        /// <param name="srcItem">セットアップに使用するアイテム.</param>
        /// <returns></returns>
        private IEnumerator Co_SetupCampaign(QstSelCategoryItem srcItem)
        {
            // One campaign per attach point, each one loaded, set up and attached before the next.
            m_uiCampaignList = new List<CmnCampaignItem>(m_attachCampaignList.Count);
            for (int i = 0; i <  m_attachCampaignList.Count; i++)
            {
                // 先に表示部分だけをロードする.
                GameObject myGo = null;
                GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnCampaignItem, (GameObject go) =>
                {
                    myGo = go;
                });

                // LoadPrefab delivers the object through its callback, so the loop polls until
                // that callback has set myGo.
                while (myGo == null)
                {
                    yield return null;
                }

                var campaign = myGo.GetComponent<CmnCampaignItem>();
                // The campaign is set up with null and must report ready before it is parented and
                // disabled.
                campaign.Setup(null);

                while(!campaign.isReady)
                {
                    yield return null;
                }

                m_uiCampaignList.Add(campaign);

                var attachRT = m_attachCampaignList[i];
                var attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;

                // Parented under its attach point together with the AbsoluteLayout found for that
                // point, then kept disabled until used.
                DyUtility.SetParent(attachRT, attachAbs, campaign.transform, false);

                campaign.SetEnable(false);
            }
        }

        /// <summary>
        /// リビルド中かどうか.
        /// </summary>
        public bool isRebuilding
        {
            get
            {
                return m_isRebuilding;
            }
        }

        /// <summary>
        /// 再構築.
        /// </summary>
        /// <param name="_data">バナーデータ.</param>
        public void Rebuild(NetEventBannerData _data)
        {
            if (m_work != null)
            {
                StopCoroutine(m_work);
            }

            m_work = Co_Rebuild(_data);
            StartCoroutine(m_work);
        }

        /// <summary>
        /// 再構築(コルーチン).
        /// </summary>
        /// <param name="_data">バナーデータ.</param>
        public IEnumerator Co_Rebuild(NetEventBannerData _data)
        {
            m_isRebuilding = true;
            // m_isCleared is set false here and is not set back by the rebuild.
            m_isCleared = false;

            string text = string.Empty;
            // Non-empty banner_text takes priority; a null banner_text makes Equals throw.
            // Otherwise the label shows the time left, endDate minus the current time, and stays
            // empty once that is zero or negative.
            if (!_data.banner_text.Equals(string.Empty))
            {
                text = _data.banner_text;
            }
            else
            {
                long restDate = _data.endDate - TimeUtility.GetCurrentTime();
                if (restDate > 0)
                {
                    text = DyUtility.GetRemainingTimeText(restDate);
                }
            }
            m_uiLimit.text = text;

            // The manager's single loadedCallback is replaced only once the manager is idle, and
            // only then is the load for this banner requested.
            while (GameAssetManager.Instance.isLoading)
            {
                yield return null;
            }

            GameAssetManager.Instance.loadedCallback = Co_LoadedLayout;

            // The hash is kept so that Release can unload this layout later.
            m_bannerLayoutHash = GameAssetManager.Instance.Load(GameAssetManager.FileType.BannerLayout, _data.bannerID);

            // isRebuilding turns false only after loading has ended. CmnBannerItem polls that flag
            // before it rebuilds the next item.
            while (GameAssetManager.Instance.isLoading)
            {
                yield return null;
            }

            m_isRebuilding = false;
        }

        /// <summary>
        /// クリア中かどうか.
        /// </summary>
        public bool isClearing
        {
            get
            {
                return m_isClearing;
            }
        }

        /// <summary>
        /// クリア完了かどうか.
        /// </summary>
        public bool isCleared
        {
            get
            {
                return m_isCleared;
            }
        }

        /// <summary>
        /// リリース.
        /// </summary>
        public void Release()
        {
            // The instance is destroyed and the asset unloaded once. Resetting the hash to 0 means
            // a second Release does not unload again.
            if (m_bannerLayout != null)
            {
                GameObject.Destroy(m_bannerLayout.gameObject);
            }
            
            if (m_bannerLayoutHash != 0 && GameAssetManager.Instance != null)
            {
                GameAssetManager.Instance.Unload(m_bannerLayoutHash, true);
                m_bannerLayoutHash = 0;
            }
        }

        /// <summary>
        /// バナーリストのアニメを再生（外部から呼び出すシーケンス）.
        /// </summary>
        public void PlayAnim()
        {
            // PlayAnim shares m_work with Rebuild. Calling it during a rebuild stops that rebuild
            // and leaves isRebuilding true, so it is called once isRebuilding is false, as
            // CmnBannerItem does.
            if (m_work != null)
            {
                StopCoroutine(m_work);
            }

            m_work = Co_PlayAnim();
            StartCoroutine(m_work);
        }

        /// <summary>
        /// バナーリストのアニメを再生.
        /// </summary>
        public IEnumerator Co_PlayAnim()
        {
            // With no layout loaded yet, there is nothing to animate.
            if (m_bannerLayout == null)
            {
                yield break;
            }

            // All "in" animations play to the end before every part switches to the "lo_go" loop.
            m_bannerLayout.Layout.StartAllAnimIn();
            while (m_bannerLayout.Layout.IsPlayingAll())
            {
                yield return null;
            }

            m_bannerLayout.Layout.StartAllAnimLoop("lo_go");
        }

        /// <summary>
        /// バナー押下.
        /// </summary>
        public void OnClick_Banner()
        {
            if (onClickBanner != null)
            {
                onClickBanner();
            }
        }

        /// <summary>
        /// レイアウト読み込み完了. ロードでasync使えないのでコールバック側にコルーチンを設定してもらう.
        /// </summary>
        private IEnumerator Co_LoadedLayout(UnityEngine.Object[] objlist)
        {
            // Objects are sorted by name: a "root_" prefix marks the layout prefab, and the rest
            // are TextAssets grouped by suffix. Uvlist bytes go into uvMan straight away. A
            // duplicate name makes Dictionary.Add throw.
            TexUVListManager uvMan = new TexUVListManager();

            Dictionary<string, TextAsset> dicLayout = new Dictionary<string, TextAsset>(objlist.Length);
            Dictionary<string, TextAsset> dicAnim = new Dictionary<string, TextAsset>(objlist.Length);
            Dictionary<string, TextAsset> dicAnimList = new Dictionary<string, TextAsset>(objlist.Length);
            Dictionary<string, TextAsset> dicUvList = new Dictionary<string, TextAsset>(objlist.Length);

            Dictionary<string, GameObject> dicPrefab = new Dictionary<string, GameObject>(objlist.Length);

            GameObject lytGO = null;
            for (int i = 0; i < objlist.Length; i++)
            {
                var obj = objlist[i];

                if (obj.name.StartsWith("root_"))
                {
                    lytGO = (GameObject)obj;
                }
                else
                {
                    TextAsset ta = obj as TextAsset;

                    if (obj.name.EndsWith("_layout"))
                    {
                        dicLayout.Add(obj.name, ta);
                    }
                    else if (obj.name.EndsWith("_anim"))
                    {
                        dicAnim.Add(obj.name, ta);
                    }
                    else if (obj.name.EndsWith("_animlist"))
                    {
                        dicAnimList.Add(obj.name, ta);
                    }
                    else if (obj.name.EndsWith("_uvlist"))
                    {
                        dicUvList.Add(obj.name, ta);
                        uvMan.Add(ta.bytes, null);
                    }
                }
            }

            FontInfo fontInfo = new FontInfo();
            // All layouts built here share one FontInfo with size 1.
            fontInfo.size = 1;

            foreach (string name in dicLayout.Keys)
            {
                var lyt = new Layout();
                lyt.fontInfo = fontInfo;
                lyt.LoadFromBytes(dicLayout[name].bytes);
                lyt.SettingTexture(uvMan);

                // The animlist is found by suffix, for example "x_layout" becomes "x_animlist".
                // Each line names an _anim asset, and all of them load into one LayoutAnimation.
                // The loop stops before the last split element, the empty string after a trailing
                // newline: "a_anim\nb_anim\n" splits into three elements and loads the first two.
                string animlistName = name.Replace("_layout", "_animlist");
                TextAsset animlist;
                if (dicAnimList.TryGetValue(animlistName, out animlist))
                {
                    string[] animFileList = animlist.text.Replace("\r", string.Empty).Split('\n');

                    var lyta = new LayoutAnimation();
                    for (int af = 0; af < animFileList.Length - 1; af++)
                    {
                        TextAsset ta = dicAnim[animFileList[af]];

                        lyta.LoadFromBytes(ta.bytes);
                    }

                    lyt.SettingAnimation(lyta);
                }

                // Instantiates the object found with the "root_" prefix; when no such object was
                // loaded, lytGO is null here.
                var go2 = Instantiate<GameObject>(lytGO);
                m_bannerLayout = go2.GetComponent<LayoutUGUIRuntime>();

                if (m_bannerLayout != null)
                {
                    m_bannerLayout.Layout = lyt;
                    m_bannerLayout.UvMan = uvMan;

                    m_bannerLayout.transform.SetParent(m_attachDLBanner, false);

                    var rt = m_bannerLayout.transform as RectTransform;
                    // The instance is anchored at the top-left of the attach point and offset by
                    // half of a fixed 540 by 960 size, which is (270, -480).
                    rt.anchorMin = new Vector2(0f, 1f);
                    rt.anchorMax = rt.anchorMin;

                    Vector2 size = new Vector2(540f, 960f);
                    rt.anchoredPosition = new Vector2(size.x * 0.5f, -size.y * 0.5f);

                    // Raycasts are switched off on the banner's child graphics.
                    DyUtility.SetEnableRaycastInChildrenGraphic(m_bannerLayout.transform, false);
                }

                // Only one layout entry is built; any other layout entries in the dictionary are
                // not used.
                break;
            }

            yield break;
        }
    }
}
