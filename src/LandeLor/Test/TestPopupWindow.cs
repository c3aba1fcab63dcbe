/*
 * Test scene for a PopupWindow. Start creates one popup under the serialized canvas and wires its
 * click, close-check and closed callbacks, and OnGUI draws a panel for editing the title, body,
 * window type, button type and two button labels. None of these settings reach the popup until
 * Open is pressed, which pushes them all in and opens it. Close closes it, and a label shows its
 * visible flag. The callbacks do nothing except DoClose, which always returns true.
 */
using System;
using UnityEngine;
using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Core;

namespace LandeLor.Test
{
    public class TestPopupWindow : MainSceneBase
    {
        [SerializeField]
        private Canvas canvas;

        private string mTextTitle;
        private string mTextBody;
        private PopupWindow.WindowType mWindowType;
        private PopupWindow.ButtonType mButtonType;
        private PopupWindow.ButtonTextType[] mButtonTextType;

        private PopupWindow mPopup;

        private void Start()
        {
            mTextTitle = "タイトル";
            mTextBody = "本文";

            mPopup = GameManager.Instance.CreatePopupWindow ( canvas.transform as RectTransform );
            mWindowType = PopupWindow.WindowType.TitleBody;
            mButtonType = PopupWindow.ButtonType.Single;
            // Two label slots, one per button; they start as Yes and No and are changed by the
            // loop in OnGUI.
            mButtonTextType = new PopupWindow.ButtonTextType[2];
            mButtonTextType[0] = PopupWindow.ButtonTextType.Yes;
            mButtonTextType[1] = PopupWindow.ButtonTextType.No;

            mPopup.onClick = OnClick;
            mPopup.onClosed = OnClosed;
            mPopup.doClose = DoClose;
        }

        private void OnGUI()
        {
            mTextTitle = GUI.TextArea ( GUIUtil.PercentageRect ( 0, 0, 50, 10 ), mTextTitle );
            mTextBody = GUI.TextArea ( GUIUtil.PercentageRect ( 50, 0, 50, 10 ), mTextBody );

            if ( GUI.Button ( GUIUtil.PercentageRect ( 0, 10, 20, 10 ), "WindowType\n" + mWindowType ) )
            {
                // Each type button advances its enum by one and wraps to 0 at the member count, so
                // with three members the order is 0, 1, 2, 0.
                int type = ( int ) mWindowType;
                ++type;
                if ( Utility.EnumCount< PopupWindow.WindowType >() <= type )
                {
                    type = 0;
                }
                mWindowType = ( PopupWindow.WindowType ) type;
            }
            if ( GUI.Button ( GUIUtil.PercentageRect ( 20, 10, 20, 10 ), "ButtonType\n" + mButtonType ) )
            {
                int type = ( int ) mButtonType;
                ++type;
                if ( Utility.EnumCount< PopupWindow.ButtonType >() <= type )
                {
                    type = 0;
                }
                mButtonType = ( PopupWindow.ButtonType ) type;
            }
            for ( int i = 0; i < 2; ++i )
            {
                // The buttons for slots 0 and 1 are stacked one row apart and labelled "1:" and
                // "2:" followed by the current value.
                if ( GUI.Button ( GUIUtil.PercentageRect ( 80, 10 + i * 10, 20, 10 ), string.Format ( "{0:D}:", i + 1 ) + mButtonTextType[ i ] ) )
                {
                    int type = ( int ) mButtonTextType[ i ];
                    ++type;
                    if ( Utility.EnumCount< PopupWindow.ButtonTextType >() <= type )
                    {
                        type = 0;
                    }
                    mButtonTextType[ i ] = ( PopupWindow.ButtonTextType ) type;
                }

            }

            if ( GUI.Button ( GUIUtil.PercentageRect ( 0, 30, 20, 10 ), "Open" ) )
            {
                // The current settings are applied in this order just before Open; later edits
                // leave a shown window unchanged until Open is pressed again.
                mPopup.SetupText ( mTextTitle, mTextBody );
                mPopup.SetupWindowStyle ( mWindowType, mButtonType );
                mPopup.SetupButtonText ( mButtonTextType [ 0 ], mButtonTextType [ 1 ] );
                mPopup.Open ();
            }
            if ( GUI.Button ( GUIUtil.PercentageRect ( 0, 40, 20, 10 ), "Close" ) )
            {
                mPopup.Close ();
            }
            GUI.Label ( GUIUtil.PercentageRect ( 0, 70, 30, 5 ), "visible : " + mPopup.visible );
        }

        private void OnClick( int index )
        {
        }

        private bool DoClose()
        {
            return true;
        }
        private void OnClosed()
        {
        }
    }
}
