/*
 * Shows how many training history steps a character has by stopping a switch animation on the
 * frame equal to the history count.
 */
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class TrnTrainingHistoryView : UIObject
	{
		AbsoluteLayout m_animStepAbs;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animStepAbs = layout.FindViewByExId("swtbl_history_his1_on") as AbsoluteLayout;

			return true;
		}

		public Net.NetCharacterTrainingData charaTrainingData { get; set; }
		public int stepAnimFrame
		{
			get
			{
				// No data gives frame 0; e.g. three history entries stop the animation on frame 3.
				return (charaTrainingData == null) ? 0 : charaTrainingData.historyList.Count;
			}
		}

		public void UpdateDisplay()
		{
			if (m_animStepAbs != null)
			{
				int frame = stepAnimFrame;
				m_animStepAbs.StartSiblingAnimGoStop(frame, frame);
			}
		}
	}
}
