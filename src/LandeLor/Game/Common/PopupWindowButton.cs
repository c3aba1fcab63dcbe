/*
 * Button used inside PopupWindow. An ordinary button reports its buttonIndex through onClick when
 * it finishes releasing. A Plus or Minus button changes its root popup's buyNum once on press,
 * then repeatedly while held.
 */
using System;
using UnityEngine;
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Game.Common
{
	public class PopupWindowButton : AnimButtonBaseEx
	{
		public enum NumberButtonType
		{
			Illegal,
			Minus,
			Plus,
		}

		[SerializeField] private NumberButtonType m_partsType;
		[SerializeField] private PopupWindow m_root;

		private System.Action m_updater;
		private float m_targetTime;
		private float m_deltaTime;

		public Action<int> onClick { get; set; }
		public int buttonIndex { get; set; }
		public Action<int> onClick_Number { get; set; }

		protected override void Update()
		{
			base.Update();

			if (m_updater != null)
			{
				m_updater();
			}
		}

		/// <summary>
		/// The first repeat comes 0.5 s after the press, then every 0.1 s while held.
		/// </summary>
		void Update_Repeat()
		{
			bool flag = false;

			m_deltaTime += TimeWrapper.deltaTime;
			if (m_targetTime <= m_deltaTime)
			{
				flag = true;
				m_targetTime = 0.1f;
				m_deltaTime = 0;
			}

			if (flag)
			{
				UpdateCount();
			}
		}

		/// <summary>
		/// Clamps buyNum between 1 and enableMaxNum. For example, Plus at 99 with max 99 gives 100,
		/// which is reset to 99. Minus at 1 gives 0, which is reset to 1.
		/// </summary>
		void UpdateCount()
		{
			int countValue;
			if (m_partsType == NumberButtonType.Plus)
			{
				countValue = ++m_root.buyNum;
				if (countValue > m_root.enableMaxNum)
				{
					m_root.buyNum = m_root.enableMaxNum;
				}
				return;
			}

			countValue = --m_root.buyNum;
			if (countValue <= 1)
			{
				m_root.buyNum = 1;
			}
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Without m_root this button neither counts nor reports clicks.
			if (m_root == null)
			{
				return;
			}

			if (m_partsType == NumberButtonType.Plus || m_partsType == NumberButtonType.Minus)
			{
				if (preState == State.On && nextState == State.OnIdle)
				{
					UpdateCount();
					m_targetTime = 0.5f;
					m_deltaTime = 0;
					m_updater = Update_Repeat;
					return;
				}

				if (nextState == State.Exit || nextState == State.Off || nextState == State.OffIdle)
				{
					m_updater = null;
				}

				return;
			}

			if (preState == State.Off && nextState == State.OffIdle)
			{
				onClick(buttonIndex);
			}
		}
	}
}
