/*
 * Shows a quest's stage name and its stage and area numbers. The caller sets the quest properties
 * and then calls UpdateDisplay to push them to the UI. InitializeFromLayout also finds the result
 * title layout and refreshes once.
 */
namespace LandeLor.Game.Dy
{
public class FrmAreaInfo : UIObject 
{
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text m_uiAreaName;
	[UnityEngine.SerializeField]
	private ManualNumberDigit m_uiStageNo;
	[UnityEngine.SerializeField]
	private ManualNumberDigit m_uiAreaNo;

	LanbeTix.Gfx.AbsoluteLayout m_resultAbs;
	public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
	{
		base.InitializeFromLayout(layout, uvMan);

		// This is null when the layout has no such view or the view is not an AbsoluteLayout.
		// UpdateDisplay allows for that.
		m_resultAbs = layout.FindViewByExId("root_result_quest_title")as LanbeTix.Gfx.AbsoluteLayout;

		UpdateDisplay();
		return true;
	}

	public DyConst.QuestType questType { get; set; }
	public int worldNo { get; set; }
	public int stageNo { get; set; }
	public int areaNo { get; set; }
	
	public string stageName 
	{ 
		get
		{
			// The name is empty for tutorials or when the world or stage number is not positive.
			// For example, world 2 and stage 3 give the name looked up for that pair.
			return (this.questType != DyConst.QuestType.Tutorial && 0 < this.worldNo && 0 < this.stageNo)? DyUtility.GetStageName(this.worldNo, this.stageNo): string.Empty;
		}
	}
	
	
	public void UpdateDisplay()
	{
		if(m_resultAbs != null)
		{
			// Friend quests hide the whole title block and leave the labels untouched. This
			// happens only when the block was found; otherwise the labels are still updated.
			if(questType == DyConst.QuestType.Friend)
			{
				m_resultAbs.enabled = false;
				return;
			}
			m_resultAbs.enabled = true;
		}
		

		if(m_uiAreaName != null)
		{
			m_uiAreaName.text = this.stageName;
		}
		if(m_uiStageNo != null)
		{
			// The number is hidden for tutorials or a non-positive value, but it is still written.
			m_uiStageNo.SetEnable(this.questType != DyConst.QuestType.Tutorial && 0 < this.stageNo);
			m_uiStageNo.SetNumber(this.stageNo);
		}
		if(m_uiAreaNo != null)
		{
			m_uiAreaNo.SetEnable(this.questType != DyConst.QuestType.Tutorial && 0 < this.areaNo);
			m_uiAreaNo.SetNumber(this.areaNo);
		}
	}
}
}
