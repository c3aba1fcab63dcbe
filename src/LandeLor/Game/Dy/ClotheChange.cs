/*
 * Runs the closet screen, where a chosen character's dress is changed through a ClthChngView.
 * Setup creates the equip-change runtime m_ecr that every handler reads and writes, and wires the
 * view's buttons and wear callback to this class. Start loads the menu setting assets and waits
 * for the load callback to fill the asset dictionary before handing the serif database to the
 * view. Entry builds the sorted character lists, then Co_ChangeTarget fills m_ecr for one
 * character, refreshes the list and plays a greeting voice. Pending wear changes are sent before a
 * character switch and on exit, and the loaded assets are released on exit.
 */
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class ClotheChange : StdEquipChangeBase
	{
		//-----------------------------------------------
		// Private fields
		//-----------------------------------------------
		private ClthChngView m_myView;
		/// <summary>
		/// Handle returned by GameAssetManager.Load in ExecuteStart and passed back to Unload in
		/// the exit transition.
		/// </summary>
		private int m_loadasset_hash;
		/// <summary>
		/// Loaded assets keyed by object name; stays null until co_assetload_callback runs, which
		/// is what ExecuteStart polls for.
		/// </summary>
		private Dictionary<string, Object> m_loadedAssets;
		/// <summary>
		/// When true, the next Co_RefreshView does a full Rebuild before RefreshList; set on every
		/// character change and cleared after one rebuild.
		/// </summary>
		private bool m_doRebuild = true;
		/// <summary>
		/// Every character in the chara database, sorted by the school database's character sort
		/// key and order; this is the list the selection popup shows.
		/// </summary>
		private List<CharacterData> m_charaDataList = new List<CharacterData>();
		/// <summary>
		/// Subset of m_charaDataList, in the same order, keeping characters that are attending and
		/// not in the apraxia condition; the prev and next arrows cycle through it.
		/// </summary>
		private List<CharacterData> m_reserveCharaDataList = new List<CharacterData>();
		
		//-----------------------------------------------
		// Use component
		//-----------------------------------------------
		private ClthChngView myView
		{
			// Casts the base menu view once and caches it; if the view is not a ClthChngView the
			// cast gives null and is retried on each access.
			get
			{
				if(m_myView == null)	m_myView = m_menuView as ClthChngView;
				return m_myView;
			}
		}
		
		private ClosetSerifDatabase csdb
		{
			get
			{
				// Null before the assets arrive and again after the exit transition clears the
				// dictionary.
				if(m_loadedAssets != null && m_loadedAssets.ContainsKey("ClosetSerifDatabase"))
				{
					return m_loadedAssets["ClosetSerifDatabase"] as ClosetSerifDatabase;
				}
				return null;
			}
		}
		
		//-----------------------------------------------
		// Custom Method For Inherit
		//-----------------------------------------------
		protected override IEnumerator ExecuteSetup()
		{
			var sdb = Database.Instance.school;
			// equipType, page and weaponType set here are replaced by Co_ChangeTarget once a
			// character is chosen; the two wear flags are set only here.
			m_ecr = new StudentData.EquipChangeRuntime();
			m_ecr.closetCharacterID = m_ecr.targetCharacterID;
			m_ecr.equipType = DyConst.ItemType.Weapon;
			m_ecr.page = 1;
			m_ecr.weaponType = WeaponType.Revolver; // ムダ！
			m_ecr.filterKey = sdb.closetFilterKey;
			m_ecr.sortKey = sdb.closetSortKey;
			m_ecr.sortOrder = sdb.closetSortOrder;
			m_ecr.isContainWearOnly = true;
			m_ecr.isChangerWear = true;
			
			// The callbacks below are attached only after the view reports ready.
			myView.Setup(null);
			while(!myView.isReady) yield return null;
			
			myView.onClickReset = OnClick_ResetWear;
			myView.onClickRemove = OnClick_Remove;
			myView.onClickEquipTab = OnClick_EquipTab;
			myView.onClickPrev = OnClick_PagePrev;
			myView.onClickNext = OnClick_PageNext;
			myView.onClickCloset = OnClick_CharaPage;
			myView.onClickChangeChara = OnClick_ChangeChara;
			myView.onClickChangeCharaPrev = OnClick_ChangeCharaPrev;
			myView.onClickChangeCharaNext = OnClick_ChangeCharaNext;
			myView.onClickFilterSort = OnClick_EquipFilterSort;
			
			// Wear requests from the view pass the checks in OnCallback_Wear before m_ecr changes.
			myView.onCallbackWear = OnCallback_Wear;
		}
		
		protected override IEnumerator ExecuteStart()
		{
			while (GameAssetManager.Instance.isLoading) yield return null;
			
			// Reset before loading so the poll below waits for this load and not an older
			// dictionary; the callback must be registered before Load is called.
			m_loadedAssets = null;
			GameAssetManager.Instance.loadedCallback = co_assetload_callback;
			m_loadasset_hash = GameAssetManager.Instance.Load(GameAssetManager.FileType.MenuSetting,0);
			while(m_loadedAssets == null) yield return null;
	
			// Must come after the wait, since csdb is null until the dictionary exists.
			m_myView.csdb = this.csdb;
			yield return StartCoroutine(base.ExecuteStart());
		}
		
		/// <summary>
		/// Indexes the loaded objects by name; Dictionary.Add throws if two loaded objects share a
		/// name.
		/// </summary>
		private IEnumerator co_assetload_callback(Object[] _loaded)
		{
			m_loadedAssets = new Dictionary<string, Object>();
			foreach(var a in _loaded) m_loadedAssets.Add(a.name, a);
			yield return null;
		}
		
		/// <summary>
		/// Executes the entry transition メニューが今のやつのところに設置された時、おそらく２回目以降
		/// </summary>
		/// <returns>The entry transition.</returns>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// The starting target is the character already selected on the Student root menu.
			var myRoot = TransitionManager.Get(UIAssetManager.Type.Student) as Student;
			int targetCharacterID = myRoot.selectedCharacterID;
			
			m_targetClosetPage = 1;
			// Moves the first child menu of the ClthChngBG transition to the back of the canvas,
			// so the background draws behind this menu.
			for(int i = 0; i < childMenus.Count; ++i)
			{
				var childMenu = childMenus[i];
				if(childMenu.transitionName == UIAssetManager.Type.ClthChngBG)
				{
					TransitionManager.SetCanvasBack(childMenu.gameObject);
					break;
				}
			}
			
			var sdb = Database.Instance.school;
			var cdb = Database.Instance.chara;
			
			// ソート予備リスト生成
			m_charaDataList.Clear();
			for(int i = 0; i < cdb.GetDataNum_(); ++i) m_charaDataList.Add(cdb.GetDataByIndex_(i));
			DataUtility.SortDataList(sdb.charaSortKey, sdb.charaSortOrder, m_charaDataList);
			m_reserveCharaDataList.Clear();
			for(int i = 0; i < m_charaDataList.Count; ++i)
			{
				var charaData = m_charaDataList[i];
				// Only attending characters without the apraxia condition can be reached with the
				// arrow buttons.
				if(!charaData.isApraxiaCondition && charaData.IsAttendance) m_reserveCharaDataList.Add(charaData);
			}
			
			// The target is set before the base entry transition, so the view is filled by the
			// time it appears.
			yield return StartCoroutine(Co_ChangeTarget(targetCharacterID));
		
			yield return StartCoroutine(base.ExecuteEntryTransition());
			Singleton<IndicatorController>.Instance.HideTips();
		}
		
		/// <summary>
		/// Executes the exit transition 出る時、戻る時
		/// </summary>
		/// <returns>The exit transition.</returns>
		protected override IEnumerator ExecuteExitTransition()
		{
			// A non-null csdb means the assets are still held; clearing the dictionary makes csdb
			// return null, so a second exit does not unload the same handle again.
			if(null != csdb) {
				m_loadedAssets.Clear();
				GameAssetManager.Instance.Unload(m_loadasset_hash);
			}
			
			// Sends pending wear changes before the view is taken down.
			if(m_ecr.IsChange()) yield return StartCoroutine(Co_RequestChangeWears());
			
			// コモンメニューのメニュー終了を呼び出す、コモンメニューに上下スライダーあったら消える
			DyScene.Instance.CommonMenu4Menu.slideMgr.Leave();
			
			// スライダー待ち
			if(IsVisible)
			{
				// Sub and main parts leave one after the other, each waited on through
				// isPlayTransition.
				myView.StopSerif();
				myView.LeaveSub();
				while(myView.isPlayTransition) yield return null;
				myView.LeaveMain();
				while(myView.isPlayTransition) yield return null;
			}
			while(DyScene.Instance.CommonMenu4Menu.slideMgr.isShow) yield return null;
			DyScene.Instance.PlayerManager.UnloadAnimator(4);
		}
		
		/// <summary>
		/// Raises the common menu transition menu callback event 動的キャラをやめる
		/// </summary>
		/// <returns>The common menu transition menu callback.</returns>
		protected override IEnumerator Co_CallbackComMenuTransitionMenu()
		{
			// Stops any model load the view still has running before the base class handles the
			// common menu transition.
			myView.ForceKillLoadModelTask();
			yield return StartCoroutine(base.Co_CallbackComMenuTransitionMenu());
		}
		
		/// <summary>
		/// Switches the screen to another character. Changes pending for the previous character are
		/// sent first, followed by a one-second pause. After that, selectedCharacterID is updated
		/// and m_ecr is reset to the dress list at page 1 with the saved closet filter and sort.
		/// With _dontTouch, touch apply index 1 stays off for the whole switch.
		/// </summary>
		private IEnumerator Co_ChangeTarget(int _targetCharaID, bool _dontTouch = false)
		{
			if(_dontTouch) MenuTouchManager.Instance.SetEnableApply(1, false);
			Singleton<IndicatorController>.Instance.Show();
			myView.StopSerif();
			
			if(m_ecr.IsChange())
			{
				yield return StartCoroutine(Co_RequestChangeWears());
				yield return new WaitForSeconds(1f);
			}
			
			var myRoot = TransitionManager.Get(UIAssetManager.Type.Student) as Student;
			myRoot.selectedCharacterID = _targetCharaID;
			
			var sdb = Database.Instance.school;
			
			// Makes the next list refresh rebuild the view for the new character.
			m_doRebuild = true;
			m_targetClosetPage = 1;
			m_ecr.SetupTargetCharacter(_targetCharaID);
			// The closet owner follows the new target.
			m_ecr.closetCharacterID = m_ecr.targetCharacterID;
			m_ecr.equipType = DyConst.ItemType.Dress;
			m_ecr.page = m_targetClosetPage;
			// Page size comes from how many list items the view holds.
			m_ecr.numPerPage = myView.equipListItemCount;
			m_ecr.weaponType = DyUtility.GetCharaWeaponCategory(_targetCharaID);
			m_ecr.filterKey = sdb.closetFilterKey;
			m_ecr.sortKey = sdb.closetSortKey;
			m_ecr.sortOrder = sdb.closetSortOrder;
			
			myView.SetUICamera(DyUtility.FindUICamera());
			myView.SetEquipDatabaseRuntime(m_ecr);
			
			yield return StartCoroutine(Co_ChangeList(false));
			
			yield return StartCoroutine(Co_DoneReset());
			
			// 挨拶セリフ
			var characterID = _targetCharaID;
			// Picks one greeting voice at random; Random.Range with int arguments excludes the
			// upper bound, so with 3 IDs the index is 0, 1 or 2.
			var voiceID = csdb.entrySefifIDs[Random.Range(0, csdb.entrySefifIDs.Count)];
			MenuSerifDatabase.PlayMenuVoice(characterID, voiceID);
			
			Singleton<IndicatorController>.Instance.Hide();
			// Touch is turned back on only when the switch runs to the end.
			if(_dontTouch) MenuTouchManager.Instance.SetEnableApply(1, true);
		}
		
		// すべてOKになったら終わりの関数
		protected override IEnumerator Co_DoneReset()
		{
			// Finds the costume matching the next dress and reads this character's taste from
			// charaSerifList, indexed by character ID. Unlisted costumes and IDs outside the list
			// keep Normal; for example, character 12 against a 10-entry list stays Normal.
			ClthChngConst.CostumeTaste serifTaste = ClthChngConst.CostumeTaste.Normal;
			if(null != csdb.costumeList)
			for(int i = 0; i < csdb.costumeList.Count; ++i)
			{
				var equipData = csdb.costumeList[i];
				if(equipData.equipID == m_ecr.nextStatus.wearDressID && 0 <= m_ecr.targetCharacterID && m_ecr.targetCharacterID < equipData.charaSerifList.Count)
				{
					var charaTaste = equipData.charaSerifList[m_ecr.targetCharacterID];
					serifTaste = (ClthChngConst.CostumeTaste)charaTaste.taste;
					break;
				}
			}
			var doReaction = false;
			var isLoop = false;
			// Only Ashamed and Hate give a looping reaction; Normal and Fan refresh without one.
			switch(serifTaste)
			{
				case ClthChngConst.CostumeTaste.Ashamed:
				case ClthChngConst.CostumeTaste.Hate:	doReaction = true; isLoop = true; break;
			}
			yield return StartCoroutine(Co_RefreshCharacterWear(doReaction, true, isLoop));
		}
		
		/// <summary>
		/// ビューの更新
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator Co_RefreshView()
		{
			// A rebuild runs at most once per character change, then every call only refreshes the
			// list.
			if(m_doRebuild)
			{
				m_doRebuild = false;
				myView.Rebuild();
				while(myView.isRefreshing_) yield return null;
			}
			myView.RefreshList();
			while(myView.isRefreshing_) yield return null;
		}
		
		/// <summary>
		/// キャラ側の情報リセットコルーチン
		/// </summary>
		/// <param name="_doReaction"></param>
		/// <returns>The refresh chara wear.</returns>
		private IEnumerator Co_RefreshCharacterWear(bool _doReaction, bool _onlyMotion, bool _isLoop)
		{
			// Touch apply index 1 is off only around the synchronous RefreshWear call; the
			// coroutine ends without waiting a frame.
			MenuTouchManager.Instance.SetEnableApply(1, false);
			myView.RefreshWear(_doReaction, DyConst.EquipmentType.Dress, _onlyMotion, _isLoop);
			MenuTouchManager.Instance.SetEnableApply(1, true);
			yield break;
		}

		/// <summary>
		/// Handles a request to wear the item with _dataID. Nothing changes when the item is
		/// unknown, is already worn by the target, is flagged by IsSizeNG, or is worn by another
		/// character. Otherwise the change goes into m_ecr, the item is selected in the view and
		/// the character is refreshed.
		/// </summary>
		public void OnCallback_Wear(DyConst.EquipmentType _equipType, long _dataID)
		{
			var nextWear = m_ecr.GetNextWearData(m_ecr.equipType);
			var nextWearData = m_ecr.GetDataByDataID(_dataID);
			
			if(nextWearData == null) return;									// なかった
			if(nextWearData.wearUserID == m_ecr.targetCharacterID) return;		// 着てる同じ（着る）
			if(nextWearData.IsSizeNG()) return;									// サイズ違う（フォーカス）
			if(nextWearData.wearUserID != m_ecr.targetCharacterID && nextWearData.IsWear()) return; // 別キャが着てる（着れない）
			
			// Records the change in m_ecr only; it is sent to the server later by
			// Co_RequestChangeWears.
			m_ecr.ChangeWear(m_ecr.equipType, _dataID);
			myView.SelectEquip(_dataID);
			
			// 特殊キャラで再生するセリフの適正を出す
			ClthChngConst.CostumeTaste serifTaste = ClthChngConst.CostumeTaste.Normal;
			if(null != csdb.costumeList)
			for(int i = 0; i < csdb.costumeList.Count; ++i)
			{
				var equipData = csdb.costumeList[i];
				if(equipData.equipID == m_ecr.nextStatus.wearDressID && 0 <= m_ecr.targetCharacterID && m_ecr.targetCharacterID < equipData.charaSerifList.Count)
				{
					var charaTaste = equipData.charaSerifList[m_ecr.targetCharacterID];
					serifTaste = (ClthChngConst.CostumeTaste)charaTaste.taste;
					break;
				}
			}
			var doReaction = false;
			var isLoop = false;
			switch(serifTaste)
			{
				case ClthChngConst.CostumeTaste.Ashamed:
				case ClthChngConst.CostumeTaste.Hate:	doReaction = true; isLoop = true; break;
			}
			// Started without waiting; unlike Co_DoneReset this passes onlyMotion as false.
			StartCoroutine(Co_RefreshCharacterWear(true, false, isLoop));
		}
		
		/// <summary>
		/// Opens the character selection popup over this menu, seeded with the current target and
		/// the full sorted list. A clicked character is only stored; the switch starts when the
		/// popup closes, and only if that character differs from the current target.
		/// </summary>
		public void OnClick_ChangeChara()
		{
			var selectCharaID = m_ecr.targetCharacterID;
			WindowManager.Instance.OpenOver(UIAssetManager.Type.ClthChngCharaSelPopWindow, (_window)=> 
			{
				var ctrlWindow = _window as CmnCharaSelectWindow2;
				ctrlWindow.SetSelectCharacterID(m_ecr.targetCharacterID);
				ctrlWindow.SetCharacterDataList(m_charaDataList);
				ctrlWindow.onClickChara = (int _charaID)=> 
				{
					// The handler removes itself, so only the first click in the popup is
					// recorded.
					ctrlWindow.onClickChara = null;
					selectCharaID = _charaID;
				};
				ctrlWindow.onClosed = ()=> 
				{
					ctrlWindow.onClosed = null;
					if(selectCharaID != m_ecr.targetCharacterID)
					{
						StartCoroutine(Co_ChangeTarget(selectCharaID, true));
					}
				};
			});
		}
		
		/// <summary>
		/// Past maxPageEx the page wraps back to 1; for example, Next on page 3 of 3 gives page 1.
		/// </summary>
		public override void OnClick_PageNext()
		{
			++m_ecr.page;
			if(m_ecr.maxPageEx < m_ecr.page)
			{
				m_ecr.page = 1;
			}
			StartCoroutine(Co_ChangeList(false));
		}
		
		/// <summary>
		/// Prev from page 1 wraps to maxPageEx.
		/// </summary>
		public override void OnClick_PagePrev()
		{
			--m_ecr.page;
			if(m_ecr.page < 1)
			{
				m_ecr.page = m_ecr.maxPageEx;
			}
			StartCoroutine(Co_ChangeList(false));
		}
		
		public void OnClick_ChangeCharaPrev()
		{
			OnClick_ChangeCharaArrow(-1);
		}
		
		public void OnClick_ChangeCharaNext()
		{
			OnClick_ChangeCharaArrow(1);
		}
		
		/// <summary>
		/// Finds the target in the reserve list and steps by _addIndexValue with wraparound; with 5
		/// entries, Prev from 0 gives 4 and Next from 4 gives 0. A target missing from the list
		/// leaves index at 0, so Next goes to entry 1 and Prev to the last entry.
		/// </summary>
		private void OnClick_ChangeCharaArrow(int _addIndexValue)
		{
			int index = 0;
			for(int i = 0; i < m_reserveCharaDataList.Count; ++i)
			{
				if(m_reserveCharaDataList[i].id == m_ecr.targetCharacterID)
				{
					index = i; 
					break;
				}
			}
			index += _addIndexValue;
			if(index < 0) 
					index = m_reserveCharaDataList.Count - 1; 
			if(m_reserveCharaDataList.Count <= index) 
						index = 0;
			
			StartCoroutine(Co_ChangeTarget(m_reserveCharaDataList[index].id, true));
		}
		
		/// <summary>
		/// Fills the static config of the sort popup with the closet sort keys and the current
		/// filter, sort and order as defaults, then opens the popup; OK comes back to
		/// OnClick_FilterSortPopupOK.
		/// </summary>
		public override void OnClick_EquipFilterSort()
		{
			// Cleared first because configStatus is static and shared by every use of the popup.
			CmnSortListPopupMenu.configStatus.Clear();
			CmnSortListPopupMenu.configStatus.useType = CmnSortListPopup.UseType.Sort1;
			CmnSortListPopupMenu.configStatus.sortKeys.AddRange(DataConst.CLOSET_SORT_KEYS);
			CmnSortListPopupMenu.configStatus.defaultFilterKey = m_ecr.filterKey;
			CmnSortListPopupMenu.configStatus.defaultSortKey = m_ecr.sortKey;
			CmnSortListPopupMenu.configStatus.defaultSortOrder = m_ecr.sortOrder;
			CmnSortListPopupMenu.configStatus.onClickOk = OnClick_FilterSortPopupOK;
			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.CmnSortListPopup);
		}
		
		/// <summary>
		/// Does nothing when no key changed. Otherwise the choice is saved to the school database,
		/// so later visits and Co_ChangeTarget start with it. m_ecr's list data is then dropped and
		/// the list reloads from page 1.
		/// </summary>
		public override void OnClick_FilterSortPopupOK(CmnSortListPopupMenu _popup)
		{
			if(_popup.selectedFilterKey == m_ecr.filterKey
			&& _popup.selectedSortKey == m_ecr.sortKey
			&& _popup.selectedSortOrder == m_ecr.sortOrder)
				return;
			
			var sdb = Database.Instance.school;
			sdb.closetFilterKey = _popup.selectedFilterKey;
			sdb.closetSortKey = _popup.selectedSortKey;
			sdb.closetSortOrder = _popup.selectedSortOrder;
			sdb.SaveOperationInfo();
	
			m_ecr.ClearData();
			m_ecr.filterKey = _popup.selectedFilterKey;
			m_ecr.sortKey = _popup.selectedSortKey;
			m_ecr.sortOrder = _popup.selectedSortOrder;
			m_ecr.page = 1;
			
			StartCoroutine(Co_ChangeList(false));
		}
		
	}
	
}
