/*
 * Fills the menu's user panel from Database.Instance.user: name, level, currency counters, an
 * experience bar set by animation frame, and optional title and PVP class images. Restart and
 * Clear each run one coroutine that resets the six counters in turn, then refreshes or removes the
 * images. Starting either one stops the run stored in m_work, and isExecting stays true while a
 * run is in progress. InitializeFromLayout must run first so the experience-bar layout is found
 * before UpdateDisplay drives it.
 */
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// ユーザー情報クラスです。
	public class CommonMenuUserInfo : LayoutUGUIScriptBase
	{
		// 表示モード
		public enum DisplayMode
		{
			/// <summary>
			/// The value is used as the sibling index in SwitchDisplay, so Normal is 0 and Recycle
			/// is 1.
			/// </summary>
			Normal = 0,	// 通常情報
			Recycle,	// リサイクル資源
		}

		#region Field
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_userName;
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_lvNumber;
		[UnityEngine.SerializeField]
		private LimitedTextFontNumber m_normalNumberTP;
		[UnityEngine.SerializeField]
		private LimitedTextFontNumber m_normalNumberMC;
		[UnityEngine.SerializeField]
		private LimitedTextFontNumber m_recycleNumberTP;
		[UnityEngine.SerializeField]
		private LimitedTextFontNumber m_recycleNumberJewel;
		[UnityEngine.SerializeField]
		private LimitedTextFontNumber m_recycleNumberCrystal;
		[UnityEngine.SerializeField]
		private LimitedTextFontNumber m_recycleNumberStone;
		[UnityEngine.SerializeField]
		private LoadImageIcon m_titleImage;
		[UnityEngine.SerializeField]
		private LoadImageIcon m_classImage;				// クラス

		private AbsoluteLayout m_animExpBarAbs;			// 経験値バーのアニメ制御
		private AbsoluteLayout m_animDispSwitch;		// 表示切り替えのアニメ制御
	
		/// <summary>
		/// Pending Restart or Clear coroutine, kept so the next call can stop it.
		/// </summary>
		private System.Collections.IEnumerator m_work;
		#endregion

		#region Method

		// 初期化
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// レイアウトから必要なオブジェクトを取得
			m_animExpBarAbs = layout.FindViewByExId("sw_gauge_str_gauge_exp") as AbsoluteLayout;
			m_animDispSwitch = layout.FindViewByExId( "swtbl_com_main_mainbar_1" ) as AbsoluteLayout;

			// 空更新
			StartCoroutine(Co_Initialize());

			return true;
		}
		/// <summary>
		/// Waits one frame and does nothing else.
		/// </summary>
		System.Collections.IEnumerator Co_Initialize()
		{
			yield return null;
		}

		// 実行中かどうか tureなら必要な処理が全て終わるまでfalseにならない
		public bool isExecting { get; private set; }

		// 開始
		public void Restart()
		{
			if (m_work != null)
			{
				// A run stopped mid-sequence never clears isExecting itself; the new run sets it
				// and clears it when it ends.
				StopCoroutine(m_work);
			}
			m_work = Co_Restart();
			StartCoroutine(m_work);
		}
		System.Collections.IEnumerator Co_Restart()
		{
			isExecting = true;

			// Each counter's reset runs to completion before the next starts, and UpdateDisplay
			// runs only after all six.
			yield return StartCoroutine( m_normalNumberTP.Co_Restart() );
			yield return StartCoroutine( m_normalNumberMC.Co_Restart() );
			yield return StartCoroutine( m_recycleNumberTP.Co_Restart() );
			yield return StartCoroutine( m_recycleNumberJewel.Co_Restart() );
			yield return StartCoroutine( m_recycleNumberCrystal.Co_Restart() );
			yield return StartCoroutine( m_recycleNumberStone.Co_Restart() );
			UpdateDisplay();

			isExecting = false;
		}

		// 終了
		public void Clear()
		{
			if (m_work != null)
			{
				StopCoroutine(m_work);
			}
			m_work = Co_Clear();
			StartCoroutine(m_work);
		}
		private System.Collections.IEnumerator Co_Clear()
		{
			isExecting = true;
			// Clear leaves the name, level and experience bar as they were.
			yield return StartCoroutine( m_normalNumberTP.Co_Clear() );
			yield return StartCoroutine( m_normalNumberMC.Co_Clear() );
			yield return StartCoroutine( m_recycleNumberTP.Co_Clear() );
			yield return StartCoroutine( m_recycleNumberJewel.Co_Clear() );
			yield return StartCoroutine( m_recycleNumberCrystal.Co_Clear() );
			yield return StartCoroutine( m_recycleNumberStone.Co_Clear() );

			if( m_titleImage != null )
			{
				m_titleImage.RemoveImage();
			}

			// クラス
			if( m_classImage != null )
			{
				m_classImage.RemoveImage();
			}

			isExecting = false;
		}

		// 表示更新
		public void UpdateDisplay()
		{
			// ユーザー情報の取得
			UserData userData = Database.Instance.user;

			// 表示
			m_userName.text = userData.nickname;
			m_lvNumber.SetNumber((int)userData.level, false);
			m_normalNumberTP.SetNumber((int)userData.trainingPoint);
			m_normalNumberMC.SetNumber((int)userData.totalMC);
			m_recycleNumberTP.SetNumber((int)userData.trainingPoint);
			m_recycleNumberJewel.SetNumber((int)userData.jewel);
			m_recycleNumberCrystal.SetNumber((int)userData.exchangeCrystal);
			m_recycleNumberStone.SetNumber((int)userData.exchangeStone);

			// 経験値バー
			int tblPer = 100;
			int nextExp = UserData.Instance.GetNextLvExp((int)userData.level);
			if (0 < nextExp)
			{
				// Example: exp 250 and nextExp 1000 give 25, and the decrement below gives frame
				// 24; with nextExp 0 or below, tblPer stays 100 and becomes 99.
				tblPer = (int)userData.exp * 100 / nextExp;
			}
			tblPer--;
			// exp 0 gives -1 after the decrement, which is clamped to frame 0.
			if (tblPer < 0)
			{
				tblPer = 0;
			}
			// The same frame is used as start and stop, so the bar holds that frame.
			m_animExpBarAbs.StartAllAnimGoStop(tblPer, tblPer);

			// 称号が取れていれば、称号画像表示
			if (m_titleImage != null)
			{
				// A titleID of 0 or below removes and hides the image.
				if (0 < userData.titleID)
				{
					m_titleImage.isVisible = true;
					m_titleImage.SetTitleImage(userData.titleID, LandeLor.Game.Common.TextureLoader.PachType.S);
				}
				else
				{
					m_titleImage.RemoveImage();
					m_titleImage.isVisible = false;
				}
			}

			// ＰＶＰクラスが取れていれば、クラスをスプライト切り替える
			if (m_classImage != null)
			{
				// A classID of 0 or below removes and hides the class image.
				if (0 < userData.classID)
				{
					m_classImage.isVisible = true;
					m_classImage.SetPvpClassImage(userData.classID, LandeLor.Game.Common.TextureLoader.PachType.S);
				}
				else
				{
					m_classImage.RemoveImage();
					m_classImage.isVisible = false;
				}
			}
		}

		// 通常表示に切り替える
		public void SetDefaultDisplay()
		{
			SwitchDisplay( DisplayMode.Normal );
		}

		// 表示を切り替える
		public void SwitchDisplay( DisplayMode _mode )
		{
			if( m_animDispSwitch != null )
			{
				int mode = (int)_mode;
				// The mode's integer value picks the sibling to show and hold.
				m_animDispSwitch.StartSiblingAnimGoStop( mode, mode );
			}
		}

		#endregion	
	}
}
