/*
 * Links several buttons, each in its own Layout, so that they behave as one: touching any of them
 * shows every linked ImageButton pressed and moves every touch entry together. AddListItem appends
 * a layout and registers the id through SetTouchedInfo, and updateTouchInfo then walks layout_list
 * and mTouchedInfoList with one shared index. Each update first works out whether the touched id
 * and root layout belong to a linked entry. It then applies the touch phase to all entries and
 * raises the base event methods.
 */
namespace LanbeTix {
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix.Gfx;
using DebugEx = LanbeTix.Utility.DebugEx;

/** 複数のレイアウトのボタンを連動させる */
public class LinkButtonUIC : LanbeTix.BaseUIC
{
	/** 対象のレイアウトリスト */
	protected List<LanbeTix.Gfx.Layout> layout_list = new List<LanbeTix.Gfx.Layout>();

    //---------------------------------------------------
    // [Public Function]
    //---------------------------------------------------

	/** リストアイテムの追加 */
	public void AddListItem( LanbeTix.Gfx.Layout layout, string id )
	{
		// Position matters: updateTouchInfo reads layout_list[i] together with
		// mTouchedInfoList[i]. Each layout must therefore be added with its id in the same call
		// and in the same order.
		layout_list.Add( layout );

        SetTouchedInfo( id );
	}


	//---------------------------------------------------
	// [Protected and Private Function]
	//---------------------------------------------------

    /** タッチ状態を判定する */
    public override void updateTouchInfo( bool touch, TouchInfo info, LanbeTix.Gfx.Layout root_lay, string id )
    {
        // While disabled, every entry's state is copied to last_state and then reset. No
        // ImageButton image is changed and no event is raised, so a press in progress is simply
        // dropped.
        if( !m_is_enable )
        {
            for( int i=0; i<mTouchedInfoList.Count; ++i )
            {
                mTouchedInfoList[i].last_state = mTouchedInfoList[i].state;
                mTouchedInfoList[i].ResetState();
            }

            return;
        }

        // is_same_btn ends true only when some entry has both the same id and the same root
        // layout. The loop stops at the first such entry, and with no match or an empty list it
        // stays false. A null id throws from CompareTo as soon as there is an entry to compare.
        bool is_same_btn = false;
        for( int i=0; i<mTouchedInfoList.Count; ++i )
        {
            mTouchedInfoList[i].last_state = mTouchedInfoList[i].state;
            is_same_btn = 
                (id.CompareTo( mTouchedInfoList[i].id ) == 0)
                && (root_lay == layout_list[i]);

            if( is_same_btn ){
                break;
            }
        }

		if( touch == true )
		{		
            if( info.state == TouchState.BEGAN )
            {
                // A new touch is broadcast to the whole group. With a match, every linked entry
                // becomes TouchIn and shows the pressed image; otherwise every entry becomes
                // TouchOut. Either way the event fires once, not once per entry.
                if( is_same_btn )
                {
                    for( int i=0; i<mTouchedInfoList.Count; ++i )
                    {
                        mTouchedInfoList[i].state = eTouchState.TouchIn;
                        mTouchedInfoList[i].is_touch = true;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.touch );
                        }
                    }

                    eventTouchIn( id, info );
                }
                else
                {
                    for( int i=0; i<mTouchedInfoList.Count; ++i )
                    {
                        mTouchedInfoList[i].state = eTouchState.TouchOut;
                        mTouchedInfoList[i].is_touch = false;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }
                    }

                    eventTouchOut( id, info );
                }
            }
            else if( info.state == TouchState.ENDED && is_same_btn )
            {
                // On a release over a linked button, entries that were pressed become ReleaseIn
                // and the rest are reset, and all images return to untouch. eventTouchReleaseIn
                // fires once, and only if at least one entry was pressed.
                bool is_release_in = false;
                for( int i=0; i<mTouchedInfoList.Count; ++i )
                {
                    if( mTouchedInfoList[i].is_touch )
                    {
                        mTouchedInfoList[i].state = eTouchState.ReleaseIn;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.untouch );
                        }

                        is_release_in = true;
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

                if( is_release_in ){
                    eventTouchReleaseIn( id, info );
                }
            }
            else if( info.state == TouchState.ENDED )
            {
                // On a release elsewhere, each pressed entry becomes ReleaseOut and raises
                // eventTouchReleaseOut on its own. With three linked buttons pressed together, the
                // event fires three times.
                for( int i=0; i<mTouchedInfoList.Count; ++i )
                {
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
            }
            else if( info.state == TouchState.MOVED && is_same_btn )
            {
                // Dragging over a linked button keeps pressed entries in PressIn with the pressed
                // image and raises eventPressMove once per pressed entry. Unpressed entries are
                // reset.
                for( int i=0; i<mTouchedInfoList.Count; ++i )
                {
                    if( mTouchedInfoList[i].is_touch )
                    {
                        mTouchedInfoList[i].state = eTouchState.PressIn;
                        ImageButton imgbtn = layout_list[i].FindViewById( mTouchedInfoList[i].id ) as ImageButton;

                        if( imgbtn != null ){
                            imgbtn.SetState( ImageButton.State.touch );
                        }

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
            }
            else if( info.state == TouchState.MOVED )
            {
                // Dragging off the buttons shows every image as untouch. Pressed entries move to
                // PressOut, so a later release can be told apart as ReleaseOut.
                for( int i=0; i<mTouchedInfoList.Count; ++i )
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
		}
		else
		{
            // With touch false, each entry's prior state decides how it ends: TouchIn or PressIn
            // finish as ReleaseIn, PressOut as ReleaseOut, and any other state is reset. Events
            // fire once per qualifying entry.
            for( int i=0; i<mTouchedInfoList.Count; ++i )
            {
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
    }
}
}
