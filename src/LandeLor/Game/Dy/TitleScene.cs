using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プリンセスタイトル.
	/// </summary>
	public class PrincessTitle : LayoutUGUIScriptBase
	{
		/// <summary> ルート. </summary>
		private AbsoluteLayout m_abs = null;

		/// <summary> 話数. </summary>
		[SerializeField] private NumberBase m_episode = null;
		/// <summary> パート. </summary>
		[SerializeField] private NumberBase m_part = null;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout l, TexUVListManager uvMan)
		{
			// ルート.
			m_abs = l.FindViewByExId("root_1_title_title") as AbsoluteLayout;

			// Returns true even when the root lookup fails; m_abs must be found before Init,
			// Enter, Leave or IsPlaying is called.
			return true;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Init()
		{
			m_abs.StartAllAnimDefault();
		}

		/// <summary>
		/// 数値を設定.
		/// </summary>
		public void SetNumber(int episode, int part)
		{
			// Values are passed straight through, with no range checks here.
			m_episode.SetNumber(episode);
			m_part.SetNumber(part);
		}

		/// <summary>
		/// ビューを入場.
		/// </summary>
		public void Enter()
		{
			m_abs.StartSiblingAnimIn();
		}

		/// <summary>
		/// ビューを退場.
		/// </summary>
		public void Leave()
		{
			m_abs.StartSiblingAnimOut();
		}

		/// <summary>
		/// 演出中か.
		/// </summary>
		public bool IsPlaying { get { return m_abs.IsPlaying(); } }
	}

	/// <summary>
	/// ストリータイトル.
	/// </summary>
	public class StoryTitle : LayoutUGUIScriptBase
	{
		/// <summary> ルート. </summary>
		private AbsoluteLayout m_abs = null;

		/// <summary> テキスト. </summary>
		[SerializeField] private UnityEngine.UI.Text m_text = null;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout l, TexUVListManager uvMan)
		{
			// ルート.
			m_abs = l.FindViewByExId("root_1_title_txt") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Init()
		{
			// Starts every animation under the root in its default state.
			m_abs.StartAllAnimDefault();
		}

		/// <summary>
		/// 字幕を設定.
		/// </summary>
		public void SetTitle( string title )
		{
			// Replaces the whole text; a null title is passed to the Text component unchanged.
			m_text.text = title;
		}


		/// <summary>
		/// ビューを入場.
		/// </summary>
		public void Enter()
		{
			m_abs.StartSiblingAnimIn();
		}

		/// <summary>
		/// ビューを退場.
		/// </summary>
		public void Leave()
		{
			m_abs.StartSiblingAnimOut();
		}

		/// <summary>
		/// 演出中か.
		/// </summary>
		public bool IsPlaying { get { return m_abs.IsPlaying(); } }
	}
}
