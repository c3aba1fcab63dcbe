/*
 * Window that runs a battle view's tap-and-drop sequence. Callers set tap values, drop info,
 * sound, drop item and callbacks on the view through this window. Co_Open sets up the view if
 * needed, restarts it, plays the appear transition, and then starts a watcher. The watcher waits
 * for all drops and tap animations to finish, plays "Se_MoneyBoxEnd" if configured, runs the final
 * tap animation and closes the window itself. Execute clicks are forwarded to the view's item
 * handler.
 */
using System;
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// バトルのWindowクラス
	/// </summary>
	public class BattleWindow : BaseWindow
	{
		[UnityEngine.SerializeField]
		BattleWindowView m_myView;
		


		public void SetTapAddVal(int _min, int _max)
		{
			m_myView.TapAddValMin = _min;
			m_myView.TapAddValMax = _max;
		}


		/// <summary>
		/// _rand_scl defaults to 0.2, the same default as PatrolSetting.RepeatTapDropRandScale.
		/// </summary>
		public void SetDropInfo(int _money, int _num, float _rand_scl = 0.2f)
		{
			m_myView.SetGetMoney(_money);
			m_myView.DropNum = _num;
			m_myView.DropRandScale = _rand_scl;
		}


		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_myView.SetSoundSetting(_soundSetting);
		}

		public void SetDropItemID( int id )
		{
			m_myView.DropItemID = id;
		}



		/// <summary>成功したかどうか</summary>
		public bool IsSuccess{ set{ m_myView.IsSuccess = value; } }




		#region open/close
		protected override IEnumerator Co_Open()
		{
			// Setup runs only while the view is not ready, normally on the first open; later opens
			// go straight to Restart.
			if(!m_myView.isReady)
			{
				m_myView.Setup(null);
				while(!m_myView.isReady){ yield return null; }
			}
			m_myView.Restart();
			while(m_myView.doRefreshing){ yield return null; }
			m_myView.AppearMain();
			while(m_myView.isPlayTransition){ yield return null; }

			// Not awaited, so opening completes and the watcher keeps running until it closes the
			// window.
			StartCoroutine(Co_WatchFinish());
		}

		protected override IEnumerator Co_Close()
		{
			// Close reverses the open order: leave transition first, then clear, waiting for each
			// step to finish.
			m_myView.LeaveMain();
			while(m_myView.isPlayTransition){ yield return null; }
			m_myView.Clear();
			while(m_myView.doRefreshing){ yield return null; }
		}


		IEnumerator Co_WatchFinish()
		{
			//ドロップ終わるまで待機
			while(!m_myView.isAllDrop){ yield return null; }
			while(m_myView.isPlayingTapAnims){ yield return null; }

			//ゴールド入ってるというSeを再生
			if(m_myView.soundSetting != null)
			{
				var settingData = m_myView.soundSetting.GetSoundSetting("Se_MoneyBoxEnd");
				if(settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_myView.soundSetting, settingData);
				}
			}

			//フィニッシュアニメーション
			m_myView.PlayFinalTapAnim();
			while(m_myView.isPlayingTapAnims){ yield return null; }

			CloseOwn();
		}


		#region →View
		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			m_myView.OnClick_Item();
		}
		#endregion


		#endregion







		#region コールバック設定
		public void SetCallback(Action onStart, Action onTap, Action onFinish)
		{
			m_myView.onStart = onStart;
			m_myView.onTap = onTap;
			m_myView.onFinish = onFinish;
		}
		#endregion
	}
}
