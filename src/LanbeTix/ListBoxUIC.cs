/*
 * Drives a radio-style list of buttons spread over several layouts, where at most one item is
 * selected. The selection is tracked by index in select_list_no, with -1 for none, and its
 * ImageButton is kept in the pressed look. AddListItem appends to layout_list and active_list and
 * registers the id through SetTouchedInfo, and updateTouchInfo reads all three lists with one
 * index, judging each entry on its own. A release on an active item that differs from the current
 * selection stores the new index and calls EventListSelect, which calls PlaySound and then the
 * registered callback. After each update, unless another item is in the hand, the selected item's
 * image is put back in the pressed look.
 */
namespace LanbeTix {
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix.Gfx;
using DebugEx = LanbeTix.Utility.DebugEx;

using LBUtil = LanbeTix.LBGUI.LBUtil;

/** Radiobutton付きのボタンで、複数の並びに対応 */
public class ListBoxUIC : LanbeTix.BaseUIC
{
	/** リスト選択用のコールバック */
	public delegate void CallEventer( int index );

	/** リスト選択時のコールバック */
	protected CallEventer list_select_event = null;

	/** 選択中のリストの番号 */
	private int select_list_no = -1;

	/** 対象のレイアウトリスト */
	protected List<LanbeTix.Gfx.Layout> layout_list = new List<LanbeTix.Gfx.Layout>();

	/** アクティブかどうかのリスト */
	protected List<bool> active_list = new List<bool>();


	//---------------------------------------------------
	// [G/Setter]
	//---------------------------------------------------

    public int ListCount
    {
        get{ return layout_list.Count; }
    }

	/// <summary>
	/// There is no range check here. updateTouchInfo and ResetState use the value directly as an
	/// index into layout_list and mTouchedInfoList, so it must be -1 or below ListCount.
	/// </summary>
	public int SelectListNo
	{
		get{ return select_list_no; }
		set{ select_list_no = value;}
	}

	/// <summary>
	/// Write-only. The callback receives the newly selected index, and assigning null turns
	/// notification off because EventListSelect checks for null.
	/// </summary>
	public CallEventer ListSelectEventCall
	{
		set{ list_select_event = value;}
	}


    //---------------------------------------------------
    // [Public Function]
    //---------------------------------------------------

	/** アクティブにセット */
	public void SetActiveNo( int no )
	{
		// Indices at or past active_list.Count are ignored. A negative index is not checked here,
		// and the List indexer throws on it.
		if( no < active_list.Count ){
			active_list[no] = true;
		}
	}

	/** インアクティブにセット */
	public void SetInActiveNo( int no )
	{
		// Inactive items never count as the touched button in updateTouchInfo, so they cannot be
		// pressed into TouchIn or selected. The bounds rule is the same as in SetActiveNo.
		if( no < active_list.Count ){
			active_list[no] = false;
		}
	}

	/** リストアイテムの追加 */
	public void AddListItem( LanbeTix.Gfx.Layout layout, string id )
	{
		// The three lists grow together, and each new item starts active. updateTouchInfo indexes
		// layout_list, active_list and mTouchedInfoList with the same i.
		layout_list.Add( layout );
		active_list.Add( true );

        SetTouchedInfo( id );
	}


	//---------------------------------------------------
	// [Protected and Private Function]
	//---------------------------------------------------

	/** リストの選択通知 */
	public void EventListSelect( int index )
    {
        // SE
        PlaySound();

        // The callback gets select_list_no. In updateTouchInfo that field is assigned just before
        // this call, so both carry the same index.
        if( list_select_event != null ) {
            list_select_event( select_list_no );
        }
    }

    /** タッチ状態を判定する */
    public override void updateTouchInfo( bool touch, TouchInfo info, LanbeTix.Gfx.Layout root_lay, string id )
    {
        // Always true, so the comparison below needs active_list[i] to be true. An inactive item
        // falls into the same branches as a button that was not touched.
        bool is_active = true;

        if( !m_is_enable )
        {
            for( int i=0; i<mTouchedInfoList.Count; ++i )
            {
                mTouchedInfoList[i].last_state = mTouchedInfoList[i].state;
                mTouchedInfoList[i].ResetState();
            }

            return;
        }

        // Holds the last item pressed, dragged on or released inside during this call, or stays
        // -1. The step after the loop uses it to choose which image shows as pressed.
        int tmp_no = -1;

        for( int i=0; i<mTouchedInfoList.Count; ++i )
        {
            mTouchedInfoList[i].last_state = mTouchedInfoList[i].state;

            if( touch == true )
            {
                bool is_same_btn = 
                    (id.CompareTo( mTouchedInfoList[i].id ) == 0)
                    && (root_lay == layout_list[i])
                    && (active_list[i] == is_active);

                // Each entry is judged alone. The touched item becomes TouchIn, while every other
                // item becomes TouchOut and raises eventTouchOut. With four items, a tap on one
                // fires eventTouchIn once and eventTouchOut three times.
                if( info.state == TouchState.BEGAN )
                {
                    if( is_same_btn )
                    {
                        mTouchedInfoList[i].state = eTouchState.TouchIn;
                        mTouchedInfoList[i].is_touch = true;

                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;
                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.touch );
                        }

                        tmp_no = i;
                        eventTouchIn( id, info );
                    }
                    else
                    {
                        mTouchedInfoList[i].state = eTouchState.TouchOut;
                        mTouchedInfoList[i].is_touch = false;

                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;
                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        eventTouchOut( id, info );
                    }
                }
                else if( info.state == TouchState.ENDED && is_same_btn )
                {
                    // Selection happens only on a release inside the pressed item, and only when
                    // it changes, so releasing on the item already selected raises nothing. This
                    // path does not raise eventTouchReleaseIn.
                    if( mTouchedInfoList[i].is_touch )
                    {
                        mTouchedInfoList[i].state = eTouchState.ReleaseIn;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        tmp_no = i;
                        if( select_list_no != tmp_no )
                        {
                            select_list_no = tmp_no;
                            EventListSelect(tmp_no);
                        }
                    }
                    else
                    {
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        mTouchedInfoList[i].ResetState();
                    }
                }
                else if( info.state == TouchState.ENDED )
                {
                    // A press that ends outside its item becomes ReleaseOut and leaves the
                    // selection unchanged.
                    if( mTouchedInfoList[i].is_touch )
                    {
                        mTouchedInfoList[i].state = eTouchState.ReleaseOut;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        eventTouchReleaseOut( id, info );
                    }
                    else
                    {
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        mTouchedInfoList[i].ResetState();
                    }
                }
                else if( info.state == TouchState.MOVED && is_same_btn )
                {
                    if( mTouchedInfoList[i].is_touch )
                    {
                        mTouchedInfoList[i].state = eTouchState.PressIn;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;
                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.touch );
                        }

                        // Keeping tmp_no while dragging within the pressed item makes the step
                        // after the loop keep showing that item pressed.
                        tmp_no = i;
                        eventPressMove( id, info );
                    }
                    else
                    {
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        mTouchedInfoList[i].ResetState();
                    }
                }
                else if( info.state == TouchState.MOVED )
                {
                    if( mTouchedInfoList[i].is_touch )
                    {
                        mTouchedInfoList[i].state = eTouchState.PressOut;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        eventPressMoveOut( id, info );
                    }
                    else
                    {
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        mTouchedInfoList[i].ResetState();
                    }
                }
            }
            else
            {
                // On touch loss, each entry is finished according to its previous state. The
                // selection does not change here.
                if( mTouchedInfoList[i].state == eTouchState.TouchIn ||
                    mTouchedInfoList[i].state == eTouchState.PressIn )
                {
                    mTouchedInfoList[i].state = eTouchState.ReleaseIn;
                    ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                    if( imgbtn != null ){
                        imgbtn.SetState( ImageButton.State.untouch );
                    }

                    eventTouchReleaseIn( id, info );
                }
                else if( mTouchedInfoList[i].state == eTouchState.PressOut )
                {
                    mTouchedInfoList[i].state = eTouchState.ReleaseOut;
                    ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                    if( imgbtn != null ){
                        imgbtn.SetState( ImageButton.State.untouch );
                    }

                    eventTouchReleaseOut( id, info );
                }
                else
                {
                    ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                    if( imgbtn != null ){
                        imgbtn.SetState( ImageButton.State.untouch );
                    }

                    mTouchedInfoList[i].ResetState();
                }
            }
        }

        // Before any selection there is no image to restore, so the images stay as the loop set
        // them.
        if( select_list_no == -1 || layout_list.Count <= 0 ){
            return;
        }

        // 押したList番号と今のリストが違うか
        if( tmp_no != -1 && tmp_no != select_list_no )
        {
            // A different item is in the hand, so it is shown pressed and the current selection
            // unpressed. Example: with item 1 selected, pressing item 3 lights 3 and clears 1.
            ImageButton tmp_imgbtn = layout_list[tmp_no].FindViewById( mTouchedInfoList[tmp_no].id ) as ImageButton;
            if( tmp_imgbtn != null ){
                tmp_imgbtn.SetState( ImageButton.State.touch );
            }

            if( select_list_no != -1 )
            {
                ImageButton imgbtn = layout_list[select_list_no].FindViewById( mTouchedInfoList[select_list_no].id ) as ImageButton;
                if( imgbtn != null ){
                    imgbtn.SetState( ImageButton.State.untouch );
                }
            }
        }
        else
        {
            // Otherwise the loop may have just set the selected item to untouch, so its pressed
            // look is put back here. Example: releasing on item 3 sets both select_list_no and
            // tmp_no to 3, and this branch lights item 3.
            ImageButton tmp_imgbtn = layout_list[select_list_no].FindViewById( mTouchedInfoList[select_list_no].id ) as ImageButton;
            if( tmp_imgbtn != null ){
                tmp_imgbtn.SetState( ImageButton.State.touch );
            }
        }
    }

    // 外部からリセット
    public override void ResetState()
    {
        // Clears every touch state but keeps the selection. With an item selected, it is shown
        // pressed and every other item unpressed; with none selected, the images are left as they
        // are.
        for( int i=0; i<mTouchedInfoList.Count; ++i )
        {
            mTouchedInfoList[i].last_state = mTouchedInfoList[i].state;
            mTouchedInfoList[i].ResetState();

            if( select_list_no == -1 ){
                continue;
            }

            if( select_list_no != i )
            {
                ImageButton tmp_imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;
                if( tmp_imgbtn != null ){
                    tmp_imgbtn.SetState( ImageButton.State.untouch );
                }
            }
            else
            {
                ImageButton tmp_imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;
                if( tmp_imgbtn != null ){
                    tmp_imgbtn.SetState( ImageButton.State.touch );
                }
            }
        }
    }
}
}
