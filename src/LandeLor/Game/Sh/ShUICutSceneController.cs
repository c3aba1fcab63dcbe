/*
 * Shows one subtitle object at a time from m_CaptionTable. EnableCaption makes the chosen entry
 * current and visible, SetCaptionMessage writes text into it, and DisableCaption hides it again.
 * Awake starts with every entry hidden.
 */
using UnityEngine;

using LanbeTix;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// カットシーンでのUI含めた挙動を任せるクラス
	/// </summary>
	public class ShUICutSceneController : LanbeTix.SingletonBehaviour<ShUICutSceneController>
	{
		#region	inspector

		[SerializeField]
		ShUICutSceneCaption[]	m_CaptionTable;

		#endregion

		#region property

		ShUICutSceneCaption mCurrentCpation = null;
		#endregion

		#region public method

		protected override void Awake()
		{
			base.Awake();

			DisableAllCaption();
		}

		/// <summary>
		/// 字幕の表示をオン
		/// </summary>
		public void EnableCaption(int cap_id)
		{
			// cap_id must index m_CaptionTable; the previous current caption is not hidden here.
			mCurrentCpation	= m_CaptionTable[cap_id];
			mCurrentCpation.gameObject.SetActive( true );
		}

		/// <summary>
		/// 字幕を表示オフ
		/// </summary>
		public void DisableCaption()
		{
			if( null == mCurrentCpation )
			{
				return;
			}

			mCurrentCpation.gameObject.SetActive( false );
			mCurrentCpation	= null;
		}

		/// <summary>
		/// 字幕を全てオフ
		/// </summary>
		public void DisableAllCaption()
		{
			for( int i=0; i< m_CaptionTable.Length; i++ )
			{
				m_CaptionTable[i].gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// 字幕のテキストを設定
		/// </summary>
		/// <param name="msg"></param>
		public void SetCaptionMessage( string msg )
		{
			// A null message and a missing current caption both make this a no-op.
			if( null == msg )
			{
				return;
			}

			if( null == mCurrentCpation )
			{
				return;
			}

			mCurrentCpation.SetText( msg );
		}

		#endregion
	}

}
