/*
 * A page indicator with previous and next buttons for a paged friend comment list. The owner
 * writes maxPage and currentPage and then calls UpdateDisplay. UpdateDisplay fills the page label
 * and shows each button only where a page exists in that direction. Button presses are passed
 * through OnClick_PagePrev and OnClick_PageNext to the owner's Action properties. Co_Restart hides
 * both buttons until the first UpdateDisplay.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    //-----------------------------------------------------------
    /// @brief	ページリストアイテムパーツ
    //-----------------------------------------------------------
	public class FrndPageListItem : UIObject
	{
        #region EditorParams

        // ページ数
        [SerializeField] private Text m_uiPageNum;

        // 前ページへの切り替えボタン
        [SerializeField] private FrndPageListItemBtnParts m_btnPagePrev;

        // 次ページへの切り替えボタン
        [SerializeField] private FrndPageListItemBtnParts m_btnPageNext;

        #endregion


        #region Delegate
        
        // 前ページへの切り替えボタン押下
        public Action onClickPagePrev { get; set; }

        // 次ページへの切り替えボタン押下
        public Action onClickPageNext { get; set; }

        #endregion

        
        #region PublicParams

        // 最大ページ数
        public int maxPage;

        // 現在ページ数
        public int currentPage;

        #endregion


        #region Implement_UIObject

        /// <summary>
        /// レイアウト構造から情報を構築する
        /// </summary>
        /// <param name="layout">レイアウト情報</param>
        /// <param name="uvMan">UVリストマネージャー</param> 
        public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			// The base result is ignored, and this override reports true.
			base.InitializeFromLayout( layout, uvMan );

            // アニメーション用アブソリュートの検索
            m_animInOutAbs = layout.FindViewByExId( "root_menu_friend_comment_page_page_num" ) as AbsoluteLayout;

            return true;
		}

        /// <summary>
        /// 再起動
        /// </summary>
        /// <returns>コルーチン</returns>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            SetEnablePagePrev( false );
            SetEnablePageNext( false );
            SubRefreshCount();
            yield break;
        }

        #endregion


        #region PublicProperty

        /// <summary>
        /// プロパティ
        /// </summary>
        public string pageText
        {
            get
            {
                // If the "common" bank is not loaded, the label is empty. Otherwise the
                // "num_per_num" text receives currentPage as argument 0 and maxPage as argument 1.
                if ( LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.IsExistBank( "common" ) )
                {
                    string text = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetMessage( "common", "num_per_num" );
                    text = string.Format( text, currentPage, maxPage );
                    return text;
                }
                return string.Empty;
            }
        }

        #endregion


        #region PublicFunction
        /// <summary>
        /// 表示更新
        /// </summary>
        public void UpdateDisplay()
        {
            if ( m_uiPageNum != null )
            {
                m_uiPageNum.text = pageText;
            }

            // Prev is shown for pages 2 through maxPage, and next for pages 1 through maxPage
            // minus 1. With maxPage 3, page 1 shows only next, page 2 shows both, and page 3 shows
            // only prev. A maxPage or currentPage of 0 hides both.
            SetEnablePagePrev( ( 1 < currentPage ) && ( currentPage <= maxPage ) );
            SetEnablePageNext( ( 0 < currentPage ) && ( currentPage < maxPage ) );
        }

        #endregion

        #region API

        // 前ページへの切り替えボタンの表示設定
        private void SetEnablePagePrev( bool _isEnable )
        {
            // A missing button reference is skipped, so the display update still works without it.
            if ( m_btnPagePrev != null )
            {
                m_btnPagePrev.SetVisible( _isEnable );
            }
        }

        // 次ページへの切り替えボタンの表示設定
        private void SetEnablePageNext( bool _isEnable )
        {
            if ( m_btnPageNext != null )
            {
                m_btnPageNext.SetVisible( _isEnable );
            }
        }
        #endregion


        #region PublicAPI

        /// <summary>
        /// 出現状態を設定
        /// </summary>
        /// <param name="isAppeared">出現していたらtrue、非出現状態ならfalse</param>
        public void SetAppeared( bool isAppeared )
        {
            // Does nothing when the page-number view was not found during InitializeFromLayout.
            if ( m_animInOutAbs != null )
            {
                if ( isAppeared )
                {
                    m_animInOutAbs.StartSiblingAnimGoStop( "st_in", "st_in" );
                }
                else
                {
                    m_animInOutAbs.StartSiblingAnimGoStop( "st_wait", "st_wait" );
                }
            }
        }


        #endregion

        #region CallBackFunctions

        // 前ページへの切り替えボタン押下
        public void OnClick_PagePrev()
        {
            // Forwards only when the owner has assigned a handler. The page change itself is left
            // to the owner.
            if( onClickPagePrev != null )
            {
                onClickPagePrev();
            }
        }

        // 次ページへの切り替えボタン押下
        public void OnClick_PageNext()
        {
            if( onClickPageNext != null )
            {
                onClickPageNext();
            }
        }
        
        #endregion
	}
}
