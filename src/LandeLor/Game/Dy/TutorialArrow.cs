/*
 * Plays the tutorial arrow animations. Enter maps the arrow type to a label that selects the
 * position, then starts the in-animation. A coroutine waits for the in-animation to finish before
 * switching to a looping animation. Leave stops any pending coroutine and starts the
 * out-animation.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class TutorialArrow : LayoutUGUIScriptBase
	{
		public enum Type
		{
			BattleHome,
			BattleFormation,
			BattleFormationButton,
			BattleLineChange,
			BattleShootButton,
			BattleSpecialAttack,

			GachaHomeMenu,
			GachaHomeGacha,
			GachaGacha,

			VersionUpHomeMenu,
			VersionUpHomeFV,
			VersionUpTop,
			VersionUpSelect,
			VersionUpDecide,

			TrainingHomeMenu,
			TrainingHomeTraining,
			TrainingCharaSelect,
			TrainingCharaDecide,

			TrainingTypeSelect,
			TrainingTypeDecide,

			TrainingSupport,
			TrainingSupportSelect,

			TrainingItem,

			TrainingStart,
		}

		/// <summary>
		/// Indexed by the Type value, so entries must keep the enum's order and count (24 each);
		/// e.g. TrainingItem, value 22, maps to "9_05".
		/// </summary>
		private static string[] s_label =
		{
			"1_00",
			"2_00",
			"2_01",
			"2_02",
			"2_02_2",
			"2_03",
			"3_00",
			"3_01",
			"4_00",

			"6_00",
			"6_01",
			"7_00",
			"7_01",
			"7_02",

			"8_00",
			"8_01",

			"9_00",
			"9_01",
			"9_02",
			"9_03",
			"9_04",
			"9_07",
			"9_05",
			"9_06",
		};

		private AbsoluteLayout m_absTable;
		private AbsoluteLayout m_absAnim;
		private IEnumerator m_coroutine;
		
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_absTable = layout.FindViewByExId("root_tutorial_yaji") as AbsoluteLayout;
			m_absAnim = layout.FindViewByExId("sw_tuto_yaji_yaji") as AbsoluteLayout;

			OnEnable();

			return true;
		}

		private void OnEnable()
		{
		}

		public void Enter(Type type)
		{
			m_absTable.StartSiblingAnimGoStop(s_label[(int)type]);

			m_absAnim.StartSiblingAnimIn();

			// A coroutine still waiting from an earlier Enter is stopped so its loop start cannot
			// override the new in-animation.
			if (m_coroutine != null)
			{
				StopCoroutine(m_coroutine);
			}
			m_coroutine = CoroutineAnim();
			StartCoroutine(m_coroutine);
		}

		private IEnumerator CoroutineAnim()
		{
			while (m_absAnim.IsPlaying())
			{
				yield return null;
			}

			m_absAnim.StartSiblingAnimLoop("logo_");

			m_coroutine = null;
		}

		public void Leave()
		{
			if (m_coroutine != null)
			{
				StopCoroutine(m_coroutine);
				m_coroutine = null;
			}

			m_absAnim.StartSiblingAnimOut();
		}
	}
}
