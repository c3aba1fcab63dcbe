/*
 * Runs a shared menu bar built from a converted layout. When the layout is initialized, it caches
 * the views for the back and pop buttons and five main-bar views looked up by ex id, and it
 * disables the battle button view. The isOnlyMainbar, isEnableBackButton and isEnablePopButton
 * properties combine into the enabled state of those cached views, so InitializeFromLayout has to
 * run before any of them is set. While enabled, the component registers itself as DyScene's
 * CommonMenu4Menu and clears that registration on disable. PreDelete and destruction delete the
 * transitions named by TransitionRoot components on the menu node's children.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using System.Collections.Generic;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// メニューオブジェクトの作成
    /// PrefabConvert.
    /// </summary>
    public class CommonMenu2 : CommonMenu
    {
        // レイアウトコンバータなどで指定して使います
        public enum BottomButton
        {
            /// <summary>
            /// Value 0. CommonMenuBottomButton numbers are cast to this enum in
            /// OnClick_BottomButton.
            /// </summary>
            Back, //!< 戻るボタン
            Num,
        }
        /// <summary>
        /// Exposed read-only through titleSetter.
        /// </summary>
        [SerializeField] private CommonMenuTitleSetter  m_titleSetter;
        [SerializeField] private CommonMenuBottomButton m_backButton;
		[SerializeField] private CommonMenuPopButton    m_popButton;
		/// <summary>
		/// Parent of the child menus; each child with a TransitionRoot has its transition deleted
		/// on PreDelete and OnDestroy.
		/// </summary>
		[SerializeField] private RectTransform			m_menuNode;

		/// <summary>
		/// Views for the back and pop buttons, resolved from their RectTransforms; the enable
		/// properties switch these on and off.
		/// </summary>
		ViewBase m_backButtonView;
		ViewBase m_popButtonView;
		/// <summary>
		/// Main-bar views that isOnlyMainbar hides or shows together.
		/// </summary>
		List<ViewBase> m_viewList;

        bool m_isOnlyMainbar = false;
        bool m_isReserveDestroy = false;
        bool m_isEnableBackButton = true;
        bool m_isEnablePopButton = true;

        //----------------------------------------------------------------------------------------------------

        // 初期化
        public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan ) {
            base.InitializeFromLayout( layout, uvMan );

            // ボタン押下時当たり判定取得用
			LayoutUGUIRuntime runtime = this.GetComponent< LayoutUGUIRuntime >();
            // The runtime on this object maps each button's RectTransform to its ViewBase, so both
            // button fields must already point into this layout.
            m_backButtonView = runtime.FindViewBase(m_backButton.transform as RectTransform);
            m_popButtonView = runtime.FindViewBase(m_popButton.transform as RectTransform);

			// Any ex id missing from the layout adds a null entry here, which the isOnlyMainbar
			// setter then dereferences.
			m_viewList = new List<ViewBase>();
			m_viewList.Add( layout.FindViewByExId("root_com_main2_title") );
			m_viewList.Add( layout.FindViewByExId("root_com_main2_btn_home") );
			m_viewList.Add( layout.FindViewByExId("root_com_main2_battery_time") );
			m_viewList.Add( layout.FindViewByExId("root_com_main2_mainmenu") );
			m_viewList.Add( layout.FindViewByExId("sw_com_mainbar_btn_mc_buy") );
            
			// The battle button view is disabled once here, and only if the layout contains it.
			ViewBase vbBattle = layout.FindViewByExId("sw_menu_btn_battle");
			if( vbBattle != null ) {
				vbBattle.enabled = false;
			}

			return true;
        }

		public CommonMenuTitleSetter titleSetter {
			get { return m_titleSetter; }
		}

		public RectTransform menuNode {
			get { return m_menuNode; }
		}

        /// <summary>
        /// 戻るボタンのコールバック
        /// </summary>
        public System.Action onClickBack { get; set; }

        //----------------------------------------------------------------------------------------------------

		protected override void OnEnable() {
			if( DyScene.Instance != null ) {
				// Publishes this menu to the scene while it is active; OnDisable clears the
				// reference.
				DyScene.Instance.CommonMenu4Menu = this;
			}
		}

		protected override void OnDisable() {
			// Runs Reset before releasing the scene's reference to this menu.
			Reset();
			if( DyScene.Instance != null ) {
				DyScene.Instance.CommonMenu4Menu = null;
			}
		}

		void OnDestroy() {
			// For each child under the menu node that has a TransitionRoot, deletes the transition
			// registered under that root's name.
			for( int i = 0; i < menuNode.childCount; i++ ) {
                var root = this.menuNode.GetChild(i).GetComponent<TransitionRoot>();
                if (root != null)
                {
                    TransitionManager.Delete(root.transitionName);
                }
			}
		}

		public override void PreDelete() {
			// Does the same transition cleanup as OnDestroy, but guarded against a missing menu
			// node, and then hands over to the base PreDelete.
			if( m_menuNode != null ) {
				for( int i = 0; i < m_menuNode.childCount; i++ ) {
					var root = m_menuNode.GetChild(i).GetComponent<TransitionRoot>();
					if (root != null)
					{
						TransitionManager.Delete(root.transitionName);
					}
				}
			}

			base.PreDelete();
		}

        public bool isOnlyMainbar {
            get { return m_isOnlyMainbar; }
            set {
                m_isOnlyMainbar = value;
				// Every cached main-bar view is shown when the flag is false and hidden when it is
				// true.
				for( int i = 0; i < m_viewList.Count; i++ ) {
					m_viewList[i].enabled = !m_isOnlyMainbar;
				}
                // Assigning each property to itself reruns its setter, so the button views pick up
                // the new mainbar flag. For example, with isEnableBackButton true, setting
                // isOnlyMainbar to true hides the back view, and setting it back to false shows it
                // again.
                isEnableBackButton = isEnableBackButton;
                isEnablePopButton = isEnablePopButton;
            }
        }

        public bool isEnableBackButton {
            get { return m_isEnableBackButton; }
            set {
                m_isEnableBackButton = value;
                // The view is visible only when the button is enabled and the bar is not in
                // mainbar-only mode.
                m_backButtonView.enabled = m_isEnableBackButton && !m_isOnlyMainbar;
            }
        }

        public bool isEnablePopButton {
            get { return m_isEnablePopButton; }
            set {
                m_isEnablePopButton = value;
                m_popButtonView.enabled = m_isEnablePopButton && !m_isOnlyMainbar;
            }
        }

        public bool isReserveDestroy {
            get { return m_isReserveDestroy; }
            set { m_isReserveDestroy = value; }
        }

        public void OnClick_BottomButton( int number ) {
            // Only Back is handled; any other number, including the -1 default, falls through and
            // does nothing.
            switch( ( BottomButton )number ) {
            case BottomButton.Back:
                if( onClickBack != null ) {
                    onClickBack();
                } else {
                    // With no onClickBack callback assigned, a back press transitions to the
                    // previous menu.
                    TransitionMenu( UIAssetManager.Type.PREV, null );
                }
                break;
            }
        }


        /// <summary>
        /// 開始トランザクション
        /// </summary>
        override protected System.Collections.IEnumerator ExecuteEntryTransition()
        {
            // ユーザー名・プレイヤーLVを最新化
            UpdateUserInfo();
            // Refreshes user info and badges each time the entry transition runs, then finishes at
            // once without waiting.
            UpdateBadges();
            yield break;
        }

        /// <summary>
        /// 終了トランザクション
        /// </summary>
        override protected System.Collections.IEnumerator ExecuteExitTransition()
        {
            // 終了トランザクション
            yield break;
        }

    }
}
