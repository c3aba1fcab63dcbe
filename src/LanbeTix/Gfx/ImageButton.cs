namespace LanbeTix.Gfx
{
	/// <summary>
	/// 押されている間は別の UV を表示する画像ボタン
	/// </summary>
	public class ImageButton : ImageView
	{
		/// <summary>
		/// ボタンの状態
		/// </summary>
		public enum State
		{
			/// <summary>押されていない</summary>
			untouch,
			/// <summary>押されている</summary>
			touch,
		}

		/// <summary>押されているときの UV の名前</summary>
		public string TouchUVName { get; set; }

		/// <summary>押されているときの UV (ない場合は通常の UV のまま)</summary>
		public TexUVData TouchUVData { get; set; }

		/// <summary>今の状態</summary>
		public State CurrentState { get; private set; }

		public override TexUVData CurrentUVData
		{
			get
			{
				if (CurrentState == State.touch && TouchUVData != null) {
					return TouchUVData;
				}
				return UVData;
			}
		}

		/// <summary>
		/// 状態の変更 (表示する UV が切り替わる)
		/// </summary>
		public void SetState(State state)
		{
			CurrentState = state;
			ApplyToUGUI();
		}
	}
}
