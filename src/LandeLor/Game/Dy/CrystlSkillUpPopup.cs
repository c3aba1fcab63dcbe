/*
 * A popup showing a crystal skill's name with its level, plus its description, with an extra light
 * animation when isLevelUp is set. Callers set skillID, skillLv and isLevelUp, call UpdateDisplay,
 * then call Appear. Appear and Leave each start a coroutine kept in m_workTrans, and starting one
 * stops the previous one, so only one transition runs at a time. While enabled, the popup listens
 * for touches, and any touch while it is visible and not already leaving starts Leave with no
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using Random = System.Random;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	// スキルレベルアップポップアップ.
	public class CrystlSkillUpPopup : UIObject, LandeLor.Game.Common.IUITouchListener
	{
		// スキル名称.
		[SerializeField]
		Text m_uiSkillName = null;

		// スキル説明文.
		[SerializeField]
		Text m_uiSkillDesc = null;

		AbsoluteLayout m_animLvUpAbs = null;
		float m_autoLeaveWaitTime = 0;
		float m_deltaTime = 0;
		bool m_isVisible = false;
		bool m_isAppearing = false;
		bool m_isLeaving = false;
		/// <summary>
		/// The running appear or leave coroutine, replaced by each Appear or Leave call.
		/// </summary>
		Coroutine m_workTrans = null;
		#region Method

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// アニメの設定.
			m_animInOutAbs = layout.FindViewByExId("root_jewel_skilllvup_pop_lv_uppop") as AbsoluteLayout;
			m_animLvUpAbs = layout.FindViewByExId("sw_jewel_skilllvup_txt_light") as AbsoluteLayout;
			return true;
		}

		// 有効化されたとき.
		protected override void OnEnable()
		{
			base.OnEnable();

			// タッチイベントを登録する
			UITouchManager touchMan = SingletonBehaviour<UITouchManager>.Instance;
			touchMan.RegistListener(this);
		}

		// 無効化されたとき.
		protected override void OnDisable()
		{
			UITouchManager touchMan = SingletonBehaviour<UITouchManager>.Instance;
			touchMan.UnregistListener(this);
		}

		// 表示中か.
		public bool isVisible
		{
			get
			{
				return m_isVisible;
			}
		}

		// 出現中か.
		public bool isAppearing
		{
			get
			{
				return m_isAppearing;
			}
		}

		// 消失中か.
		public bool isLeaving
		{
			get
			{
				return m_isLeaving;
			}
		}

		// 遷移中か.
		public bool isTrans
		{
			get
			{
				return (m_isAppearing || m_isLeaving);
			}
		}

		// スキルID.
		public int skillID { get; set; }

		// スキルレベル.
		public int skillLv { get; set; }

		// レベルアップか.
		public bool isLevelUp { get; set; }

		// スキルの名称.
		public string skillName
		{
			get
			{
				if (0 < skillID)
				{
					string name = DyUtility.GetSkillName(skillID);
					// Name and level text are joined by one space; the result is empty when
					// skillID is 0 or below.
					name += " " + DyUtility.GetLevelText(skillLv);
					return name;
				}
				return string.Empty;
			}
		}

		// スキルの説明.
		public string skillDesc
		{
			get
			{
				if (0 < skillID)
				{
					return DyUtility.GetSkillDesc(skillID, skillLv);
				}
				return string.Empty;
			}
		}

		// 表示ON.
		public override void AppearMain()
		{
		}

		// 表示OFF.
		public override void LeaveMain()
		{
		}

		// 登場演出再生.
		public void Appear(float _delayTime = 0.0f, float _leaveWaitTime = -1.0f)
		{
			if (m_workTrans != null)
			{
				StopCoroutine(m_workTrans);
			}
			m_workTrans = StartCoroutine(Co_Appear(_delayTime, _leaveWaitTime));
		}

		// 登場演出.
		private IEnumerator Co_Appear(float _delayTime, float _leaveWaitTime)
		{
			// During the delay, the visibility flags keep their old values, so touches are still
			// judged by the previous state.
			if (0 < _delayTime)
			{
				yield return new WaitForSeconds(_delayTime);
			}

			m_isVisible = true;
			m_isLeaving = false;
			m_isAppearing = true;

			if(m_animInOutAbs != null)
			{
				m_animInOutAbs.StartSiblingAnimGoStop("go_in", "st_stop");
			}

			if(m_animLvUpAbs != null)
			{
				// The light layer is reset to its default animation first, then shown and played
				// only for a level-up.
				m_animLvUpAbs.StartSiblingAnimGoStop(ANIMLABEL_DEFAULT, ANIMLABEL_DEFAULT);
				m_animLvUpAbs.enabled = isLevelUp;
				if(m_animLvUpAbs.enabled)
				{
					m_animLvUpAbs.StartSiblingAnimGoStop("go_in", "st_in");
				}
			}

			while (m_animInOutAbs != null && m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}
			// Waits for the in animation, then for the light animation if it is shown; after both
			// end, the light switches to its looping animation.
			while (m_animLvUpAbs != null && m_animLvUpAbs.enabled && m_animLvUpAbs.IsPlaying())
			{
				yield return null;
			}

			if(m_animLvUpAbs != null && m_animLvUpAbs.enabled)
			{
				m_animLvUpAbs.StartSiblingAnimLoop("logo_");
			}

			// A leave wait of 0 or less keeps the popup up until it is touched. Otherwise Leave is
			// started, and isAppearing stays true through its wait: Appear(0.5f, 2f) waits 0.5 s,
			// plays the in animation, then waits 2 s more before the out animation.
			if (_leaveWaitTime <= 0)
			{
				m_workTrans = null;
				m_isAppearing = false;
			}
			else
			{
				// 時間経過後に消失.

				Leave(_leaveWaitTime);
			}
		}

		// 消失演出再生.
		public void Leave(float _delayTime)
		{
			if (m_workTrans != null)
			{
				StopCoroutine(m_workTrans);
			}

			m_workTrans = StartCoroutine(Co_Leave(_delayTime));
		}

		// 消失演出.
		private IEnumerator Co_Leave(float _delayTime)
		{
			if (0 < _delayTime)
			{
				yield return new WaitForSeconds(_delayTime);
			}

			m_isAppearing = false;
			m_isLeaving = true;

			if(m_animInOutAbs != null)
			{
				m_animInOutAbs.StartSiblingAnimGoStop("go_out", "st_out");
			}

			while (m_animInOutAbs != null && m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			// The flags are cleared only after the out animation finishes, so isTrans stays true
			// for its whole length.
			m_isVisible = false;
			m_isLeaving = false;
		}

		// ポップアップの表示更新.
		public void UpdateDisplay()
		{
			if (m_uiSkillName != null)
			{
				m_uiSkillName.text = skillName;
			}

			if (m_uiSkillDesc != null)
			{
				m_uiSkillDesc.text = skillDesc;
			}
		}


		#endregion

		#region Canvas

		#endregion

		#region Callback

		// 閉じるボタン.
		public void OnClick_Close()
		{
			if (onClickClose != null)
			{
				onClickClose();
			}
		}

		// 閉じるボタンイベント.
		public Action onClickClose { get; set; }

		#endregion

		#region IUITouchListener

		// Mainにのみあるタッチ判定をUIの自分ごとにハンドリングすることで
		// 遷移中でも反応が得られるようになってます.
		public void CallbackTouch(UITouchManager.State _state, TouchInfo _touchInfo, List<UnityEngine.GameObject> _results)
		{
			// 表示中である.
			// 消失中ではない.
			if (isVisible && !isLeaving)
			{
				// A touch during the auto-leave wait replaces the delayed Leave and closes the
				// popup at once.
				Leave(0);
			}
		}
		#endregion
	}
}
