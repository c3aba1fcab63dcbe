/*
 * Stage button in the event's area list. At initialization it builds one background UV rect for
 * each area type from names btn_stage_01 upward, and uses an empty rect when a name has no UV
 * data. Its properties give the base list item a stage name and an area type clamped to the enum's
 * range. UpdateDisplay writes the lock message after the base display.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Dy.EventPic.Base;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class StageMenuListItem : BaseAreaListItem
	{
		[SerializeField]
		private Text		m_txtLock;
		
		public override bool InitializeFromLayout ( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout ( layout, uvMan );

			m_viewClearMark	= layout.FindViewByExId ( "sw_event_pic_btn_stage_clear" );

			var tmpStr = new StringBuilder(256);
			
			m_bgUVs = new Rect [ Utility.EnumCount< eAreaType > () ];
			for ( int i = 0; i < m_bgUVs.Length; ++i ) {
				tmpStr.Clear();
				// D2 pads the number to two digits, so index 0 looks up btn_stage_01.
				tmpStr.AppendFormat("btn_stage_{0:D2}", i + 1);
				TexUVData uvBG	= uvMan.GetUVData ( tmpStr.ToString() );
				if ( null != uvBG ) {
					m_bgUVs [ i ]	= LayoutUGUIUtility.MakeUnityUVRect ( uvBG );
				} else {
					m_bgUVs [ i ] = new Rect ( 0.0f, 0.0f, 0.0f, 0.0f );
				}
			}
			
			return true;
		}

		public int		stageIndex	{ get; set; }
		public string	LockMsg		{ get; set; }

		public enum eAreaType
		{
			Normal,
			Hard,
			VeryHard,
			Bonus,
		}

		protected override string		areaName
		{
			get {
				if ( null != areaData ) {
					// The name is built from the event ID, the area index and the stage index set
					// by the list view.
					return DyUtility.GetBigEventStageName ( eventID, areaData.index, stageIndex );
				}
				
				return string.Empty;
			}
		}

		
		protected override int			areaType
		{
			get {
				if ( null != areaData ) {
					// Out-of-range types are clamped to fit the UV array: 7 becomes 3 (Bonus) and
					// -1 becomes 0 (Normal).
					return Mathf.Clamp ( areaData.areaType, 0, Utility.EnumCount< eAreaType > () - 1 );
				}
				
				return ( int )eAreaType.Normal;
			}
		}

		public virtual void UpdateDisplay ()
		{
			base.UpdateDisplay ();
			
			if ( null != m_txtLock ) {
				m_txtLock.text			= LockMsg;
			}
		}
	}
}
