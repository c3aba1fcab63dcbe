namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Sub-text panel with in and out animations around a single text.
	/// </summary>
	public class CmnSubText : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		/// <summary> アニメレイアウト変数.</summary>
		private LanbeTix.Gfx.AbsoluteLayout	m_abs;

		/// <summary> 表示テキストコンポーネント.</summary>
		[UnityEngine.SerializeField] UnityEngine.UI.Text m_text;

		/// <summary>
		/// レイアウト初期化.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			// Enter, Leave and IsPlaying use m_abs unchecked, so this view must exist as an
			// AbsoluteLayout.
			m_abs = layout.FindViewByExId("root_subtext_subtext") as LanbeTix.Gfx.AbsoluteLayout;

			OnEnable();
			return true;
		}

		/// <summary>
		/// 起動時処理.
		/// </summary>
		void OnEnable()
		{
		}

		/// <summary>
		/// 開始.
		/// </summary>
		public void Enter()
		{
			m_abs.StartSiblingAnimIn();
			// IsOpen changes when the animation starts, not when it ends; use IsPlaying to wait
			// for it.
			IsOpen = true;
		}

		/// <summary>
		/// 終了.
		/// </summary>
		public void Leave()
		{
			m_abs.StartSiblingAnimOut();
			IsOpen = false;
		}

		/// <summary>
		/// 演出中かどうか.
		/// </summary>
		public bool IsPlaying { get { return m_abs.IsPlaying(); } }
		/// <summary>
		/// 開いているかどうか.
		/// </summary>
		public bool IsOpen { get; private set; }

		/// <summary>
		/// 表示テキスト設定.
		/// </summary>
		public void SetText(string text)
		{
			m_text.text = text;
		}
	}
}
