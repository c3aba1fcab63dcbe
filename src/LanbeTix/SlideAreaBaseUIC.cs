/*
 * Turns drags on one ScrollView area into slide offsets. updateTouchInfo tracks a single touch
 * entry, and once the finger has moved past the threshold from where it went down, offset_pos
 * holds start minus current position. Each base event method is overridden to pass offset_pos to a
 * callback stored per event type in slide_event_call, so each callback receives the offset as it
 * stands when the event fires. The ScrollView is looked up once and has IsTouchSimple set, and the
 * touch handling does not call it again.
 */
namespace LanbeTix {
using System;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix.Gfx;
using DebugEx = LanbeTix.Utility.DebugEx;


/** ボタンのイベントを作る機能 */
public class SlideAreaBaseUIC : LanbeTix.BaseUIC
{
    /** スライドバーのコールバック */
    public delegate void SlideUICEventerCall( float x, float y );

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

    /** スライド判定用 */
    private bool is_active_slide = false;

    /// <summary>
    /// Holds start position minus current touch position once sliding has begun. It is (0,0) at
    /// touch start and is kept after a release inside, so the release callback sees the final
    /// offset.
    /// </summary>
    private Vector2 offset_pos = Vector2.zero;

    /** スライド用イベントのリスト */
    private SlideUICEventerCall[] slide_event_call = new SlideUICEventerCall[6];


    //---------------------------------------------------
    // [G/Setter]
    //---------------------------------------------------

    /** スライド判定 */
    public bool IsSlide
    {
        get{ return is_active_slide; }
    }

    /** スライド用イベントの登録 */
    public void SetSlideEventCallObjecet( eEventType event_type, SlideUICEventerCall eventcall )
    {
        // event_type is used directly as an index into the six-slot array, so its int value must
        // be 0 to 5. A later call for the same type replaces the earlier callback, and passing
        // null removes it.
        slide_event_call[(int)event_type] = eventcall;
    }

    //---------------------------------------------------
    // [Public Function]
    //---------------------------------------------------

    public SlideAreaBaseUIC( Layout layout, string id )
    {
        SeType = eSEType.None;

        scr_view_id = id;

        Layout = layout;
        SetTouchedInfo( scr_view_id );

        scroll_view = m_layout.FindViewById( scr_view_id ) as ScrollView;
        // scroll_view is used at once, so the id must name a ScrollView in this layout or the
        // constructor throws NullReferenceException.
        scroll_view.IsTouchSimple = true;
        start_pos = Vector2.zero;
    }


    //---------------------------------------------------
    // [Public Function]
    //---------------------------------------------------

    /** (Override)：タッチイン処理 */
    public override void eventTouchIn( string id, TouchInfo info )
    {
        // Like the other overrides below, this ignores id and info and does nothing when no
        // callback is registered for its event type.
        if( slide_event_call[(int)eEventType.TouchIn] != null )
        {
            slide_event_call[(int)eEventType.TouchIn] ( offset_pos.x, offset_pos.y );
        }
    }

    /** (Override)：タッチアウト処理 */
    public override void eventTouchOut( string id, TouchInfo info )
    {
        if( slide_event_call[(int)eEventType.TouchOut] != null )
        {
            slide_event_call[(int)eEventType.TouchOut] ( offset_pos.x, offset_pos.y );
        }
    }

    /**	(Override)：押し込み処理 */
    public override void eventPressMove( string id, TouchInfo info )
    {
        if( slide_event_call[(int)eEventType.PressMove] != null )
        {
            slide_event_call[(int)eEventType.PressMove] ( offset_pos.x, offset_pos.y );
        }
    }

    /** (Override)：押し込みアウト処理 */
    public override void eventPressMoveOut( string id, TouchInfo info )
    {
        if( slide_event_call[(int)eEventType.PressMoveOut] != null )
        {
            slide_event_call[(int)eEventType.PressMoveOut] ( offset_pos.x, offset_pos.y );
        }
    }

    /**	(Override)：タッチリリースイン処理 */
    public override void eventTouchReleaseIn( string id, TouchInfo info )
    {
        if( slide_event_call[(int)eEventType.TouchReleaseIn] != null )
        {
            slide_event_call[(int)eEventType.TouchReleaseIn] ( offset_pos.x, offset_pos.y );
        }
    }

    /** (Override)：タッチリリースアウト処理 */
    public override void eventTouchReleaseOut( string id, TouchInfo info )
    {
        if( slide_event_call[(int)eEventType.TouchReleaseOut] != null )
        {
            slide_event_call[(int)eEventType.TouchReleaseOut] ( offset_pos.x, offset_pos.y );
        }
    }

	/** スライドになるか判定する */
	private bool JudgeScroll( Vector2 now_pos )
	{
        float len = 0.0f;

        // Distance in touch coordinates is compared with active_len squared, 25 by default. Moving
        // from (100,200) to (80,200) gives 20 and is not yet a slide; moving to (70,200) gives 30
        // and is.
        len = (now_pos - start_pos).magnitude;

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
            // Works only with exactly one touch entry, the one the constructor registers.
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
                    is_active_slide = false;
                    // The start point is the touch position. offset_pos is zeroed before
                    // eventTouchIn, so its callback receives (0,0).
                    start_pos = new Vector2( info.x, info.y );
                    offset_pos = Vector2.zero;
                    
                    eventTouchIn( id, info );
                }
                else
                {
                    mTouchedInfoList[0].state = eTouchState.TouchOut;
                    mTouchedInfoList[0].is_touch = false;
                    is_active_slide = false;
                    start_pos = Vector2.zero;
                    offset_pos = Vector2.zero;

                    eventTouchOut( id, info );
                }
            }
            else if( info.state == TouchState.ENDED && is_same_btn )
            {
                if( mTouchedInfoList[0].is_touch )
                {
                    mTouchedInfoList[0].state = eTouchState.ReleaseIn;
                    // offset_pos is kept, so eventTouchReleaseIn reports where the slide ended.
                    start_pos = Vector2.zero;
                    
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
                    is_active_slide = false;
                    start_pos = Vector2.zero;

                    eventTouchReleaseOut( id, info );
                }
                else
                {
                    is_active_slide = false;
                    mTouchedInfoList[0].ResetState();
                }
            }
            else if( info.state == TouchState.MOVED && is_same_btn )
            {
                if( mTouchedInfoList[0].is_touch )
                {
                    mTouchedInfoList[0].state = eTouchState.PressIn;

                    // The threshold is checked only until it is first crossed. After that the
                    // slide stays active and the offset follows every move.
                    if( !is_active_slide ){
                        is_active_slide = JudgeScroll(new Vector2(info.x,info.y) );
                    }

                    if( is_active_slide )
                    {
                        // Computed before eventPressMove so the callback gets the current offset.
                        // Example: with start (100,200), a touch at (70,200) gives (30,0) and a
                        // touch at (130,200) gives (-30,0).
                        offset_pos.x = start_pos.x - info.x;
                        offset_pos.y = start_pos.y - info.y;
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
                    mTouchedInfoList[0].state = eTouchState.PressOut;
                    // Outside the area, the slide flag is re-evaluated on every move against the
                    // original start point. It turns off again if the finger comes back within 25
                    // units of the start, and the offset then keeps its last value.
                    is_active_slide = false;

                    is_active_slide = JudgeScroll( new Vector2(info.x,info.y) );

                    if( is_active_slide )
                    {
                        offset_pos.x = start_pos.x - info.x;
                        offset_pos.y = start_pos.y - info.y;
                    }

                    eventPressMoveOut( id, info );
                }
                else
                {
                    is_active_slide = false;
                    start_pos = Vector2.zero;
                    mTouchedInfoList[0].ResetState();
                }
            }
        }
        else
        {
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
                // A touch lost without a press clears the offset, while the release paths above
                // keep it.
                start_pos = Vector2.zero;
                offset_pos = Vector2.zero;
                mTouchedInfoList[0].ResetState();
            }
        }
    }

    /// <summary>
    /// Clears slide tracking and the single entry. mTouchedInfoList[0] is read without a count
    /// check, so this needs the entry registered by the constructor.
    /// </summary>
    public override void ResetState()
    {
        is_active_slide = false;
        start_pos = Vector2.zero;
        offset_pos = Vector2.zero;
        mTouchedInfoList[0].ResetState();
    }
}
}
