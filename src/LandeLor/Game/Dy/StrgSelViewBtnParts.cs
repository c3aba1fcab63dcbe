/*
 * Serves as one button on the strategy selection view: an Off to OffIdle state change counts as a
 * press, and CallbackDecide then calls the StrgSelView handler that matches the serialized
 * PartsType.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using LandeLor.Game.Common;
	using LanbeTix;

	public class StrgSelViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			//. 育成.
			Formation,
			//. 強化.
			EnhanceWeapon,
			//. 衣装変更.
			EnhanceCostume,
		}

		[SerializeField]
		PartsType m_partsType;

		[SerializeField]
		StrgSelView m_root;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			// The base handler runs before the press is detected.
			base.CallbackChangeState(preState, nextState);

			//. 押して離した時にOffIdleに遷移するので、Off→OffIdleを検知したら、ボタンを押したと判定する.
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			// A missing root, or the Illegal part type, makes the press do nothing.
			if(m_root == null)
			{
				return;
			}

			switch(m_partsType)
			{
				//. 育成
				case PartsType.Formation:
					m_root.OnClick_Formation();
					break;
				//. 強化
				case PartsType.EnhanceWeapon:
					m_root.OnClick_EnhanceWeapon();
					break;
				//. 衣装変更
				case PartsType.EnhanceCostume:
					m_root.OnClick_EnhanceCostume();
					break;
				default:
					break;
			}
		}

	}
}
