/*
 * Scrolls the parent ScrollRect so that the cell at a given row or column index sits in the middle
 * of the viewport. It stores the cell count and the last focused index for each axis; changing a
 * count reapplies the stored index. The position is computed from the sizeDelta of the
 * ScrollRect's own RectTransform and of its content. The vertical result is inverted because
 * Unity's vertical normalized position is 1 at the top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;


namespace LandeLor.Game.Dy
{
    /// <summary>
    /// ScrollFocus.
    /// 親のScrollRectを指定したインデックスの場所へスクロールさせる.
    /// </summary>
    public class ScrollFocus : LanbeTix.Gfx.LayoutUGUIScriptBase
    {
        /// <summary>
        /// The number of equal-sized cells along each axis, used to turn an index into a fraction
        /// of the content. A count of zero makes the float division infinite, and the clamp then
        /// pins the scroll to one end.
        /// </summary>
        int m_verticalMaxCount;
        int m_horizontalMaxCount;

        /// <summary>
        /// The last index requested on each axis, kept so a new count can refocus on it.
        /// </summary>
        int m_verticalIndex;
        int m_horizontalIndex;

        ScrollRect m_scrollRect;

        public ScrollRect scrollRect
        {
            get
            {
                if( m_scrollRect == null )
                {
                    // Searches the parents and caches the result. If no ScrollRect is found, the
                    // search is repeated on the next access.
                    m_scrollRect = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<ScrollRect>( this.transform );
                }
                return m_scrollRect;
            }
        }

        public RectTransform content
        {
            get
            {
                // Returns null when there is no parent ScrollRect.
                var scroll = this.scrollRect;
                if( scroll != null )
                {
                    return scroll.content;
                }
                return null;
            }
        }

        /// <summary>
        /// 縦スクロールのカウント数を登録する
        /// </summary>
        /// <param name="_count">登録したい数値</param>
        public void SetVerticalMaxCount( int _count )
        {
            m_verticalMaxCount = _count;
            // カウント数が増えたらスクロールを更新する
            SetForcusVertical( m_verticalIndex );
        }

        /// <summary>
        /// 横スクロールのカウント数を登録する
        /// </summary>
        /// <param name="_count">登録したい数値</param>
        public void SetHorizontalMaxCount( int _count )
        {
            m_horizontalMaxCount = _count;
            // カウント数が増えたらスクロールを更新する
            SetForcusHorizontal( m_horizontalIndex );
        }

        /// <summary>
        /// 指定した縦スクロールインデックスの場所にスクロールさせる
        /// </summary>
        /// <param name="_index">Index.</param>
        public void SetForcusVertical( int _index )
        {
            // The index is stored even when no scrolling follows, so a later SetVerticalMaxCount
            // still uses it.
            m_verticalIndex = _index;

            var scroll = this.scrollRect;
            var scrollSize = (scroll.transform as RectTransform).sizeDelta.y;
            var contentSize = content.sizeDelta.y;

            // スクロールの必要がないので処理を抜ける
            if( contentSize <= scrollSize )
            {
                return;
            }

            var countMax = m_verticalMaxCount;
            // Worked example: 10 cells, index 2, viewport 200, content 1000. The cell center lies
            // at 2.5 / 10 = 0.25 of the content from the top. The viewport top must sit at 0.25 -
            // 100 / 1000 = 0.15. Divided by the scrollable share 1 - 0.2 = 0.8, that gives 0.1875.
            // The normalized position set is 1 - 0.1875 = 0.8125.
            var targetNormUpperPos = ( m_verticalIndex + 0.5f ) / countMax;
            var targetNormLowwerPos = targetNormUpperPos - ( ( scrollSize * 0.5f ) / contentSize );
            var slideNorn = targetNormLowwerPos / ( 1.0f - scrollSize / contentSize );
            scroll.verticalNormalizedPosition = Mathf.Clamp( 1.0f - slideNorn, 0.0f, 1.0f );
        }

        /// <summary>
        /// 指定した横スクロールインデックスの場所にスクロールさせる
        /// </summary>
        /// <param name="_index">Index.</param>
        public void SetForcusHorizontal( int _index )
        {
            // The index is stored before the early return, matching the vertical case.
            m_horizontalIndex = _index;

            var scroll = this.scrollRect;
            var scrollSize = ( scroll.transform as RectTransform ).sizeDelta.x;
            var contentSize = content.sizeDelta.x;

            // スクロールの必要がないので処理を抜ける
            if( contentSize <= scrollSize )
            {
                return;
            }

            var countMax = m_horizontalMaxCount;
            var targetNormUpperPos = ( m_horizontalIndex + 0.5f ) / countMax;
            var targetNormLowwerPos = targetNormUpperPos - ( ( scrollSize * 0.5f ) / contentSize );
            var slideNorn = targetNormLowwerPos / ( 1.0f - scrollSize / contentSize );
            // Horizontal normalized position is 0 at the left, so unlike the vertical case the
            // value is not inverted.
            scroll.horizontalNormalizedPosition = Mathf.Clamp( slideNorn, 0.0f, 1.0f );
        }
    }
}
