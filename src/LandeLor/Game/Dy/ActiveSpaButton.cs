/*
 * On decide, forwards its serialized ButtonType to m_scene, which must be an ActiveSpaButtonMain,
 * and exposes that type through GetButtonType.
 */
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveSpaButton : ActiveButtonBase
	{
		[UnityEngine.SerializeField] private ActiveSpaButtonMain.ButtonType m_type;

		protected override void CallbackDecide()
		{
			var scene = m_scene as ActiveSpaButtonMain;
			scene.OnClick(m_type);
		}

		public ActiveSpaButtonMain.ButtonType GetButtonType
		{
			get { return m_type; }
		}
	}
}
