/*
 * Button part for the album list view that calls OnClick_Close on its AlbmLstView when a Close
 * button moves from Off to OffIdle. Sort buttons do nothing here, and Co_Setup of the view hides
 * them.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 制服図鑑アルバムボタン
	/// </summary>
	public class AlbmLstViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,	// 不正

			Close,
			Sort,
		}

		[SerializeField]
		private PartsType					m_partsType;
		[SerializeField]
		private AlbmLstView					m_root;


		public PartsType partsType { get { return m_partsType; } }

		/// <summary>
		/// 状態遷移のコールバック
		/// </summary>
		/// <param name="preState"></param>
		/// <param name="nextState"></param>
		protected override void		CallbackChangeState( State preState, State nextState )
		{
			base.CallbackChangeState( preState, nextState );
			// Only a direct Off to OffIdle change counts as a decision.
			if( preState == State.Off && nextState == State.OffIdle ) {
				CallbackDecide();
			}
		}

		private void			CallbackDecide()
		{
			if( m_root == null ) {
				return;
			}

			switch( m_partsType ) {
				case PartsType.Close:		m_root.OnClick_Close();	break;
				case PartsType.Sort:		break;
			}
		}
	}
}
