/*
 * Runs the equipment-change screen for one character and drives EqpChngView through the base
 * class's shared runtime m_ecr. Entry builds the sorted character lists, fetches equip effects and
 * loads the target with Co_ChangeTarget. Tapping an item makes a provisional change and opens a
 * status window. Deciding runs Co_EquipChange, which asks before taking an item from another
 * character, sends the change, and rolls it back if the request fails. Touches outside the status
 * window close it.
 */
namespace LandeLor.Game.Dy
{
	public class EquipChange : StdEquipChangeBase, LandeLor.Game.Common.IUITouchListener
	{
		private EqpChngView m_myView;
		/// <summary>
		/// Set whenever the target or tab changes, so the next Co_RefreshView does a full Rebuild.
		/// Co_RefreshView clears it.
		/// </summary>
		private bool m_doRebuild = true;
		private System.Collections.Generic.List<LandeLor.Game.Common.CharacterData> m_charaDataList = new System.Collections.Generic.List<LandeLor.Game.Common.CharacterData>();
		/// <summary>
		/// Holds attendant characters not flagged isApraxiaCondition, in the sorted order of
		/// m_charaDataList. The prev/next arrows cycle through only these.
		/// </summary>
		private System.Collections.Generic.List<LandeLor.Game.Common.CharacterData> m_reserveCharaDataList = new System.Collections.Generic.List<LandeLor.Game.Common.CharacterData>();
		/// <summary>
		/// mSelectEquipType and mSelectDataID hold the item last accepted in OnClick_Equip.
		/// Co_EquipChange uses them when the player decides.
		/// </summary>
		private DyConst.EquipmentType mSelectEquipType;
		private long mSelectDataID = -1L;
		/// <summary>
		/// Character wearing the tapped item, or -1 when it is unequipped. A value other than the
		/// target makes Co_EquipChange ask first, and a successful change resets it to -1.
		/// </summary>
		private int mPrevEquipmentUserID = -1;
		/// <summary>
		/// Cast lazily from the base class's m_menuView and then cached.
		/// </summary>
		private EqpChngView myView
		{
			get
			{
				if(m_myView == null)
				{
					m_myView = m_menuView as EqpChngView;
				}
				return m_myView;
			}
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			// Registration while enabled lets CallbackTouch close the status window. OnDisable
			// unregisters before the base teardown.
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.UITouchManager>.Instance.RegistListener(this);
		}
		protected override void OnDisable()
		{
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.UITouchManager>.Instance.UnregistListener(this);
			base.OnDisable();
		}
		protected override System.Collections.IEnumerator ExecuteSetup()
		{
			LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			// These defaults exist before the view is set up. Co_ChangeTarget later overwrites the
			// target, paging, weapon type and keys for the real character.
			m_ecr = new LandeLor.Game.Dy.StudentData.EquipChangeRuntime();
			m_ecr.closetCharacterID = m_ecr.targetCharacterID;
			m_ecr.equipType = DyConst.ItemType.Weapon;
			m_ecr.page = 1;
			m_ecr.weaponType = LandeLor.Game.Common.WeaponType.Revolver;
			m_ecr.filterKey = sdb.equipFilterKey;
			m_ecr.sortKey = sdb.equipSortKey;
			m_ecr.sortOrder = sdb.equipSortOrder;
			m_ecr.isContainWearOnly = false;
			m_ecr.isChangerWear = false;
			myView.Setup(null);
			while(!(myView.isReady))
			{
				yield return null;
			}
			// Callbacks are attached only after the view reports ready.
			myView.onClickEquip = OnClick_Equip;
			myView.onClickReset = OnClick_ResetEquip;
			myView.onClickRecycle = OnClick_Recycle;
			myView.onClickCloset = OnClick_CharaPage;
			myView.onClickEquipTab = OnClick_EquipTab;
			myView.onClickFilterSort = OnClick_EquipFilterSort;
			myView.onClickDetailFinisher = OnClick_DetailSkill;
			myView.onClickDetailTraining = OnClick_DetailTraining;
			myView.onClickPrev = OnClick_PagePrev;
			myView.onClickNext = OnClick_PageNext;
			myView.onClickChangeChara = OnClick_ChangeChara;
			myView.onClickChangeCharaPrev = OnClick_ChangeCharaPrev;
			myView.onClickChangeCharaNext = OnClick_ChangeCharaNext;
			myView.onClickEquipStatusClose = OnClick_EquipStatusClose;
			myView.onCallbackRecycle = OnCallback_Recycle;
			myView.onClickEquipment = OnClick_EquipmentDecide;
		}
		protected override System.Collections.IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());
			CommonMenu comMenu = DyScene.Instance.CommonMenu4Menu;
			if(comMenu != null)
			{
				// Puts the shared menu's user info in Recycle mode for this screen. ExecuteEnd
				// restores the default before the base end runs.
				comMenu.SwitchUserInfoDisplay(CommonMenuUserInfo.DisplayMode.Recycle);
			}
		}
		protected override System.Collections.IEnumerator ExecuteEnd()
		{
			CommonMenu comMenu = DyScene.Instance.CommonMenu4Menu;
			if(comMenu != null)
			{
				comMenu.SetDefaultUserInfoDisplay();
			}
			yield return StartCoroutine(base.ExecuteEnd());
		}
		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			// The target comes from the Student screen's selection, and Co_ChangeTarget writes
			// every later change back to it.
			Student myRoot = TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.Student) as Student;
			int targetCharacterID = myRoot.selectedCharacterID;
			m_targetClosetPage = 1;
			LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			LandeLor.Game.Common.CharacterDatabase cdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			m_charaDataList.Clear();
			for(int i = 0; i < cdb.GetDataNum_(); i++)
			{
				m_charaDataList.Add(cdb.GetDataByIndex_(i));
			}
			// Uses the school's saved character sort, so the selection window and the arrow order
			// match.
			LandeLor.Game.Common.DataUtility.SortDataList(sdb.charaSortKey, sdb.charaSortOrder, m_charaDataList);
			m_reserveCharaDataList.Clear();
			for(int i = 0; i < m_charaDataList.Count; i++)
			{
				LandeLor.Game.Common.CharacterData data = m_charaDataList[i];
				if( ! data.isApraxiaCondition && data.IsAttendance)
				{
					m_reserveCharaDataList.Add(data);
				}
			}
			// Effects are fetched first. The base entry transition runs only after the target's
			// list has loaded.
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetClosetGetEquipEffectList()));
			yield return StartCoroutine(Co_ChangeTarget(targetCharacterID));
			yield return StartCoroutine(base.ExecuteEntryTransition());
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.HideTips();
		}
		private System.Collections.IEnumerator Co_EquipChangeConfirm()
		{
			// Prompts only when m_ecr reports changes. Button index 1 saves the last selection
			// through Co_EquipChange, and any other choice discards the changes with ResetChanges.
			if(m_ecr.IsChange())
			{
				LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");
				string title_message = msgBank.GetMessageByLabel("equip_change_equip_title");
				string message = "装備が変更されています。\n保存しますか？";
				bool isSave            = false;
				LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Double);
				popup.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
				popup.SetupText(title_message, message);
				popup.onClick = (int _idx) =>
				{
					popup.onClick = null;
					isSave        = (_idx == 1);
				};
				popup.onClosed = () =>
				{
					popup.onClosed = null;
				};
				popup.Open();
				while(popup.visible)
				{
					yield return null;
				}
				if(isSave)
				{
					yield return StartCoroutine(Co_EquipChange(mSelectEquipType, mSelectDataID));
				}
				else
				{
					m_ecr.ResetChanges();
				}
			}
			yield break;
		}
		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			// The slide menu starts leaving first. Then the view's sub and main parts leave one
			// after the other, each awaited through isPlayTransition, and the exit ends once the
			// slide menu is hidden.
			DyScene.Instance.CommonMenu4Menu.slideMgr.Leave();
			if(IsVisible)
			{
				myView.LeaveSub();
				while(myView.isPlayTransition)
				{
					yield return null;
				}
				myView.LeaveMain();
				while(myView.isPlayTransition)
				{
					yield return null;
				}
			}
			while(DyScene.Instance.CommonMenu4Menu.slideMgr.isShow)
			{
				yield return null;
			}
		}
		private System.Collections.IEnumerator Co_ChangeTarget(int _targetCharaID, bool _dontTouch = false)
		{
			// With _dontTouch, menu touch is disabled for the whole reload and enabled again at
			// the end.
			if(_dontTouch)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			}
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();
			Student myRoot = TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.Student) as Student;
			myRoot.selectedCharacterID = _targetCharaID;
			LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			// Each target change goes back to page 1 with 16 items per page, takes the character's
			// own weapon category, and reloads the filter and sort keys from school data.
			m_doRebuild = true;
			m_targetClosetPage = 1;
			m_ecr.SetupTargetCharacter(_targetCharaID);
			m_ecr.closetCharacterID = m_ecr.targetCharacterID;
			m_ecr.page = m_targetClosetPage;
			m_ecr.numPerPage = 16;
			m_ecr.weaponType = DyUtility.GetCharaWeaponCategory(_targetCharaID);
			m_ecr.filterKey = sdb.equipFilterKey;
			m_ecr.sortKey = sdb.equipSortKey;
			m_ecr.sortOrder = sdb.equipSortOrder;
			myView.SetUICamera(DyUtility.FindUICamera());
			myView.SetEquipDatabaseRuntime(m_ecr);
			// The equipment status is refreshed only after the list has loaded.
			yield return StartCoroutine(Co_ChangeList(false));
			myView.RefreshCharaEquipStatus();
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
			if(_dontTouch)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
			yield break;
		}
		protected override System.Collections.IEnumerator Co_DoneReset()
		{
			myView.RefreshCharaEquipStatus();
			yield break;
		}
		protected override System.Collections.IEnumerator Co_RefreshView()
		{
			// Does a full rebuild only on the first refresh after a target or tab change. Page
			// turns just hide the status window and refresh the list.
			if(m_doRebuild)
			{
				m_doRebuild = false;
				myView.Rebuild();
				while(myView.isRefreshing_)
				{
					yield return null;
				}
			}
			myView.HideEquipStatusWindow();
			myView.RefreshList();
			while(myView.isRefreshing_)
			{
				yield return null;
			}
			yield break;
		}
		private System.Collections.IEnumerator Co_EquipChange(DyConst.EquipmentType _equipType, long _dataID)
		{
			// Reads what is equipped in the active category. When nothing is, preDataID falls back
			// to _dataID, so the cancel path reselects the new item.
			LandeLor.Net.NetOwnEquipData preData = m_ecr.GetPreEquipDataForce(m_ecr.equipType);
			LandeLor.Net.NetOwnEquipData nextData = m_ecr.GetDataByDataID(_dataID);
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");
			if(nextData == null)
			{
				yield break;
			}
			int nextDataUserID = mPrevEquipmentUserID;
			long preDataID = _dataID;
			if(preData != null)
			{
				preDataID = preData.dataID;
			}
			LandeLor.Game.Common.CharacterDatabase cdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			string title_message = msgBank.GetMessageByLabel("equip_change_equip_title");
			string message = string.Empty;
			bool doReplace = false;
			bool doEquipChange = false;
			// There are three cases. If another character wears the item, the player is asked, and
			// Yes (index 1) sets both doEquipChange and doReplace. If IsSizeNG holds, an OK-only
			// error is shown and nothing changes. Otherwise the change goes ahead at once.
			if(nextDataUserID != -1 && m_ecr.targetCharacterID != nextDataUserID)
			{
				string chara_name = cdb.GetFullName(nextDataUserID);
				if(_equipType == DyConst.EquipmentType.Weapon)
				{
					message = msgBank.GetMessageByLabel("equip_change_weapon_swich_confirm");
					string equip_name = DyUtility.GetItemName(nextData.id);
					message = string.Format(message, equip_name, chara_name);
				}
				else
				{
					message = msgBank.GetMessageByLabel("equip_change_wear_switch_confirm");
					message = string.Format( message, chara_name );
				}
				LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Double);
				popup.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
				popup.SetupText(title_message, message);
				popup.onClick = (int _idx) =>
				{
					popup.onClick = null;
					doEquipChange = (_idx == 1);
					doReplace     = doEquipChange;
				};
				popup.onClosed = () =>
				{
					popup.onClosed = null;
				};
				popup.Open();
				while(popup.visible)
				{
					yield return null;
				}
			}
			else if(nextData.IsSizeNG())
			{
				message = msgBank.GetMessageByLabel("equip_change_wear_error_size");
				LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Single);
				popup.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.OK);
				popup.SetupText(title_message, message);
				popup.onClosed = () =>
				{
					popup.onClosed = null;
				};
				popup.Open();
				while(popup.visible)
				{
					yield return null;
				}
			}
			else
			{
				doEquipChange = true;
			}
			if(doEquipChange)
			{
				LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();
				// ChangeEquipPush before the change pairs with ChangeEquipPop on the failure
				// branch.
				m_ecr.ChangeEquipPush();
				m_ecr.ChangeEquip(m_ecr.equipType, _dataID);
				// Touch stays disabled during the request and is enabled again afterwards, whether
				// or not the request succeeded.
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
				yield return StartCoroutine(Co_RequestChangeEquips());
				if(isRequestSuccess)
				{
					myView.RefreshCharaEquipStatus();
					mPrevEquipmentUserID = -1;
					// After taking an item from another character, waits one second and fetches
					// the character list again. For weapons it then calls ChangeEquipFromUserID
					// with the previous item and the former owner, and applies the new item to the
					// target once more.
					if(doReplace && nextDataUserID != -1)
					{
						yield return new UnityEngine.WaitForSeconds(1.0f);
						yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetClosetGetCharacterList()));
						if(_equipType == DyConst.EquipmentType.Weapon)
						{
							m_ecr.ChangeEquipFromUserID(m_ecr.equipType, preDataID, nextDataUserID);
							m_ecr.ChangeEquip(m_ecr.equipType, _dataID);
						}
					}
					myView.SelectEquip(_dataID);
					myView.RefreshList();
					while(myView.isRefreshing_)
					{
						yield return null;
					}
				}
				else
				{
					m_ecr.ChangeEquipPop();
					m_ecr.ResetChanges();
				}
				LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
			else
			{
				// On No or a size error, the view reselects the currently equipped item.
				myView.SelectEquip(preDataID);
			}
			yield break;
		}
		public void OnClick_EquipmentDecide()
		{
			StartCoroutine(Co_EquipChange(mSelectEquipType, mSelectDataID));
		}
		/// <summary>
		/// Records the tapped item's current wearer. Unless IsSizeNG holds, it makes a provisional
		/// change, stores it as the pending selection, and sets isDiff unless the target already
		/// wears it. A size-NG item is still selected and shown with isDiff false, and the earlier
		/// pending selection is kept.
		/// </summary>
		public void OnClick_Equip(DyConst.EquipmentType _equipType, long _dataID)
		{
			LandeLor.Net.NetOwnEquipData preData_ = m_ecr.GetPreEquipDataForce(m_ecr.equipType);
			LandeLor.Net.NetOwnEquipData nextData = m_ecr.GetDataByDataID(_dataID);
			if(nextData == null)
			{
				return;
			}
			bool isDiff = false;
			if(nextData.IsEquip())
			{
				mPrevEquipmentUserID = nextData.equipUserID;
			}
			else
			{
				mPrevEquipmentUserID = -1;
			}
			if(nextData.IsSizeNG())
			{
			}
			else
			{
				m_ecr.ChangeEquipProvisional(m_ecr.equipType, _dataID);
				myView.RefreshCharaEquipProvisionalStatus();
				mSelectDataID = _dataID;
				mSelectEquipType = _equipType;
				if(nextData.equipUserID == m_ecr.targetCharacterID && nextData.IsEquip())
				{
					isDiff = false;
				}
				else
				{
					isDiff = true;
				}
			}
			myView.SelectEquip(_dataID);
			myView.ShowEquipStatusWindow(_dataID, isDiff);
		}
		public void OnClick_EquipTab(DyConst.EquipmentType _equipType)
		{
			// Switching tabs discards uncommitted changes and forces a full rebuild.
			m_ecr.ResetChanges();
			myView.RefreshCharaEquipStatus();
			m_doRebuild = true;
			base.OnClick_EquipTab(_equipType);
		}
		public void OnClick_EquipStatusClose()
		{
		}
		public void OnClick_ChangeChara()
		{
			int selectCharaID = m_ecr.targetCharacterID;
			// selectCharaID starts as the current target, so closing the window without picking
			// someone else changes nothing.
			LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver( LandeLor.Game.Common.UIAssetManager.Type.EqpChngCharaSelPopWindow, (LandeLor.Game.Common.WindowBase _window) =>
			{
				CmnCharaSelectWindow2 ctrlWindow = (_window as CmnCharaSelectWindow2);
				ctrlWindow.SetSelectCharacterID(m_ecr.targetCharacterID);
				ctrlWindow.SetCharacterDataList(m_charaDataList);
				ctrlWindow.onClickChara = (int _charaID) =>
				{
					ctrlWindow.onClickChara = null;
					selectCharaID = _charaID;
				};
				ctrlWindow.onClosed = () =>
				{
					ctrlWindow.onClosed = null;
					if(selectCharaID != m_ecr.targetCharacterID)
					{
						StartCoroutine(Co_ChangeTarget(selectCharaID, true));
					}
				};
			});
		}
		public override void OnClick_PageNext()
		{
			// Pages wrap around: going past maxPageEx returns to 1, and going below 1 jumps to
			// maxPageEx.
			m_ecr.page++;
			if( m_ecr.maxPageEx < m_ecr.page )
			{
				m_ecr.page = 1;
			}
			StartCoroutine( Co_ChangeList( false ));
		}
		public override void OnClick_PagePrev()
		{
			m_ecr.page--;
			if(m_ecr.page < 1)
			{
				m_ecr.page = m_ecr.maxPageEx;
			}
			StartCoroutine( Co_ChangeList( false ));
		}
		public void OnClick_ChangeCharaPrev()
		{
			OnClick_ChangeCharaArrow(-1);
		}
		public void OnClick_ChangeCharaNext()
		{
			OnClick_ChangeCharaArrow(1);
		}
		private void OnClick_ChangeCharaArrow(int _addIndexValue)
		{
			// If the target is not in the reserve list, indexNow stays 0. For example, with 5
			// entries and the target at index 4, Next wraps to 0 and Prev moves to 3.
			int indexNow = 0;
			for(int i = 0; i < m_reserveCharaDataList.Count; i++)
			{
				if(m_reserveCharaDataList[i].id == m_ecr.targetCharacterID)
				{
					indexNow = i;
					break;
				}
			}
			indexNow += _addIndexValue;
			if(indexNow < 0)
			{
				indexNow = m_reserveCharaDataList.Count - 1;
			}
			if(m_reserveCharaDataList.Count <= indexNow)
			{
				indexNow = 0;
			}
			StartCoroutine( Co_ChangeTarget(m_reserveCharaDataList[indexNow].id, true) );
		}
		public virtual void CallbackTouch(LandeLor.Game.Common.UITouchManager.State _state, LanbeTix.TouchInfo _touchInfo, System.Collections.Generic.List<UnityEngine.GameObject> _results)
		{
			// Acts only while the status popup is shown and no window or system popup is open.
			if(myView.equipStatusPopupRoot == null)
			{
				return;
			}
			if(myView.equipStatusPopupBGList == null)
			{
				return;
			}
			if(myView.equipStatusPopupRoot.gameObject.activeInHierarchy == false)
			{
				return;
			}
			if(LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.currentWindow != null)
			{
				return;
			}
			if(GameManager.Instance.systemPopup.visible)
			{
				return;
			}
			bool isWindowOutside = false;
			// Checks whether any of the latest touch-begin objects passes IsExistHierarchy against
			// the popup root. If one does, the window is hidden only when the first begin object
			// also passes it against one of the background objects. If none does, the window is
			// hidden.
			for(int i = 0; i < LanbeTix.SingletonBehaviour<LandeLor.Game.Common.UITouchManager>.Instance.latestBeginList.Count; i++)
			{
				UnityEngine.Transform targetHierarchy = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.UITouchManager>.Instance.latestBeginList[i].transform;
				if( DyUtility.IsExistHierarchy(myView.equipStatusPopupRoot, targetHierarchy) )
				{
					isWindowOutside = true;
					break;
				}
			}
			if(isWindowOutside && 0 < LanbeTix.SingletonBehaviour<LandeLor.Game.Common.UITouchManager>.Instance.latestBeginList.Count)
			{
				UnityEngine.GameObject beginGO = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.UITouchManager>.Instance.latestBeginList[0];
				isWindowOutside = false;
				UnityEngine.Transform targetHierarchy = beginGO.transform;
				for(int i = 0; i < myView.equipStatusPopupBGList.Count; i++)
				{
					if( DyUtility.IsExistHierarchy(myView.equipStatusPopupBGList[i], targetHierarchy) )
					{
						isWindowOutside = true;
						break;
					}
				}
				if( ! isWindowOutside )
				{
					return;
				}
			}
			myView.HideEquipStatusWindow();
		}
		protected override System.Collections.IEnumerator Co_CatchNetExceptionError(LandeLor.Net.NetConst.ReturnCode _returnCode, LandeLor.Net.NetBase _net)
		{
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
			if(_returnCode == LandeLor.Net.NetConst.ReturnCode.CLOSET_NOT_EQUIP) {}
			if(_returnCode == LandeLor.Net.NetConst.ReturnCode.CLOSET_EQUIP_NOT_FOUND) {}
			if(_returnCode == LandeLor.Net.NetConst.ReturnCode.CLOSET_CHARACTER_NOT_FOUND) {}
			yield break;
		}
	}
}
