/*
 * Switches the home screen between the normal home and a big event's home. It caches one UV rect
 * per GotoTex value, for the button art. UpdateButton hides the button unless a valid home big
 * event allows switching; otherwise it shows the button and picks its art. A completed press
 * checks switchability again when leaving the normal home, and shows an expiry popup if the event
 * can no longer be used; otherwise it changes the home setting and resets the scene's groups.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    public class CommonMenuEventChangeButton : AnimButtonBaseEx {
        private enum GotoTex {
            School,
            Sea,
            Dormitory,
        }
        /// <summary>
        /// Three, one per GotoTex value; m_rect is indexed by these values.
        /// </summary>
        private static readonly int TEX_NUM = Utility.EnumCount<GotoTex>();

        [SerializeField]
        RawImageEx[] m_images;

        UnityEngine.Rect[] m_rect;

        public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan ) {
            base.InitializeFromLayout( layout, uvMan );

            m_rect = new UnityEngine.Rect[TEX_NUM];
            for( int i = 0; i < TEX_NUM; i++ ) {
                // For i = 0 this reads "com_m_btn_area_01", so m_rect[0] corresponds to School,
                // m_rect[1] to Sea and m_rect[2] to Dormitory.
                TexUVData uvData = uvMan.GetUVData( string.Format( "com_m_btn_area_{0:d2}", i + 1 ) );
                m_rect[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
            }

            return true;
        }

        /// <summary>
        /// Returns true only if there is a valid home big event, its setting exists, the setting
        /// allows switching, and the event is open. bs stays null when no event is found.
        /// </summary>
        bool IsSwitchableHome( out NetEventData ed, out SchoolDatabase.BigEventSetting bs ) {
            SchoolDatabase sdb = Database.Instance.school;
            ed = sdb.GetValidHomeBigEventData();
            bs = null;
            bool isSwitchable = false;
            if( ed != null ) {
                bs = sdb.GetBigEventSetting( ed.eventID );
                isSwitchable = bs != null && bs.IsSwitchableHome && ed.IsOpen;
            }
            return isSwitchable;
        }

        public void UpdateButton() {
            SchoolDatabase sdb = Database.Instance.school;
            NetEventData ed;
            SchoolDatabase.BigEventSetting bs;
            bool isSwitchable = IsSwitchableHome( out ed, out bs );
            if( !isSwitchable ) {
                m_view.enabled = false;
                return;
            }
            m_view.enabled = true;

            int texId = 0;
            // Uses rect 0 while a big event home is current, and the event setting's changeButton
            // index while on the normal home (currentHomeBigEvent is 0). For example, a
            // changeButton of 2 picks the Dormitory rect.
            if( sdb.currentHomeBigEvent == 0 ) {
                texId = bs.changeButton;
            }
            // Every image in m_images gets the same rect.
            for( int i = 0; i < m_images.Length; i++ ) {
                m_images[i].uvRect = m_rect[texId];
            }
        }

        protected override void CallbackChangeState( State preState, State nextState ) {
            base.CallbackChangeState( preState, nextState );
            if( preState == State.Off && nextState == State.OffIdle ) {
                StartCoroutine( CoroutineOnClick() );
            }
        }

        IEnumerator CoroutineOnClick() {
            SchoolDatabase sdb = Database.Instance.school;
            NetEventData ed = null;
            // Only a switch away from the normal home is checked again, because the event may have
            // expired since UpdateButton ran. When switching back, ed stays null and null is
            // passed to ChangeHomeBigEventSetting.
            if( sdb.currentHomeBigEvent == 0 ) {
                SchoolDatabase.BigEventSetting bs;
                bool isSwitchable = IsSwitchableHome( out ed, out bs );
                if( !isSwitchable ) {
                    m_view.enabled = false;

                    PopupWindow popup = GameManager.Instance.systemPopup;
                    popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
                    popup.SetupButtonText( PopupWindow.ButtonTextType.OK );
                    popup.SetupText( null, LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage( "day", "big_event_expired" ) );
                    popup.Open();
                    // Waits until the popup closes, then ends without changing the setting.
                    while( popup.visible ) {
                        yield return null;
                    }
                    yield break;
                }
            }
            sdb.ChangeHomeBigEventSetting( ed );

            // Resets the scene's groups after the home setting changes.
            DyScene.Instance.ResetGroup( false );
            yield return null;
        }
    }
}
