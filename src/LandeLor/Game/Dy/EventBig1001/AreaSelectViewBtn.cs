/*
 * Area button that reports its AreaIndex to the parent view whenever it enters the Off state, and
 * that can show a bonus countdown in its namako time view. StartNamako enables that view and runs
 * co_namako_time. The coroutine rewrites the text each frame until the time is up or the object is
 * inactive, then hides the view again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy.EventBig1001
{
	public class AreaSelectViewBtn : AnimButtonBaseEx
	{
		public AreaSelectView m_parent_view;

        public Text TextNamakoTime;
        public Text TextClearNum;

		public int AreaIndex;

		private ViewBase m_view_namako;

		public AbsoluteLayout LytNamako
		{
			get
			{
				return (m_view_namako != null) ? (m_view_namako as AbsoluteLayout) : null;
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_view_namako = (absLyt.FindViewByExId("sw_area_select_btn_namako_time") as AbsoluteLayout);
			return true;
		}

        protected override void CallbackChangeState(State preState, State nextState)
        {
			// Any transition into Off counts as a decision, whatever the previous state.
			if (nextState == State.Off)
			{
				CallbackDecide();
			}
		}

		public void StartNamako(long _end_time)
		{
			if (m_view_namako != null)
			{
				m_view_namako.enabled = true;
				StartCoroutine(co_namako_time(_end_time));
			}
		}

		private IEnumerator co_namako_time(long _end_time)
		{
			long now_time = Utility.GetCurrentUnixTime();
			string strRemTime = string.Empty;
			while (true)
			{
				// The remaining seconds are split into minutes and zero-padded seconds; for
				// example, 61 gives 1 and 01.
				long remSec = _end_time - now_time;
				if (remSec <= 0 || !base.gameObject.activeSelf)
				{
					break;
				}
				long minutes = remSec / 60;
				long second = remSec % 60;
				strRemTime = $"あと {minutes}：{second:D2}";
				if (null != TextNamakoTime)
				{
					TextNamakoTime.text = strRemTime;
				}
				yield return null;
				now_time = Utility.GetCurrentUnixTime();
			}
			DisableNamako();
		}

		public void DisableNamako()
		{
			if (m_view_namako != null)
			{
				m_view_namako.enabled = false;
			}
		}

		private void CallbackDecide()
		{
			if (null == m_parent_view)
			{
				return;
			}
			m_parent_view.NotifySelected(AreaIndex);
		}
	}
}
