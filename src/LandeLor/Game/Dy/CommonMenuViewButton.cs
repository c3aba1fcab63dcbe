/*
 * View toggle button that alternates between the ROLL and MOVE camera modes, playing the k01
 * animations for ROLL and the k02 animations for MOVE. When the state becomes Off, m_manager is
 * notified and reads the button's mode. Later, OnFinishOffAnim flips m_mode and hides or shows the
 * scene's FlowerMenu. The manager therefore always sees the mode that was active when the button
 * was pressed. ForceOffIdle without an argument resets the button to ROLL.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ボタンです.
	/// </summary>
	public class CommonMenuViewButton : AnimButtonBaseEx
	{
		[SerializeField]
		private CommonMenuViewButtonManager m_manager;

		/// <summary>
		/// Starts as ROLL. Only ROLL and MOVE have animation branches, so any other mode value
		/// plays nothing.
		/// </summary>
		private DyCameraControl.eMode m_mode = DyCameraControl.eMode.ROLL;
		public DyCameraControl.eMode mode
		{
			get { return m_mode; }
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			ForceOffIdle();

			return true;
		}

		/// <summary>
		/// アイドル状態のOFF.
		/// </summary>
		public void ForceOffIdle(DyCameraControl.eMode mode)
		{
			base.ForceOffIdle();

			m_mode = mode;
			if (absLyt != null)
			{
				switch (m_mode)
				{
					case DyCameraControl.eMode.ROLL:
						{
							absLyt.StartSiblingAnimGoStop("st_wait_k01");
						}
						break;
					case DyCameraControl.eMode.MOVE:
						{
							absLyt.StartSiblingAnimGoStop("st_wait_k02");
						}
						break;
				}
			}
		}

		/// <summary>
		/// アイドル状態のOFF.
		/// </summary>
		public override void ForceOffIdle()
		{
			// A missing DyScene.Instance is logged but does not stop the reset to ROLL.
			if (DyScene.Instance == null)
			{
				Debug.LogError("not exist camera control.");
			}

			ForceOffIdle(DyCameraControl.eMode.ROLL);
		}

		/// <summary>
		/// ONアニメ.
		/// </summary>
		protected override void PlayOnAnim()
		{
			if (absLyt == null)
			{
				return;
			}

			switch (m_mode)
			{
				case DyCameraControl.eMode.ROLL:
					{
						absLyt.StartSiblingAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
					}
					break;
				case DyCameraControl.eMode.MOVE:
					{
						absLyt.StartSiblingAnimGoStop("go_bot_on_k02", "st_bot_on_k02");
					}
					break;
			}
		}

		/// <summary>
		/// 退避アニメ.
		/// </summary>
		protected override void PlayExitAnim()
		{
			if (absLyt == null)
			{
				return;
			}

			switch (m_mode)
			{
				case DyCameraControl.eMode.ROLL:
					{
						absLyt.StartSiblingAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
					}
					break;
				case DyCameraControl.eMode.MOVE:
					{
						absLyt.StartSiblingAnimGoStop("go_bot_off_k02", "st_bot_off_k02");
					}
					break;
			}
		}

		/// <summary>
		/// OFFアニメ.
		/// </summary>
		protected override void PlayOffAnim()
		{
			if (absLyt == null)
			{
				return;
			}

			switch (m_mode)
			{
				case DyCameraControl.eMode.ROLL:
					{
						absLyt.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
					}
					break;
				case DyCameraControl.eMode.MOVE:
					{
						absLyt.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
					}
					break;
			}
		}

		/// <summary>
		/// ONアニメ完了.
		/// </summary>
		protected override void OnFinishOnAnim()
		{
			SetState(State.OnIdle);
			if (absLyt != null)
			{
				switch (m_mode)
				{
					case DyCameraControl.eMode.ROLL:
						{
							absLyt.StartSiblingAnimLoop("logo_bot_k01", "loen_bot_k01");
						}
						break;
					case DyCameraControl.eMode.MOVE:
						{
							absLyt.StartSiblingAnimLoop("logo_bot_k02", "loen_bot_k02");
						}
						break;
				}
			}
		}

		/// <summary>
		/// OFFアニメ完了.
		/// </summary>
		protected override void OnFinishOffAnim()
		{
			SetState(State.OffIdle);

			// Flips the mode for the next press: ROLL becomes MOVE and the flower menu is hidden,
			// while MOVE becomes ROLL and the menu is shown again.
			switch(m_mode)
			{
				case DyCameraControl.eMode.ROLL:
					{
						m_mode = DyCameraControl.eMode.MOVE;

						DyScene.Instance.FlowerMenu.SetActive(false);
					}
					break;
				case DyCameraControl.eMode.MOVE:
					{
						m_mode = DyCameraControl.eMode.ROLL;

						DyScene.Instance.FlowerMenu.SetActive(true);
					}
					break;
			}
		}

		/// <summary>
		/// ステート変更コールバック.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// Off is reached before OnFinishOffAnim sets OffIdle, so the manager's pre-decide step
			// runs while m_mode still holds the pressed mode.
			if (nextState == State.Off)
			{
				//選択直後
				m_manager.OnCallback_PreDecide();
			}
			else if (nextState == State.OffIdle)
			{
				//決定直後
				m_manager.OnCallback_Decide();
			}
		}

		/// <summary>
		/// ボタン操作有効を設定.
		/// </summary>
		public void SetEnable(bool on)
		{
			SetEnableTouch(on);

			// Disabling plays the in pair and enabling plays the out pair. This happens regardless
			// of the current mode and of whether touch already had that value.
			if(on == false)
			{
				absLyt.StartSiblingAnimGoStop("go_in", "st_in");
			}
			else
			{
				absLyt.StartSiblingAnimGoStop("go_out", "st_out");
			}
		}
	}
}
