/*
 * A popup showing a crystal's attack, defense, precision and evasion, plus its skill name and
 * description, all read from crystalData. Callers set crystalData, call UpdateDisplay, then call
 * Appear. Appear and Leave share m_workTrans, so starting one stops any transition still running.
 * While enabled it is a touch listener, and a touch while it is visible and not leaving closes it,
 * even partway through the in animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;
using Random = System.Random;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	// ステータス情報ポップアップ.
	public class CrystlStatusPopup : UIObject, LandeLor.Game.Common.IUITouchListener
	{
		// スキル名称.
		[SerializeField]
		Text m_uiSkillName = null;
		// スキル説明文.
		[SerializeField]
		Text m_uiSkillDesc = null;
		// ステータスの数値.
		[SerializeField]
		List<StatusParam> m_uiParamList = null;

		bool m_isVisible = false;
		bool m_isAppearing = false;
		bool m_isLeaving = false;
		/// <summary>
		/// The running appear or leave coroutine; Co_Appear clears it when it finishes.
		/// </summary>
		Coroutine m_workTrans = null;

		#region Method

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// アニメ.
			m_animInOutAbs = layout.FindViewByExId("root_jewel_set_prm_pop_lv_uppop") as AbsoluteLayout;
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

		// クリスタ情報.
		public NetCrystalData crystalData { get; set; }

		// 攻撃力.
		public int attack
		{
			get
			{
				if (crystalData != null)
				{
					// Stats are truncated to int and read as 0 when no crystal is set.
					return (int)crystalData.attack;
				}
				return 0;
			}
		}

		// 守り.
		public int defense
		{
			get
			{
				if (crystalData != null)
				{
					return (int)crystalData.defense;
				}
				return 0;
			}
		}

		// 命中.
		public int precision
		{
			get
			{
				if (crystalData != null)
				{
					return (int)crystalData.precision;
				}
				return 0;
			}
		}

		// 回避.
		public int evasion
		{
			get
			{
				if (crystalData != null)
				{
					return (int)crystalData.evasion;
				}
				return 0;
			}
		}

		// スキルの名称.
		public string skillName
		{
			get
			{
				if (crystalData != null)
				{
					if (0 < crystalData.skillID)
					{
						return DyUtility.GetSkillName(crystalData.skillID);
					}
					// A crystal whose skill id is 0 or below shows this fixed label, while no
					// crystal at all shows an empty string.
					return "なし";
				}
				return string.Empty;
			}
		}

		// スキルの説明.
		public string skillDesc
		{
			get
			{
				if (crystalData != null)
				{
					if (0 < crystalData.skillID)
					{
						// The description is always taken at level 1.
						return DyUtility.GetSkillDesc(crystalData.skillID, 1);
					}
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
		public void Appear()
		{
			if (m_workTrans != null)
			{
				StopCoroutine(m_workTrans);
			}

			m_workTrans = StartCoroutine(Co_Appear());
		}

		// 登場演出.
		private IEnumerator Co_Appear()
		{
			// Visible is set before the animation starts, so a touch can close the popup during
			// the in animation.
			m_isVisible = true;
			m_isLeaving = false;
			m_isAppearing = true;

			if(m_animInOutAbs != null)
			{
				m_animInOutAbs.StartSiblingAnimGoStop("go_in", "st_stop");
			}

			// With m_animInOutAbs null the loop is skipped, and appearing ends at once.
			while (m_animInOutAbs != null && m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			m_workTrans = null;
			m_isAppearing = false;
		}

		// 消失演出再生.
		public void Leave()
		{
			if (m_workTrans != null)
			{
				StopCoroutine(m_workTrans);
			}
			m_workTrans = StartCoroutine(Co_Leave());
		}

		// 消失演出.
		private IEnumerator Co_Leave()
		{
			m_isAppearing = false;
			m_isLeaving = true;

			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartSiblingAnimGoStop("go_out", "st_out");
			}

			while (m_animInOutAbs != null && m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			// Cleared only after the out animation, so a second touch while leaving is ignored.
			m_isVisible = false;
			m_isLeaving = false;
		}

		// 表示の更新.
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

			if (m_uiParamList != null)
			{
				for (int i = 0; i < m_uiParamList.Count; ++i)
				{
					StatusParam param = m_uiParamList[i];
					// Each entry is filled by its own mode, so the list may hold the four stats in
					// any order; entries with other modes are left unchanged.
					switch (param.mode)
					{
					case StatusParam.Param.Attack:
						param.SetNumber(attack);
						break;
					case StatusParam.Param.Defense:
						param.SetNumber(defense);
						break;
					case StatusParam.Param.Precision:
						param.SetNumber(precision);
						break;
					case StatusParam.Param.Evasion:
						param.SetNumber(evasion);
						break;
					}
				}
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
				// Leave stops any running Co_Appear before starting the out animation.
				Leave();
			}
		}
		#endregion
	}
}
