/*
 * On decide, forwards its serialized ButtonType to m_scene, which must be an ActiveSuikaScene.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveSuikaButton : ActiveButtonBase
	{
		[SerializeField] private ActiveSuikaScene.ButtonType m_type;

		protected override void CallbackDecide()
		{
			var scene = m_scene as ActiveSuikaScene;
			scene.OnClick(m_type);
		}
	}
}
