namespace LandeLor.Game.Dy.Pvp {
	/// <summary>
	/// ゲームコマンドビューの各ボタンごとの制御を記述
	/// </summary>
	public class GameCommandViewBtnParts : AnimButtonBaseEx {
		[UnityEngine.SerializeField] private PartsType m_partsType;
		[UnityEngine.SerializeField] private GameCommandView m_root;

		public PartsType partsType { get { return m_partsType; } }


		/// <summary>
		/// ボタンのアニメーション変更時のコールバック
		/// </summary>
		/// <param name="preState">Pre state.</param>
		/// <param name="nextState">Next state.</param>
		protected override void CallbackChangeState(State preState, State nextState) {
			base.CallbackChangeState(preState, nextState);

			// A command is sent only on the Off to OffIdle transition, so other state changes
			// never trigger one.
			if( preState == State.Off && nextState == State.OffIdle ) {
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時の処理
		/// </summary>
		private void CallbackDecide() {
			if( m_root == null ) {
				return;
			}

			// ボタンの命令タイプに大して、どのコールバックを呼び出すか
			switch( m_partsType ) {
				// 突っ込む
			case PartsType.Assault:
				// Command index is the enum value minus one: Assault 0 through Intercept 3.
				m_root.onClick_Command( 0 );
				break;
				// 右折させる
			case PartsType.RightTurn:
				m_root.onClick_Command( 1 );
				break;
				// 左折させる
			case PartsType.LeftTurn:
				m_root.onClick_Command( 2 );
				break;
				// 迎撃させる
			case PartsType.Intercept:
				m_root.onClick_Command( 3 );
				break;
			}
		}

		/// <summary>
		/// ボタンの種類
		/// </summary>
		public enum PartsType {
			/// <summary>
			/// Illegal is 0, the value of an unset serialized field, and has no case, so it sends
			/// no command.
			/// </summary>
			Illegal,
			Assault,	// 突撃
			RightTurn,	// 右へ回転
			LeftTurn,	// 左へ回転
			Intercept,	// 迎撃
		}
	}
}
