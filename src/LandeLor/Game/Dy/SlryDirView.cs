using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 給与ディレクション用の表示.
	/// </summary>
	public class SlryDirView : UIObject
	{
		/// <summary>
		/// デモ動作中.
		/// </summary>
		bool m_isExecuteDemo;

		// ----------------------------------------------
		// property methods

		/// <summary>
		/// デモ動作中.
		/// </summary>
		public bool isPlayingDemo
		{
			get
			{
				return m_isExecuteDemo;
			}
		}

		// ----------------------------------------------
		// method

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="layout">Layout.</param>
		/// <param name="uvMan">Uv man.</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_mov_mov_txt") as AbsoluteLayout;
	
			return true;
		}

		/// <summary>
		/// メニュー開始時の挙動.
		/// </summary>
		/// <returns>The restart.</returns>
		public override IEnumerator Co_Restart()
		{
			// Nothing is loaded, so the refresh count returns to its previous value straight away.
			AddRefreshCount();

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// メニュー終了時の挙動.
		/// </summary>
		/// <returns>The clear.</returns>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// デモ開始.
		/// </summary>
		public void BeginDemo()
		{
			// Co_BeginDemo sets the playing flag before its first yield, so isPlayingDemo is
			// already true when this returns.
			StartCoroutine( Co_BeginDemo() );
		}

		/// <summary>
		/// デモ終了.
		/// </summary>
		public void EndDemo()
		{
			StartCoroutine( Co_EndDemo() );
		}

		// ----------------------------------------------
		// demo

		/// <summary>
		/// デモ再生.
		/// </summary>
		/// <returns>The execute demo.</returns>
		IEnumerator Co_BeginDemo()
		{
			m_isExecuteDemo = true;

			// This requires the animation node found in InitializeFromLayout.
			m_animInOutAbs.StartSiblingAnimGoStop( "go_in", "st_in" );
			
			while ( m_animInOutAbs.IsPlaying() )
			{
				yield return null;
			}

			// The loop animation keeps running. The demo counts as finished one second after the
			// loop starts.
			m_animInOutAbs.StartSiblingAnimLoop( "go_lo", "st_lo" );
			yield return new WaitForSeconds( 1.0f );

			m_isExecuteDemo = false;
		}

		/// <summary>
		/// デモ終了.
		/// </summary>
		/// <returns>The execute demo.</returns>
		IEnumerator Co_EndDemo()
		{
			// Begin and end share this one flag.
			m_isExecuteDemo = true;

			m_animInOutAbs.StartSiblingAnimGoStop( "go_en", "st_en" );
			
			while ( m_animInOutAbs.IsPlaying() )
			{
				yield return null;
			}

			m_isExecuteDemo = false;
		}
	}
}
