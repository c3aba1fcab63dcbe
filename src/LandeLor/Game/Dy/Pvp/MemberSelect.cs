/*
 * Runs the PvP formation menu. On entry it clears each character's status-up coefficient, reloads
 * the character list when opened from home, fetches the event briefing, and builds team 0 from the
 * briefing members before feeding the formation view and playing its appear animations. Deciding
 * refreshes conditions; if a member is down it opens the cure flow, and otherwise it rebuilds the
 * shared PvpPlayData from the team and moves to Matching with the back button disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Core;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>Member Select.</summary>
	public class MemberSelect : FormationBase
	{
		///<summary>
		///現在のイベントIDを取得する.
		///</summary>
		protected int joinedEventID	{ get { return (null != SingletonBehaviour<Database>.Instance.pvp) ? SingletonBehaviour<Database>.Instance.pvp.joinedEventID : 0; } }

		///<summary>
		///開始時전환.
		///</summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			GameManager.FadeIn(0.4f);

			Singleton<IndicatorController>.Instance.Show();
			CharacterDatabase	cdb	= SingletonBehaviour<Database>.Instance.chara;
			SchoolDatabase		sdb	= SingletonBehaviour<Database>.Instance.school;
			PvpDatabase pdb			= SingletonBehaviour<Database>.Instance.pvp;
			// Clears every character's status-up coefficient before the team is built.
			for (int i = 0; i < cdb.GetDataNum_(); i++)
			{
				CharacterData charaData	= cdb.GetDataByIndex_(i);
				charaData.status.ClearCharaStatusUpCoef();
			}

			if(null != DyScene.Instance && null != DyScene.Instance.CommonMenu4Menu)
			{
				CommonMenu2 comMenu		= DyScene.Instance.CommonMenu4Menu;
				comMenu.onClickBack		= OnClick_BackFormation;
				comMenu.slideMgr.Appear(null);
			}
	
			if (isHome)
			{
				// The character list is fetched again only when the menu was opened from home.
				yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterList()));
			}
			NetPvpBriefing netBriefing	= new NetPvpBriefing(joinedEventID);
			yield return StartCoroutine(Co_RequestNet(netBriefing));
	
			// On a briefing failure the indicator is hidden and the view never appears.
			if (false == isLatestRequestNetSuccess)
			{
				Singleton<IndicatorController>.Instance.Hide();
				yield break;
			}
			
			CreateCharaData();
			
			m_teamData.Clear();
			m_prevTeamDataList.Clear();
			m_nextTeamDataList.Clear();
			
			TeamData teamData	= new TeamData();
			teamData.no			= 0;
			// The i-th briefing member goes to slot AUTO_TEAM_LINE_POSITION_INDEX_TABLE[i]; for
			// example, if index 2 maps to slot 4 and that member is the briefing leader,
			// leaderPosition becomes 4.
			for (int i = 0; i < netBriefing.retMemberList.Count; i++)
			{
				int charaID		= netBriefing.retMemberList[i];
				int position	= AUTO_TEAM_LINE_POSITION_INDEX_TABLE[i];
				if (netBriefing.retLeaderCharaID == charaID)
				{
					teamData.leaderPosition	= position;
				}
				teamData.SetCharacterID(position, charaID);
			}
			
			m_teamData.Add(teamData);
			
			TeamData prevTeamData			= new TeamData();
			TeamData nextTeamData			= new TeamData();
			teamData.CopyTo(prevTeamData);
			teamData.CopyTo(nextTeamData);
			// Both lists are keyed by team number, and that number is 0 here, so
			// Co_DecideFormation can read the team with key 0.
			m_prevTeamDataList.Add(prevTeamData.no,	prevTeamData);
			m_nextTeamDataList.Add(nextTeamData.no,	nextTeamData);

			DataConst.FilterKey	filterKey	= sdb.charaFilterKey;
			DataConst.SortKey	sortKey		= sdb.charaSortKey;
			DataConst.SortOrder	sortOrder	= sdb.charaSortOrder;

			frmView.SetPvpInfo(joinedEventID);
			frmView.SetFilterSortKey(filterKey, sortKey, sortOrder);
			frmView.SetCharacterList(m_charaDataList, m_appliedCharaDataList);
			frmView.SetTeamList(m_teamData);
			frmView.SetFlagSearchFormation(false);
			
			// The character rebuild finishes before the team rebuild starts, and each one is
			// awaited through isRefreshing.
			frmView.RebuildCharacter();
			while (frmView.isRefreshing)
			{
				yield return null;
			}
			
			frmView.RebuildTeam(0);
			while (frmView.isRefreshing)
			{
				yield return null;
			}
			
			frmView.RefreshTeam(frmView.currentTeamData, true);
		
			frmView.SetEnableBack(false);
			// The view's own back button stays off, since the common menu's back button goes to
			// OnClick_BackFormation; the home button is shown only when the menu was not opened
			// from home.
			frmView.SetEnableHome(false == isHome);
			frmView.onClickBack	= null;
			
			Singleton<IndicatorController>.Instance.Hide();
			Singleton<IndicatorController>.Instance.HideTips();
			
			// The main panel finishes appearing before the sub panel starts.
			frmView.AppearMain();
			while (frmView.isPlayTransition)
			{
				yield return null;
			}

			frmView.AppearSub();
			while (frmView.isPlayTransition)
			{
				yield return null;
			}

		}
		
		///<summary>
		///終了時転換.
		///</summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			if(null != DyScene.Instance)
			{
				CommonMenu2 comMenu		= DyScene.Instance.CommonMenu4Menu;
				if(null != comMenu)
				{
					// Detaches the back handler before leaving, so a tap during the exit animation
					// does not start another transition.
					comMenu.onClickBack	= null;
					comMenu.slideMgr.Leave();
				}
			}
			
			if (null != frmView)
			{
				// Leaving runs in the reverse order of appearing, sub panel first and then main,
				// and afterwards waits for the common menu to finish hiding.
				frmView.LeaveSub();
				while (frmView.isPlayTransition)
				{
					yield return null;
				}
				
				frmView.LeaveMain();
				while (frmView.isPlayTransition)
				{
					yield return null;
				}
			}
			
			if(null != DyScene.Instance && null != DyScene.Instance.CommonMenu4Menu)
			{
				while (DyScene.Instance.CommonMenu4Menu.slideMgr.isShow)
				{
					yield return null;
				}
			}
		}

		///<summary>
		///編成をDecide.
		///</summary>
		private IEnumerator Co_DecideFormation()
		{
			// Locks touch slot 1 before the condition request.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			// Fresh conditions are fetched so the down check below uses current data; the view's
			// refresh calls then show those conditions.
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
			
			frmView.RefreshCharaUI();
			frmView.RefreshTeamUI();
			frmView.RefreshCurrentTeamParam();
			frmView.RefreshEffectInfo();
		
			TeamData teamData	= m_nextTeamDataList[0];
			
			bool isExistDown	= false;
			if (null != teamData)
			{
				for (int i = 0; i < teamData.GetPositionNum(); i++)
				{
					int charaID	= teamData.GetCharacterID(i);
					// -1 marks an empty slot.
					if (-1 == charaID)
					{
						continue;
					}
					
					CharacterData charaData	= GetCharacterData(charaID);
					// A single member with the apraxia condition or without attendance sends the
					// player to the cure flow instead of matching.
					if (charaData.isApraxiaCondition || (false == charaData.IsAttendance))
					{
						isExistDown	= true;
						break;
					}
				}
			}
			
			if (isExistDown)
			{
				OnClick_CureTeam();
			}
			else
			{
				CharacterDatabase	cdb	= SingletonBehaviour<Database>.Instance.chara;
				PvpDatabase			pdb	= SingletonBehaviour<Database>.Instance.pvp;
				PvpPlayData			playData	= pdb.playData;
				playData.Clear();
				pdb.userStatus.CopyTo(playData.playerStatus);

				// Members are added in slot order, and the leader is whichever member sits at
				// leaderPosition.
				for (int i = 0; i < teamData.GetPositionNum(); i++)
				{
					int charaID	= teamData.GetCharacterID(i);
					if (-1 == charaID)
					{
						continue;
					}

					CharacterData charaData	= cdb.GetData_(charaID);
					if (i == teamData.leaderPosition)
					{
						playData.playerLeaderCharaID	= charaData.id;
					}
					playData.playerMemberList.Add(charaData);
				}

				// The argument false becomes Matching's back-button flag, so the back button is
				// off on the matching screen.
				DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpMatching, true, new object[]{ false });
			}
		}
	
		/// <summary>編成をDecidethe tap한 경우</summary>
		public override void OnClick_DecideFormation()
		{
			StartCoroutine(Co_DecideFormation());
		}

		/// <summary>バックthe tap한 경우</summary>
		public void OnClick_BackFormation()
		{
			DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.PvpRootMenu, true, null);
		}
	}
}
