/*
 * A button part of the enhancement result view that acts once its animation moves from Off to
 * OffIdle, choosing what to do by the part type set in the inspector. Only OK does anything,
 * forwarding to the root view's OnClick_OK; SkillDetail and TrainingDetail currently do nothing.
 */
using UnityEngine;
using LandeLor.Game;

namespace LandeLor.Game.Dy
{
	public class EnhRetViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			OK,
			SkillDetail,
			TrainingDetail,
		}
		
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		
		[SerializeField]
		private EnhRetView m_root = null;
		// ボタン状態遷移時コールバック
		protected override void CallbackChangeState( AnimButtonBaseEx.State preState
		                                           , AnimButtonBaseEx.State nextState )
		{
			base.CallbackChangeState( preState, nextState);
			if(preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				CallbackDecide();
				return;
			}
		}
		
		// 選択
		private void CallbackDecide()
		{
			// With no root view assigned, the press is ignored for every part type.
			if(m_root == null)
				return;
			
			// ボタンパターンで判断
			switch(m_partsType)
			{
			// OK
			case PartsType.OK:
				m_root.OnClick_OK();
				break;
			case PartsType.SkillDetail:
				break;
			case PartsType.TrainingDetail:
				break;
			}
		}
		
	}
}
