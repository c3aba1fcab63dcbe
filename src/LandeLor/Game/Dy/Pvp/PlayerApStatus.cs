/*
 * Draws the player's PvP action points and a countdown to the next recovery, reading every value
 * from the PvP section of the shared database singleton. InitializeFromLayout caches sprite UV
 * rects for the three slot states and for the held-count images 0 to 5, plus a header for the
 * timer text. UpdateDisplay sets each slot sprite and the count image, and shows the timer only
 * below the auto-recovery cap. It then restarts the countdown coroutine, which refreshes the timer
 * each frame and calls onNotifyApRecovered when the recovery time is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
	public class PlayerApStatus : LayoutUGUIScriptBase
	{
		enum AP
		{
			ON,
			OFF,
			Surplus,
		}

		[SerializeField]
		List<RawImageEx> m_uiApList = null;
		[SerializeField]
		Text m_uiRecoverTime = null;
		[SerializeField]
		RawImageEx m_uiRevoverBaseImage = null;
		[SerializeField]
		RawImageEx m_uiHaveAPQuantity = null;

		Rect[] m_apUVs = null;
		Rect[] m_haveApUVs = null;

		string m_recover_time_header = string.Empty;

		IEnumerator m_workUpdateAP = null;

		public Action onNotifyApRecovered { get; set;}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_apUVs = new Rect[Utility.EnumCount<AP>()];
			TexUVData uv = uvMan.GetUVData("ap_ap_on");
			m_apUVs[(int)AP.ON] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			uv = uvMan.GetUVData("ap_ap_off");
			m_apUVs[(int)AP.OFF] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			uv = uvMan.GetUVData("ap_ap_plus");
			m_apUVs[(int)AP.Surplus] = LayoutUGUIUtility.MakeUnityUVRect(uv);


			string header = "num_ap_{0:D2}";
			StringBuilder chkbuff = new StringBuilder(header.Length + 8);
			// The six rects are named num_ap_00 to num_ap_05, and UpdateDisplay indexes this array
			// by the current AP, so only counts 0 to 5 have an image.
			m_haveApUVs = new Rect[6]{ new Rect(), new Rect(), new Rect(), new Rect(), new Rect(), new Rect() };
			for( int i = 0; i < m_haveApUVs.Length; i++ ){
				chkbuff.Clear();
				chkbuff.AppendFormat( header, i );
				uv = uvMan.GetUVData( chkbuff.ToString() );
				m_haveApUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			}

			if( MessageManager.Instance.IsExistBank( "pvp" ) ){
				MessageBank msg_bank = MessageManager.Instance.GetBank( "pvp" );
				if( msg_bank != null ){
					m_recover_time_header = msg_bank.GetMessageByLabel( "pvp_ap_recovertime_header" );
				}
			}

			return true;
		}

		/// <summary>
		/// These getters fall back to -1 for times and 0 for counts when no PvP data is loaded; a
		/// negative recovery time keeps the countdown from starting or notifying.
		/// </summary>
		public long recoverDate
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance.pvp != null ){
					return SingletonBehaviour<Database>.Instance.pvp.userStatus.crntApRecoveryTime;
				}
				return -1;
			}
		}

		public long recoverMaxDate
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance.pvp != null ){
					return SingletonBehaviour<Database>.Instance.pvp.userStatus.allApRecoveryTime;
				}
				return -1;
			}
		}

		public int ap
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance.pvp != null ){
					return SingletonBehaviour<Database>.Instance.pvp.userStatus.crntAp;
				}
				return 0;
			}
		}

		public int apAutoRecoveryMax
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance.pvp != null ){
					return SingletonBehaviour<Database>.Instance.pvp.userStatus.maxAutoRecoveryAp;
				}
				return 0;
			}
		}

		public int apMax
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance.pvp != null ){
					return SingletonBehaviour<Database>.Instance.pvp.userStatus.maxAp;
				}
				return 0;
			}
		}

		long GetNowDate()
		{
			return TimeUtility.GetCurrentTime();
		}

		public void UpdateDisplay()
		{
			if( m_uiApList != null ){
				// This local is AP minus the auto-recovery cap. For example, with 5 AP and a cap
				// of 3 it is 2, so slots 0 and 1 use the surplus sprite, slots 2 to 4 the on
				// sprite, and the rest the off sprite. Below the cap it is negative, and only the
				// on and off sprites are used.
				int apMax = ap - apAutoRecoveryMax;
				for( int i = 0; i < m_uiApList.Count; i++ ){
					m_uiApList[i].uvRect = m_apUVs[(int)AP.OFF];
					if( i < apMax ){
						m_uiApList[i].uvRect = m_apUVs[(int)AP.Surplus];
					}else if( i < ap ){
						m_uiApList[i].uvRect = m_apUVs[(int)AP.ON];
					}
				}
			}

			if( m_uiHaveAPQuantity != null ){
				m_uiHaveAPQuantity.uvRect = m_haveApUVs[ap];
			}

			if( m_uiRecoverTime != null ){
				m_uiRecoverTime.text = string.Empty;
			}

			// The timer and its base image appear only while AP is below the auto-recovery cap.
			bool enable = ( ap < apAutoRecoveryMax ) ? true:false;
			m_uiRevoverBaseImage.enabled = enable;
			m_uiRecoverTime.enabled = enable;
			// Any running countdown is stopped so only one coroutine writes the text; a new one
			// starts only for a positive recovery time.
			if( m_workUpdateAP != null ){
				StopCoroutine( m_workUpdateAP );
			}

			if( 0 < recoverDate ){
				m_workUpdateAP = Co_UpdateAP();
				StartCoroutine( m_workUpdateAP );
			}
		}

		IEnumerator Co_UpdateAP()
		{
			long nowDate = GetNowDate();
			string remainDateText = string.Empty;
			string remainMaxDateText = string.Empty;
			// recoverDate is re-read from the database on each pass, so a changed recovery time
			// moves the loop's end; the text is refreshed once per frame until the current time
			// reaches it.
			while( nowDate < recoverDate ){
				if( 0 <= recoverMaxDate ){
					long remainMaxDate = recoverMaxDate - nowDate;
					remainMaxDateText = DyUtility.GetRemainingTimeText_HHMMSS( remainMaxDate );
				}
				if( 0 <= recoverDate ){
					long remainDate = recoverDate - nowDate;
					remainDateText = DyUtility.GetRemainingTimeText_HHMMSS( remainDate );
					if( m_uiRecoverTime != null ){
						m_uiRecoverTime.text = m_recover_time_header + remainDateText;
					}

					yield return null;

					nowDate = GetNowDate();
				}
			}
			// The notification also fires at once when the recovery time has already passed on
			// entry, since the loop is then skipped.
			if( onNotifyApRecovered != null ){
				if( 0 <= recoverDate ){	
					onNotifyApRecovered();
				}
			}
			m_workUpdateAP = null;
		}
	}
}
