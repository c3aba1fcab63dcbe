/*
 * Drives a single animated button on the training result screen. The button waits for its decide
 * animation to finish, which shows as a change from `Off` to `OffIdle`, and then calls the
 * `TrnRetView` click method that matches its inspector-set `PartsType`. A part left as `Illegal`
 * or given no parent does nothing.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ボタンのパーツ.
	/// </summary>
	public class TrnRetViewBtnParts : AnimButtonBaseEx
	{
		//=======================================================
		#region SerializeField

		public enum PartsType
		{
			/// <summary>
			/// Zero value, so a part whose type was never set in the inspector is `Illegal` and
			/// `CallbackDecide` ignores it.
			/// </summary>
			Illegal,
			Exit,
			OK,
			Continue,
			Cure,
			Crystal,
		}

		/// <summary>タイプ.</summary>
		public PartsType partsType {
			get { return m_partsType; }
		}

		#endregion
		//=======================================================
		#region SerializeField

		/// <summary>タイプ.</summary>
		[UnityEngine.SerializeField] PartsType m_partsType;
		/// <summary>親.</summary>
		[UnityEngine.SerializeField] TrnRetView m_root;

		#endregion
		//=======================================================
		#region AnimButtonBaseEx

		/// <summary>
		/// 状態変更のアニメ関係コールバック.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the end of the decide animation triggers the click, so the action runs after
			// the press animation has played rather than on touch-down.
			if (preState == State.Off && nextState == State.OffIdle) {
				// 決定アニメ再生終了.
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時のアニメ終了コールバック.
		/// </summary>
		void CallbackDecide()
		{
			if (m_root == null) {
				return;
			}

			// `Illegal` has no case and falls through without calling anything.
			switch (m_partsType) {
				case PartsType.Exit: m_root.OnClick_Exit(); break; // 終了.
				case PartsType.OK: m_root.OnClick_OK(); break; // OK.
				case PartsType.Continue: m_root.OnClick_Continue(); break; // 続ける.
				case PartsType.Cure: m_root.OnClick_Cure(); break; // 治療.
				case PartsType.Crystal: m_root.OnClick_Crystal(); break; // 結晶.
			}
		}

		#endregion

	}
}
