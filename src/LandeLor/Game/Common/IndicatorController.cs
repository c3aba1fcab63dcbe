/*
 * Switches the loading indicator and the loading tips image held by GameManager, and keeps the two
 * apart. ShowTips hides the indicator, and Show hides the indicator instead of showing it while
 * tips are enabled. Each method checks its GameManager object for null first, so the call does
 * nothing when that object is absent.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// ロードインジケータ コントローラ.
	/// </summary>
	public class IndicatorController : Singleton<IndicatorController>, System.IDisposable {
		public void Dispose()
		{
		}

		public void Update()
		{

		}

		/// <summary>
		/// ロードインジケータの表示
		/// </summary>
		public void Show( )
		{
			// Through this class, the indicator is never enabled while tips are enabled.
			if ( GameManager.Instance.tips != null && GameManager.Instance.tips.isEnabled )
			{
				Hide();
				return;
			}

			if ( GameManager.Instance.indicator != null )
			{
				GameManager.Instance.indicator.isEnabled = true;
			}
		}

		/// <summary>
		/// ロードインジケータの非表示
		/// </summary>
		public void Hide()
		{
			if ( GameManager.Instance.indicator != null )
			{
				GameManager.Instance.indicator.isEnabled = false;
			}
		}

		/// <summary>
		/// ロードTIPS画像の表示
		/// </summary>
		public void ShowTips( int _force_tips_id = -1 )
		{
			if ( GameManager.Instance.tips != null )
			{
				// The tips id is set before the view is enabled. -1 is passed when the caller
				// gives no id.
				GameManager.Instance.tips.SetForceTipsID( _force_tips_id );
				GameManager.Instance.tips.isEnabled = true;
				Hide();
			}
		}

		/// <summary>
		/// ロードTIPS画像の非表示
		/// </summary>
		public void HideTips()
		{
			if ( GameManager.Instance.tips != null )
			{
				GameManager.Instance.tips.isEnabled = false;
			}
		}

		/// <summary>
		/// ロードインジケータの表示確認
		/// </summary>
		/// <returns>true:表示中です。false:表示されていません。</returns>
		public bool IsShowIndicator()
		{
			if ( GameManager.Instance.indicator != null )
			{
				return GameManager.Instance.indicator.isEnabled;
			}

			return false;
		}

		/// <summary>
		/// ロードTIPS画像の表示状態の確認
		/// </summary>
		/// <returns>true:表示中です。false:表示されていません。</returns>
		public bool IsShow()
		{
			if ( GameManager.Instance.tips != null )
			{
				return GameManager.Instance.tips.isEnabled;
			}

			return false;
		}

	}
}
