/*
 * Shows the event banner list in the menu and handles the tag that toggles banner display. Rebuild
 * loads a CmnBannerItem prefab if needed, sets it up and attaches it under m_attachBanner,
 * refreshes it from the school database's event banner list, and starts auto-scroll. OnDisable
 * undoes the attachment, frees the prefab and drops the reference, so the next Rebuild starts from
 * loading again. OnClick plays a tag animation and stores the new display flag only once the
 * animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix.Gfx;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// メニュー用Bannerリストクラス
    /// PrefabConvert用参照クラス
    /// </summary>
    public class CommonMenuBannerManager : LayoutUGUIScriptBase {
        /// <summary>
        /// Animated tag layout, looked up by ex id; its sibling animations play on OnClick.
        /// </summary>
        AbsoluteLayout m_absBanner;
        [SerializeField] RectTransform m_attachBanner;
        /// <summary>
        /// Null until loaded; the rebuild coroutine and OnDisable both key off this reference.
        /// </summary>
        CmnBannerItem m_bannerItem;

        /// <summary>
        /// レイアウト初期化用継承メソッド
        /// </summary>
        /// <param name="layout">Layout.</param>
        /// <param name="uvMan">UvMan.</param>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            m_absBanner = layout.FindViewByExId("sw_com_main_banner") as AbsoluteLayout;
            // OnEnable has an empty body, so this call has no effect.
            this.OnEnable();
            return true;
        }


        void OnEnable() {
        }

        void OnDisable() {
            if( m_bannerItem != null ) {
                LayoutUGUIRuntime lytRuntime = GetComponent<LayoutUGUIRuntime>();
                if( lytRuntime == null ) {
                    // Falls back to the nearest parent runtime when this object has none of its
                    // own; the rebuild coroutine uses the same lookup.
                    lytRuntime = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
                }
                AbsoluteLayout attachAbs = lytRuntime.FindViewBase(m_attachBanner) as AbsoluteLayout;
                DyUtility.RemoveParent(m_attachBanner.transform, attachAbs, m_bannerItem.transform);

                // The prefab is freed and released before the field is cleared, so a later Rebuild
                // loads a fresh item.
                GameManager.Instance.uiAssetManager.FreePrefab( UIAssetManager.Type.CmnBannerItem, m_bannerItem.gameObject );
                m_bannerItem.Release();
                m_bannerItem = null;
            }
        }

        /// <summary>
        /// バナーの更新
        /// </summary>
        public void Rebuild() {
            // Stops any earlier rebuild so that only one runs at a time; this also stops a
            // CoroutineOnClick in progress, leaving isBannerDisplay unchanged.
            StopAllCoroutines();
            StartCoroutine( Co_RebuildBanner() );
        }


        IEnumerator Co_RebuildBanner() {
            // プレファブを読み込む
            if( m_bannerItem == null ) {
                // The load callback fills m_bannerItem, and the loop below polls it every frame
                // until it arrives.
                GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.CmnBannerItem, 
                    (loadGo) => { m_bannerItem = loadGo.GetComponent<CmnBannerItem>(); });
                while ( m_bannerItem == null ) {
                    yield return null;
                }
            }

            // セットアップ
            if( m_bannerItem.isReady == false ) {
                // Setup is called with null, and the coroutine waits until the item reports ready.
                // The banner click handler is hooked up only on this first setup.
                m_bannerItem.Setup( null );
                while( m_bannerItem.isReady == false ) {
                    yield return null;
                }
                m_bannerItem.onClickBanner = OnClick_Banner;
            }

            //予めに付けておいた親を取得してそこに付ける
            if( m_bannerItem.transform.parent == null ) {
                // A parentless item has not been attached yet, so it is placed under the view that
                // m_attachBanner maps to.
                LayoutUGUIRuntime lytRuntime = GetComponent<LayoutUGUIRuntime>();
                if( lytRuntime == null ) {
                    lytRuntime = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
                }
                AbsoluteLayout attachAbs = lytRuntime.FindViewBase(m_attachBanner) as AbsoluteLayout;
                DyUtility.SetParent( m_attachBanner.transform, attachAbs, m_bannerItem.transform, false );
            }

            // Rebuild 前に一度表示状態にしないとリストの位置がずれることがあるためここで表示状態にする
            if( !m_bannerItem.gameObject.activeInHierarchy && m_bannerItem.transform.parent != null ) {
                // Activates the parent of an inactive but attached item, so its list keeps its
                // position when rebuilt.
                m_bannerItem.transform.parent.gameObject.SetActive(true);
            }

            // バナー更新
            if( !m_bannerItem.isRebuilding ) {
                // A rebuild already in progress is not restarted; the loop below waits for it to
                // finish either way.
                m_bannerItem.Rebuild(Database.Instance.school.eventBannerList);
            }
            while( m_bannerItem.isRebuilding ) {
                yield return null;
            }

            if (m_bannerItem != null)
            {
                // Auto-scroll starts only after the rebuild has finished.
                m_bannerItem.StartAutoScroll();
            }
        }

        public void OnClick_Banner(NetEventBannerData _banner) {
            DyUtility.ExecuteBanner(_banner, null);
        }

        //タグ押下
        public void OnClick( bool isEnable ) {
            SchoolDatabase sdb = Database.Instance.school;
            // Pressing the tag for the setting already in force does nothing.
            if( sdb.isBannerDisplay == isEnable ) {
                return;
            }

            StartCoroutine( CoroutineOnClick( isEnable ) );
        }

        IEnumerator CoroutineOnClick( bool isEnable ) {
            if( !isEnable ) {
                // The false and true cases each play their own go/stop animation pair on the tag.
                m_absBanner.StartSiblingAnimGoStop( "go_bot_decide_k01", "st_bot_decide_k01" );
            } else {
                m_absBanner.StartSiblingAnimGoStop( "go_bot_decide_k02", "st_bot_decide_k02" );
            }

            while( m_absBanner.IsPlaying() ) {
                yield return null;
            }

			// The database flag changes only after the animation stops, so a coroutine stopped
			// midway leaves it unchanged.
			SchoolDatabase sdb = Database.Instance.school;
            sdb.isBannerDisplay = isEnable;
        }
    }
}
