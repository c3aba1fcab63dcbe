/*
 * Turns a completed tap on an area item button into a call on its owning StgSelAreaItem. The
 * serialized part type chooses between area selection and reward display.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>エリアボタンパーツ</summary>
	public class StgSelAreaItemBtnParts : AnimButtonBaseEx
	{

		/// <summary>パーツの種類</summary>
		public enum PartsType
		{
			/// <summary>不正</summary>
			Illegal = 0,

			/// <summary>選択</summary>
			Select = 1,

			/// <summary>報酬確認</summary>
			Reward = 2,
		}

		/// <summary>パーツの種類</summary>
		[UnityEngine.SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		/// <summary>ルート</summary>
		[UnityEngine.SerializeField]
		private StgSelAreaItem m_root = null;

		/// <summary>状態変更直後に呼ばれる関数</summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// Only the change from Off to OffIdle counts as a tap; all other state changes are
			// ignored.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				this.CallbackDecide();
			}
		}

		/// <summary>タップ時処理</summary>
		void CallbackDecide()
		{
			// An unassigned root or an Illegal part type makes the tap do nothing.
			if (null == m_root)
			{
				return;
			}
			switch (m_partsType)
			{
				case PartsType.Select:
					m_root.OnClick_Area();
					break;
				case PartsType.Reward:
					m_root.OnClick_Reward();
					break;
			}
		}
	}
}
