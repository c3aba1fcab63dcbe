using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プレゼント受取履歴ウィンドウのボタン一つ分のパーツ
	/// </summary>
	public class PrsntHstryWndwViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// 種別
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// 無効値
			/// </summary>
			Illegal = 0,
			/// <summary>
			/// クローズ
			/// </summary>
			Close,
		}

		/// <summary>
		/// [Inspector] 種別
		/// </summary>
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		/// <summary>
		/// [Inspector] 所属するルート
		/// </summary>
		[SerializeField]
		private PrsntHstryWndwView m_root = null;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			if ((preState == State.Off) && (nextState == State.OffIdle))
			{
				this.CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (m_root == null) return;

			switch (m_partsType)
			{
				case PartsType.Close:
					{
						m_root.OnClick_Close();
						break;
					}
			}
		}
	}
}
