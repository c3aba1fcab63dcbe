/*
 * Borrows a speech-bubble object from the scene's talk manager and adds it as a view while the
 * component is enabled. When disabled or destroyed, it removes the bubble and asks the manager to
 * salvage it.
 */
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// フキダシ用レイアウトクラス
	/// </summary>
	public class CommonMenuAddFukidashi : LayoutUGUIAddView
	{
        bool m_isInit;
		GameObject m_fukidashi;

        void OnEnable() {
            // Before layout initialization this does nothing; InitializeFromLayout sets the flag
            // and calls OnEnable directly to rent the first bubble.
            if( m_isInit ) {
                m_fukidashi = DyScene.Instance.TalkManager.RentalFukidachi();
                AddView(m_fukidashi);
            }
        }

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan ) {
            m_isInit = true;
            OnEnable();
            return true;
		}

		void OnDisable() {
            // The null check lets OnDestroy follow OnDisable without removing the bubble twice.
            if( m_fukidashi == null ) {
                return;
            }
            RemoveView(m_fukidashi, m_fukidashi.transform.parent.gameObject.activeInHierarchy );
            if( DyScene.Instance != null ) {
			    DyScene.Instance.TalkManager.RequestFukidashiSalvage();
            }
            m_fukidashi = null;
		}

        void OnDestroy() {
            OnDisable();
        }
	}
}
