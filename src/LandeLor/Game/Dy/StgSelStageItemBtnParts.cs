/*
 * Implements a button inside a stage row. Select buttons play their own animation pairs, while
 * other part types use the AnimButtonBaseEx defaults. A Select button keeps an open flag: it uses
 * the k01 clips while the flag is false and the k02 clips while it is true. The flag flips when
 * the off animation finishes. Entering State.Off forwards the tap to the owning StgSelStageItem as
 * a stage or rank click.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>ステージボタンパーツ</summary>
	public class StgSelStageItemBtnParts : AnimButtonBaseEx
	{

		/// <summary>パーツの種類</summary>
		public enum PartsType
		{
			/// <summary>不正</summary>
			Illegal = 0,

			/// <summary>選択</summary>
			Select = 1,

			/// <summary>ランク</summary>
			Rank = 2,
		}

		/// <summary>パーツの種類</summary>
		[UnityEngine.SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		/// <summary>ルート</summary>
		[UnityEngine.SerializeField]
		private StgSelStageItem m_root = null;

		/// <summary>開閉フラグ</summary>
		private bool m_isOpened = false;

		/// <summary>パーツの種類</summary>
		public PartsType partsType
		{
			get
			{
				return m_partsType;
			}
		}

		/// <summary>オンアニメ開始</summary>
		protected override void PlayOnAnim()
		{
			// When absLyt is null, a Select button plays nothing and does not fall back to the
			// base animation; the same holds in the exit and off overrides.
			if (m_partsType == PartsType.Select)
			{
				if (null != absLyt)
				{
					if (!m_isOpened)
					{
						absLyt.StartSiblingAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
					}
					else
					{
						absLyt.StartSiblingAnimGoStop("go_bot_on_k02", "st_bot_on_k02");
					}
				}
			}
			else
			{
				base.PlayOnAnim();
			}
		}

		/// <summary>DispOffアニメを再生</summary>
		protected override void PlayExitAnim()
		{
			if (m_partsType == PartsType.Select)
			{
				if (null != absLyt)
				{
					if (!m_isOpened)
					{
						absLyt.StartSiblingAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
					}
					else
					{
						absLyt.StartSiblingAnimGoStop("go_bot_off_k02", "st_bot_off_k02");
					}
				}
			}
			else
			{
				base.PlayExitAnim();
			}

		}

		/// <summary>オフアニメ開始</summary>
		protected override void PlayOffAnim()
		{
			if (m_partsType == PartsType.Select)
			{
				if (null != absLyt)
				{
					if (!m_isOpened)
					{
						absLyt.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
					}
					else
					{
						absLyt.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
					}
				}
			}
			else
			{
				base.PlayOffAnim();
			}
		}

		/// <summary>オンアニメ終了直後</summary>
		protected override void OnFinishOnAnim()
		{
			base.OnFinishOnAnim();

			// After the on animation, Select buttons start a further clip pair chosen by the same
			// open flag.
			if (m_partsType == PartsType.Select && null != absLyt)
			{
				if (!m_isOpened)
				{
					absLyt.StartSiblingAnimGoStop("logo_bot_k01", "loen_bot_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("logo_bot_k02", "loen_bot_k02");
				}
			}
		}

		/// <summary>オフアニメ終了直後</summary>
		protected override void OnFinishOffAnim()
		{
			base.OnFinishOffAnim();

			if (m_partsType == PartsType.Select)
			{
				// Flipping here makes the next on animation use the other clip set. Example: while
				// closed, a tap plays decide_k01, the flag becomes true, and the next on animation
				// plays k02.
				m_isOpened = !m_isOpened;
			}
		}

		/// <summary>強制OffIdle</summary>
		public override void ForceOffIdle()
		{
			base.ForceOffIdle();
			if (m_partsType == PartsType.Select)
			{
				// Forcing OffIdle always returns a Select button to the closed state and its k01
				// wait clip, whatever the flag was.
				m_isOpened = false;
				if (null != absLyt)
				{
					absLyt.StartSiblingAnimGoStop("st_wait_k01", "st_wait_k01");
				}
			}
		}

		/// <summary>状態変更直後に呼ばれる関数</summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// The tap is reported on entering Off from any state, whereas StgSelAreaItemBtnParts
			// waits for the change from Off to OffIdle.
			if (nextState == State.Off)
			{
				this.CallbackDecide();
			}
		}

		/// <summary>タップ時処理</summary>
		void CallbackDecide()
		{
			// An unassigned root or an Illegal part type makes the tap do nothing.
			if (null == m_root)
			{
				return;
			}
			switch (m_partsType)
			{
				case PartsType.Select:
					m_root.OnClick_Stage();
					break;
				case PartsType.Rank:
					m_root.OnClick_Rank();
					break;
			}
		}
	}
}
