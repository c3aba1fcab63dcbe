/*
 * Drives the status view's arrow and close buttons: when a button's state moves from Off to
 * OffIdle, it forwards the press to the view, which either moves one page or closes. The part type
 * is set in the inspector and is also read by the view, which hides the arrows when only one page
 * exists.
 */
namespace LandeLor.Game.Dy
{
	public class CmnCharaStatusWindowViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Left,
			Right,
			Close,
		}

		/// <summary>
		/// パーツ種別
		/// </summary>
		[UnityEngine.SerializeField]
		PartsType m_partsType = PartsType.Illegal;

		/// <summary>
		/// ルート
		/// </summary>
		[UnityEngine.SerializeField]
		CmnCharaStatusWindowView m_root = null;

		/// <summary>
		/// パーツ種別
		/// </summary>
		public PartsType partsType { get { return m_partsType; } }

		/// <summary>
		/// ステートが変更される前に呼び出されるUpdate
		/// </summary>
		/// <param name="preState">変更前のステート</param>
		/// <param name="nextState">変更後のステート</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			if ((preState == State.Off) && (nextState == State.OffIdle))
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定
		/// </summary>
		void CallbackDecide()
		{
			// Without a view reference the press is ignored, and the Illegal type matches no case.
			if (m_root == null) { return; }

			switch (m_partsType)
			{
			case PartsType.Left:
                m_root.OnClick_Switch(-1);
				break;

			case PartsType.Right:
                m_root.OnClick_Switch(1);
				break;

			case PartsType.Close:
				m_root.OnClick_Close();
				break;
			}
		}
	}
}
