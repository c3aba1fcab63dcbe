/*
 * On decide, forwards its serialized ButtonType to m_scene, which must be an ActiveMaidCafeScene.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveMaidCafeButton : ActiveButtonBase
	{
		[SerializeField] private ActiveMaidCafeScene.ButtonType m_type;

		protected override void CallbackDecide()
		{
			var scene = m_scene as ActiveMaidCafeScene;
			scene.OnClick(m_type);
		}
	}
}
