/*
 * Turns touches on one ScrollView into scroll tracking. Touches on the view are forwarded to
 * SetTouchData, SetTouchMoveData and SetTouchEndData, while a single base touch entry follows the
 * press and release states. When a touch starts, the current horizontal and vertical scroll bar
 * values are saved. As the drag continues, JudgeScroll decides whether the movement is far enough
 * to count as a scroll, and IsScroll exposes that latched result.
 */
namespace LanbeTix {
using System;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix.Gfx;
using DebugEx = LanbeTix.Utility.DebugEx;


/** ボタンのイベントを作る機能 */
public class ScrollbarBaseUIC : LanbeTix.BaseUIC
{
	//---------------------------------------------------
	// [ValueData]
	//---------------------------------------------------

	/** スクロールビューコントローラ */
	private ScrollView scroll_view = null;

	/** スクロールビューのid */
	private string scr_view_id = string.Empty;

	/** タッチ開始位置 */
	private Vector2 start_pos = Vector2.zero;

	/** スクロールアクティブ長 */
	private float active_len = 5.0f;

	/** スクロール判定用 */
	private bool is_active_scroll = false;


	//---------------------------------------------------
	// [G/Setter]
	//---------------------------------------------------

    /** スクロール判定 */
    public bool IsScroll
    {
        get{ return is_active_scroll; }
    }


    //---------------------------------------------------
    // [Public Function]
    //---------------------------------------------------

    public ScrollbarBaseUIC( Layout layout, string id )
    {
        // The single touched-info entry is registered under the view's own id, and updateTouchInfo
        // later requires it to be the only entry.
        SeType = eSEType.None;

        scr_view_id = id;

        Layout = layout;
        SetTouchedInfo( scr_view_id );

        // The as cast yields null if the id is missing or names another view type. The touch
        // handling below uses scroll_view without a check, so the id must name a ScrollView in
        // this layout.
        scroll_view = m_layout.FindViewById( scr_view_id ) as ScrollView;
        start_pos = Vector2.zero;
    }


    //---------------------------------------------------
    // [Private Function]
    //---------------------------------------------------
    
	/** スクロールになるか判定する */
	private bool JudgeScroll( Vector2 now_pos )
	{
        // Distance is measured only along the axis whose content overflows the view. When nothing
        // overflows, len stays 0 and the result is false.
        float len = 0.0f;

        // 横長
        if( scroll_view.ContentHeight <= scroll_view.Height &&
            scroll_view.ContentWidth > scroll_view.Width )
        {
            // Squared so it can be compared with active_len squared, which is 25 with the default
            // of 5. A shift of 6 gives 36 and counts as a scroll; a shift of 5 gives 25 and does
            // not.
            len = now_pos.x - start_pos.x;
            len *= len;
        }

        // 縦長
        else if( scroll_view.ContentWidth <= scroll_view.Width &&
                 scroll_view.ContentHeight > scroll_view.Height )
        {
            len = now_pos.y - start_pos.y;
            len *= len;
        }

        // 両方スクロールのとき
        else if( scroll_view.ContentHeight > scroll_view.Height &&
                 scroll_view.ContentWidth > scroll_view.Width )
        {
            // With overflow in both directions, the plain distance is compared with the same 25,
            // so a move of 26 counts and a move of 25 does not.
            len = (now_pos - start_pos).magnitude;
        }
        

        if( len > (active_len * active_len) ){
            return true;
        }

        return false;
	}

    /** タッチ状態を判定する */
    public override void updateTouchInfo( bool touch, TouchInfo info, Layout root_lay, string id )
    {
        // １つまでしか対応しない
        if( mTouchedInfoList.Count != 1 ){
            // Any other number of entries makes the whole update do nothing. Exactly one
            // registered entry, as the constructor creates, is required.
            return;
        }

        if( !m_is_enable )
        {
            mTouchedInfoList[0].last_state = mTouchedInfoList[0].state;
            mTouchedInfoList[0].ResetState();
            return;
        }

        mTouchedInfoList[0].last_state = mTouchedInfoList[0].state;

        if( touch == true )
        {	
            bool is_same_btn = 
                (id.CompareTo( mTouchedInfoList[0].id ) == 0)
                && (root_lay == m_layout);
            
            if( info.state == TouchState.BEGAN )
            {
                if( is_same_btn )
                {
                    mTouchedInfoList[0].state = eTouchState.TouchIn;
                    mTouchedInfoList[0].is_touch = true;
                    is_active_scroll = false;
                    // start_pos holds scroll bar values, not touch coordinates. The moved-inside
                    // branch compares later scroll bar values with these.
                    start_pos = new Vector2( scroll_view.ScrollBarH.Value, scroll_view.ScrollBarV.Value );
                    scroll_view.SetTouchData( info.x, info.y );
                    
                    eventTouchIn( id, info );
                }
                else
                {
                    mTouchedInfoList[0].state = eTouchState.TouchOut;
                    mTouchedInfoList[0].is_touch = false;
                    is_active_scroll = false;
                    start_pos = Vector2.zero;

                    eventTouchOut( id, info );
                }
            }
            else if( info.state == TouchState.ENDED && is_same_btn )
            {
                // is_active_scroll is left as it was here, so after the release IsScroll still
                // reports whether the drag scrolled.
                if( mTouchedInfoList[0].is_touch )
                {
                    mTouchedInfoList[0].state = eTouchState.ReleaseIn;
                    start_pos = Vector2.zero;
                    scroll_view.SetTouchEndData( info.x, info.y );
                    
                    eventTouchReleaseIn( id, info );
                }
                else
                {
                    mTouchedInfoList[0].ResetState();
                }
            }
            else if( info.state == TouchState.ENDED )
            {
                if( mTouchedInfoList[0].is_touch )
                {
                    mTouchedInfoList[0].state = eTouchState.ReleaseOut;
                    is_active_scroll = false;
                    scroll_view.SetTouchEndData( info.x, info.y );
                    start_pos = Vector2.zero;

                    eventTouchReleaseOut( id, info );
                }
                else
                {
                    is_active_scroll = false;
                    mTouchedInfoList[0].ResetState();
                }
            }
            else if( info.state == TouchState.MOVED && is_same_btn )
            {
                if( mTouchedInfoList[0].is_touch )
                {
                    mTouchedInfoList[0].state = eTouchState.PressIn;
                    scroll_view.SetTouchMoveData( info.x, info.y );

                    // Once a scroll is detected, the flag stays latched for the rest of the drag
                    // and the check is skipped.
                    if( !is_active_scroll ){
                        is_active_scroll = JudgeScroll(
                            new Vector2(scroll_view.ScrollBarH.Value,scroll_view.ScrollBarV.Value) );
                    }

                    eventPressMove( id, info );
                }
                else
                {
                    start_pos = Vector2.zero;
                    mTouchedInfoList[0].ResetState();
                }
            }
            else if( info.state == TouchState.MOVED )
            {
                if( mTouchedInfoList[0].is_touch )
                {
                    // When the drag is outside the view, the flag is recomputed on every move from
                    // the touch position, and the view still receives the move.
                    mTouchedInfoList[0].state = eTouchState.PressOut;
                    is_active_scroll = false;
                    scroll_view.SetTouchMoveData( info.x, info.y );

                    is_active_scroll = JudgeScroll( new Vector2(info.x,info.y) );

                    eventPressMoveOut( id, info );
                }
                else
                {
                    is_active_scroll = false;
                    start_pos = Vector2.zero;
                    mTouchedInfoList[0].ResetState();
                }
            }
        }
        else
        {
            // Touch loss ends the gesture without calling the ScrollView, so the view gets no end
            // data on this path.
            if( mTouchedInfoList[0].state == eTouchState.TouchIn ||
                mTouchedInfoList[0].state == eTouchState.PressIn )
            {
                mTouchedInfoList[0].state = eTouchState.ReleaseIn;
                start_pos = Vector2.zero;

                eventTouchReleaseIn( id, info );
            }
            else if( mTouchedInfoList[0].state == eTouchState.PressOut )
            {
                mTouchedInfoList[0].state = eTouchState.ReleaseOut;
                start_pos = Vector2.zero;

                eventTouchReleaseOut( id, info );
            }
            else
            {
                start_pos = Vector2.zero;
                mTouchedInfoList[0].ResetState();
            }
        }
    }
}
}
