/*
 * Displays an integer in a replaceable text font, capped at a configured maximum, and shows a
 * plus-style mark when the value goes over the cap. Co_Restart and Co_Clear run the rebuild or
 * teardown of both child text fonts one after the other, between AddRefreshCount and
 * SubRefreshCount. After the plus text is rebuilt, its character is set from the font asset's
 * "max" extended character. SetNumber clamps the value and turns the mark on or off.
 */
using UnityEngine;
using System.Collections;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 文字数とフォントを制限するテキスト数値フォント
	/// </summary>
	public class LimitedTextFontNumber : UIObject
	{
		#region 定数・列挙型
		#endregion

		#region クラス定義
		#endregion

		#region メンバ変数

		/// <summary>対象のTextFont</summary>
		[SerializeField] ReplaceTextFont	m_rpTxtNumber	= null;
		/// <summary>
		/// Text that shows the over-maximum mark; SetNumber only enables or disables it.
		/// </summary>
		[SerializeField] ReplaceTextFont	m_rpTxtPlus		= null;
		[SerializeField] int m_maxDigit		= -1;
		/// <summary>
		/// Zero or a negative value turns off the cap in SetNumber.
		/// </summary>
		[SerializeField] int m_maxNumber	= -1;

		/// <summary>親レイアウトとの紐付け情報</summary>
		private ViewBase m_view		= null;
		#endregion

		#region メンバ関数

		/// <summary>
		/// 再描画処理
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// 再構築中
			AddRefreshCount();

			// 構築
			if( null != m_rpTxtNumber )
			{
				yield return layoutRuntime.StartCoroutine( m_rpTxtNumber.Co_Restart() );
			}

			// 構築
			if( null != m_rpTxtPlus )
			{
				yield return layoutRuntime.StartCoroutine( m_rpTxtPlus.Co_Restart() );

				// "+"文字表示処理 
				int ptCharMax = LandeLor.Game.Common.UGuiImgFontAssetManager.GetExtCharaInfo( "max" ).ExtCharaNo;
				// The extended character number is cast to a char, so the text holds exactly that
				// one glyph.
				m_rpTxtPlus.uiText.text = ( (char)ptCharMax ).ToString() ;
			}

			// 構築された
			SubRefreshCount();
		}

		/// <summary>
		/// 破棄処理
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// 破棄中
			AddRefreshCount();

			// 破棄
			if( null != m_rpTxtNumber )
			{
				yield return layoutRuntime.StartCoroutine( m_rpTxtNumber.Co_Clear() );
			}

			// 破棄
			if( null != m_rpTxtPlus )
			{
				yield return layoutRuntime.StartCoroutine( m_rpTxtPlus.Co_Clear() );
			}

			// 破棄された
			SubRefreshCount();
		}

		/// <summary>
		/// 表示状態を取得、設定する
		/// </summary>
		public bool isVisible
		{
			get{ return m_view != null ? m_view.enabled : false; }
			set
			{
				if ( m_view != null )
				{
					m_view.enabled = value;
				}
			}
		}

		/// <summary>
		/// 表示する数値をセットする
		/// </summary>
		public void SetNumber( int _value )
		{
			bool isPlusPrint = false;
			// For example, with a maximum of 99, a value of 150 shows "99" with the mark, while 99
			// shows "99" without it.
			if( 0 < m_maxNumber && m_maxNumber < _value )
			{
				// 最大数値を超えたら対象数値を最大数値に変更する
				_value = m_maxNumber;
				isPlusPrint = true;
			}
			
			m_rpTxtNumber.uiText.text = _value.ToString();
			m_rpTxtPlus.uiText.enabled = isPlusPrint;
		}
		#endregion
	}
}
