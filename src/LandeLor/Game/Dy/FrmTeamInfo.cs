/*
 * Shows a team's name as text. InitializeFromLayout caches five UV rectangles for the team-name
 * image. UpdateDisplay hides that image and writes either the team's own name or a default label
 * looked up by team number.
 */
namespace LandeLor.Game.Dy
{
public class FrmTeamInfo : UIObject 
{
	[UnityEngine.SerializeField]
	private LanbeTix.Gfx.RawImageEx m_uiTeamName;
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text m_uiTeamNameText;
	private UnityEngine.Rect[] m_teamNameUVs;

	/// <summary>
	/// Indexed by team number 0 to 4.
	/// </summary>
	private static string[] m_sTeamNameLabelTbl = new string[]
	{
		"formation_team_name_00",
		"formation_team_name_01",
		"formation_team_name_02",
		"formation_team_name_03",
		"formation_team_name_04",
	};
	
	public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
	{
		base.InitializeFromLayout(layout, uvMan);

		string tempName = "total_prm_team_name_txt_{0:D2}";
		System.Text.StringBuilder builder = new System.Text.StringBuilder( tempName.Length + 8 );
		m_teamNameUVs = new UnityEngine.Rect[5];
		for(int i=0; i<m_teamNameUVs.Length; ++i)
		{
			LanbeTix.StringExtension.Clear(builder);
			// The index is formatted as 1-based with two digits. For example, i = 0 gives
			// "total_prm_team_name_txt_01".
			builder.AppendFormat(tempName, i+1);
			LanbeTix.Gfx.TexUVData uv = uvMan.GetUVData(builder.ToString());
			m_teamNameUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uv);
		}

		return true;
	}

	public LandeLor.Game.Common.TeamData teamData { get; set; }
	/// <summary>
	/// This is -1 without team data, which fails the range check below, so the text stays empty.
	/// </summary>
	public int teamNo { get { return teamData != null? teamData.no: -1; } }
	public string teamName { get { return teamData != null ? teamData.teamName : string.Empty; } }
		
	public void UpdateDisplay()
	{
		if(m_uiTeamName != null)
		{
			// The image is always disabled; only the text shows.
			m_uiTeamName.enabled = false;
		}
		if(null != m_uiTeamNameText)
		{
			string name = teamName;
			LanbeTix.MessageBank bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank( "common" );
			// For example, team 2 with an empty name gets the label "formation_team_name_02",
			// while team 7 keeps an empty name.
			if(name.Equals(string.Empty))
			{
				if(0 <= teamNo && teamNo < m_sTeamNameLabelTbl.Length)
				{
					name = bank.GetMessageByLabel(m_sTeamNameLabelTbl[teamNo], 0);
				}
			}
			else
			{

			}

			m_uiTeamNameText.text = name;
		}
	}





}
}
