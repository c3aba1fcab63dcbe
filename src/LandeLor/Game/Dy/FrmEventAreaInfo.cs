/*
 * Builds the area title for PvP and event quests. The caller sets the properties and then calls
 * UpdateDisplay.
 */
namespace LandeLor.Game.Dy
{
public class FrmEventAreaInfo : UIObject 
{
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text m_uiAreaName;
	
	
	public DyConst.QuestType questType { get; set; }
	public int worldNo { get; set; }
	public int stageNo { get; set; }
	public int eventNo { get; set; }
	public int areaNo { get; set; }
	public bool isPvp{ get; set; }
	
	public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
	{
		base.InitializeFromLayout(layout, uvMan);

		return true;
	}
	
	public void UpdateDisplay()
	{
		if(m_uiAreaName != null)
		{
			System.Text.StringBuilder areaName = new System.Text.StringBuilder(string.Empty);

			// PvP takes precedence: it uses only the event name, whatever the quest type.
			if(isPvp == true)
			{
				areaName.Append(DyUtility.GetPvpEventName(eventNo));
			}
			else
			{
				switch(this.questType)
				{
					case DyConst.QuestType.Event:
					{
						areaName.Append(DyUtility.GetEventStageAreaName(this.eventNo,this.areaNo));
					}break;
					case DyConst.QuestType.BigEvent:
					{
						areaName.Append(DyUtility.GetBigEventStageName(this.eventNo,this.areaNo,this.stageNo));
					}break;
					case DyConst.QuestType.Chara:
					{
						// Character quests are looked up by character ID, which is derived from
						// the event number first.
						int charaID = DyConst.GetCharaIdFromCharaQuestEventID(this.eventNo);
						areaName.Append(DyUtility.GetCharaQuestStageName(charaID,this.areaNo));
					}break;
					case DyConst.QuestType.PickUp:
					{
						areaName.Append(DyUtility.GetPickUpEventStageName(this.eventNo,this.areaNo));
					}break;
				}
			}

			// Quest types not listed above leave the builder empty, so the label is cleared.
			m_uiAreaName.text = areaName.ToString();
		}

	}
}
}
