/*
 * Turns a finished press of a PVP button into a call on the play screen. The base animated button
 * reports each state change, and the move from Off to OffIdle counts as the decision that runs
 * this button's configured action.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// PVP ボタンみなパーツ
	/// </summary>
	public class GameViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Retire,
		}
		[SerializeField]
		private PartsType m_partsType;

		[SerializeField]
		private GameView m_root;	//< プレイ画面プレハブ

		public PartsType partsType{ get { return m_partsType; } }

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			if( preState == State.Off && nextState == State.OffIdle ) CallbackDecide();
		}
		private void CallbackDecide()
		{
			// With no play screen assigned, the press is ignored.
			if( m_root == null ) return;

			switch( m_partsType )
			{
			case PartsType.Retire:
				m_root.onClick_Retire();	// <= プレイ画面側に処理を移譲
				break;
			}
		}
	}

} // namespace LandeLor.Game.Dy.Pvp
