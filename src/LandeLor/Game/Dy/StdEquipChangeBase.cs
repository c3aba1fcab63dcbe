/*
 * Base menu logic for changing and recycling a character's equipment, built around the shared
 * m_ecr runtime state. That state holds the target and closet characters, the item type, page,
 * filter and sort keys, and the pending equip and wear changes. Click handlers adjust it and start
 * Co_ChangeList, which reloads data and then calls the virtual hooks Co_DoneChangeList and
 * Co_RefreshView for subclasses. Recycling goes through OnCallback_Recycle, then Co_RecycleCheck's
 * confirmations, then optionally commits pending changes, and ends in Co_RecycleEquip. Menu touch
 * is switched off with SetEnableApply around asynchronous steps, and m_ecr must be assigned before
 * any handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class StdEquipChangeBase : MenuBase
	{
		protected StudentData.EquipChangeRuntime m_ecr;
		/// <summary>
		/// Page of the target character's closet, saved when another character's closet is opened
		/// and restored when the view switches back.
		/// </summary>
		protected int m_targetClosetPage = 1;

		/// <summary>
		/// Set by Co_RequestChangeEquips. Each request resets it to false first, so it ends up
		/// describing only the last request sent.
		/// </summary>
		public bool isRequestSuccess { get; private set; }

		/// <summary>
		/// Touch is off for the whole reload. The indicator is used only on request:
		/// Co_ChangeList(true) wraps the reload in Show and Hide.
		/// </summary>
		protected IEnumerator Co_ChangeList(bool _visibleIndi = false)
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			if (_visibleIndi)
			{
				Singleton<IndicatorController>.Instance.Show();
			}
			// The data update must finish before the done hook and the refresh run, so both see
			// the reloaded state.
			yield return base.StartCoroutine(this.m_ecr.RequestUpdateDatabase());
			yield return base.StartCoroutine(this.Co_DoneChangeList());
			yield return base.StartCoroutine(this.Co_RefreshView());
			if (_visibleIndi)
			{
				Singleton<IndicatorController>.Instance.Hide();
			}
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// Discards pending changes locally with no server request, then lets the subclass react
		/// and redraw.
		/// </summary>
		protected IEnumerator Co_ResetEquip()
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			this.m_ecr.ResetChanges();
			yield return base.StartCoroutine(this.Co_DoneReset());
			yield return base.StartCoroutine(this.Co_RefreshView());
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		protected IEnumerator Co_RecycleEquip(DyConst.EquipmentType equipmentType, long dataID)
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			NetClosetRecycle net = new NetClosetRecycle();
			// Maps the menu's equipment type to the network target type; any other value leaves
			// reqRecycleType at its default.
			switch (equipmentType)
			{
			case DyConst.EquipmentType.Weapon:
				net.reqRecycleType = NetClosetData.TargetType.Weapon;
				break;
			case DyConst.EquipmentType.Dress:
				net.reqRecycleType = NetClosetData.TargetType.Dress;
				break;
			case DyConst.EquipmentType.Accessory:
				net.reqRecycleType = NetClosetData.TargetType.Accessory;
				break;
			case DyConst.EquipmentType.Wing:
				net.reqRecycleType = NetClosetData.TargetType.Wing;
				break;
			default:
				break;
			}
			net.reqDataID = dataID;
			yield return base.StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
			// A zero return code counts as success and opens a single-button result popup with the
			// item name inserted into the message. The coroutine waits until the popup is no
			// longer visible. The item is looked up here, before RemoveData drops it.
			if (0L == net.returnCode)
			{
				NetOwnEquipData equipData = this.m_ecr.GetDataByDataID(dataID);
				PopupWindow sysPop = GameManager.Instance.systemPopup;
				string msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change__recycle_result");
				string equip_name = DyUtility.GetItemName(equipData.id);
				msg = string.Format(msg, equip_name);
                sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                sysPop.SetupText(string.Empty, msg);
				sysPop.onClosed = delegate
				{
					sysPop.onClosed = null;
				};
				sysPop.Open();
				while (sysPop.visible)
				{
					yield return null;
				}
			}
			// The item leaves the local list whatever the return code. After that, the common
			// menu's user info is updated if that menu exists, and the subclass hooks run.
			this.m_ecr.RemoveData(dataID);
			CommonMenu2 cm = DyScene.Instance.CommonMenu4Menu;
			if (cm != null)
			{
				cm.UpdateUserInfo();
			}
			yield return base.StartCoroutine(this.Co_DoneRecycle());
			yield return base.StartCoroutine(this.Co_RefreshView());
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// Empty hooks for subclasses, run after a list reload, a reset and a recycle respectively;
		/// Co_RefreshView follows each of them.
		/// </summary>
		protected virtual IEnumerator Co_DoneChangeList()
		{
			yield break;
		}

		protected virtual IEnumerator Co_DoneReset()
		{
			yield break;
		}

		protected virtual IEnumerator Co_DoneRecycle()
		{
			yield break;
		}

		protected virtual IEnumerator Co_RefreshView()
		{
			yield break;
		}

		/// <summary>
		/// Clicking the character whose closet is already open switches back to the target
		/// character and its saved page. Clicking any other character saves the current page and
		/// opens page 1. Example: target A on page 3; clicking B gives closet B at page 1 with 3
		/// saved, and clicking B again gives closet A at page 3. Pending changes are cleared only
		/// when this menu's transition is EquipChange.
		/// </summary>
		public void OnClick_CharaPage(int _characterID)
		{
			this.m_ecr.ClearData();
			if (this.transitionName == UIAssetManager.Type.EquipChange)
			{
				this.m_ecr.ResetChanges();
			}
			int page = 1;
			if (_characterID == this.m_ecr.closetCharacterID)
			{
				_characterID = this.m_ecr.targetCharacterID;
				page = this.m_targetClosetPage;
			}
			else
			{
				this.m_targetClosetPage = this.m_ecr.page;
			}
			this.m_ecr.closetCharacterID = _characterID;
			this.m_ecr.page = page;
			base.StartCoroutine(this.Co_ChangeList(false));
		}

		public void OnClick_WeaponPage(int _weaponID)
		{
			this.m_ecr.ClearData();
			// The incoming id is cast directly to WeaponType, and the list restarts at page 1.
			this.m_ecr.weaponType = (WeaponType)_weaponID;
			this.m_ecr.page = 1;
			base.StartCoroutine(this.Co_ChangeList(false));
		}

		/// <summary>
		/// A tab change also returns the closet to the target character; an unmatched type keeps
		/// the previous item type.
		/// </summary>
		public void OnClick_EquipTab(DyConst.EquipmentType _equipType)
		{
			this.m_ecr.ClearData();
			switch (_equipType)
			{
			case DyConst.EquipmentType.Weapon:
				this.m_ecr.equipType = DyConst.ItemType.Weapon;
				break;
			case DyConst.EquipmentType.Dress:
				this.m_ecr.equipType = DyConst.ItemType.Dress;
				break;
			case DyConst.EquipmentType.Accessory:
				this.m_ecr.equipType = DyConst.ItemType.Accessory;
				break;
			case DyConst.EquipmentType.Wing:
				this.m_ecr.equipType = DyConst.ItemType.Wing;
				break;
			}
			this.m_ecr.page = 1;
			this.m_ecr.closetCharacterID = this.m_ecr.targetCharacterID;
			base.StartCoroutine(this.Co_ChangeList(false));
		}

		/// <summary>
		/// Wraps around: with maxPage 3, page 3 goes to page 1.
		/// </summary>
		public virtual void OnClick_PageNext()
		{
			this.m_ecr.page++;
			if (this.m_ecr.maxPage < this.m_ecr.page)
			{
				this.m_ecr.page = 1;
			}
			base.StartCoroutine(this.Co_ChangeList(false));
		}

		/// <summary>
		/// Wraps the other way: page 1 goes to maxPage.
		/// </summary>
		public virtual void OnClick_PagePrev()
		{
			this.m_ecr.page--;
			if (this.m_ecr.page < 1)
			{
				this.m_ecr.page = this.m_ecr.maxPage;
			}
			base.StartCoroutine(this.Co_ChangeList(false));
		}

		public void OnClick_Remove(DyConst.EquipmentType _equipType)
		{
		}

		/// <summary>
		/// Only shows the recycle description; touch comes back when the popup closes.
		/// </summary>
		public void OnClick_Recycle()
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			string msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change_recycle_description");
			PopupWindow popup = GameManager.Instance.systemPopup;
            popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
            popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
            popup.SetupText(string.Empty, msg);
			popup.onClosed = delegate
			{
				popup.onClosed = null;
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			};
			popup.Open();
		}

		public void OnClick_ResetEquip()
		{
			this.OnClick_Reset("equip_change_reset_equip_confirm");
		}

		public void OnClick_ResetWear()
		{
			this.OnClick_Reset("equip_change_reset_wear_confirm");
		}

		/// <summary>
		/// Yes is the second button, at index 1. The choice is acted on in onClosed, so the reset
		/// coroutine starts after the popup has closed and touch is back on. No leaves pending
		/// changes untouched.
		/// </summary>
		private void OnClick_Reset(string _label)
		{
			bool doReset = false;
			string msg = Singleton<MessageManager>.Instance.GetMessage("day", _label);
			PopupWindow popup = GameManager.Instance.systemPopup;
            popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
            popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            popup.SetupText(string.Empty, msg);
			popup.onClick = delegate(int _idx)
			{
				popup.onClick = null;
				doReset = (1 == _idx);
			};
			popup.onClosed = delegate
			{
				popup.onClosed = null;
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				if (doReset)
				{
					base.StartCoroutine(this.Co_ResetEquip());
				}
			};
			popup.Open();
		}
		/// <summary>
		/// Runs the confirmations before a recycle and stops at the first refusal; an unknown data
		/// ID ends it at once. _reqChange makes it commit pending equip and wear changes before the
		/// server recycle.
		/// </summary>
		private IEnumerator Co_RecycleCheck(DyConst.EquipmentType _equipmentType, long _dataID, bool _reqChange = false)
		{
			NetOwnEquipData equipData = this.m_ecr.GetDataByDataID(_dataID);
			if (equipData == null)
			{
				yield break;
			}
			// Items of rarity 5 and above get an extra caution window; closing it without Yes
			// aborts.
			if (5 <= equipData.rarity)
			{
				bool isYes = false;
				bool isFinish = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.RecycleCautionWindow, delegate(WindowBase _window)
				{
					RecycleCautionWindow myWindow = _window as RecycleCautionWindow;
					myWindow.SetItemData(equipData.id);
					myWindow.onClickYes = delegate
					{
						myWindow.onClickYes = null;
						isYes = true;
					};
					myWindow.onClosed = delegate
					{
						myWindow.onClosed = null;
						isFinish = true;
					};
				});
				while (!isFinish)
				{
					yield return null;
				}
				if (!isYes)
				{
					yield break;
				}
			}
			bool doOtherEquipmentRecycle = true;
			// Items owned by a character other than the target need a Yes/No confirmation; an
			// ownerID of -1 skips this step.
			if (equipData.ownerID != -1L && equipData.ownerID != this.m_ecr.targetCharacterID)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
				string msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change_recycle_other_confirm");
				PopupWindow popup = GameManager.Instance.systemPopup;
                popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
                popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
                popup.SetupText(string.Empty, msg);
				popup.onClick = delegate(int _idx)
				{
					popup.onClick = null;
					doOtherEquipmentRecycle = (1 == _idx);
				};
				popup.onClosed = delegate
				{
					popup.onClosed = null;
				};
				popup.Open();
				while (popup.visible)
				{
					yield return null;
				}
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
			if (!doOtherEquipmentRecycle)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				yield break;
			}
			// The final confirmation window. The loop waits until it has closed, and only its Yes
			// leads to the recycle.
			bool doRecycle = false;
			bool isFinish2 = false;
			SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.RecycleConfirmWindow, delegate(WindowBase _window)
			{
				RecycleConfirmWindow myWindow = _window as RecycleConfirmWindow;
				myWindow.SetItemData(equipData.id);
				myWindow.onClickYes = delegate
				{
					myWindow.onClickYes = null;
					doRecycle = true;
				};
				myWindow.onClosed = delegate
				{
					myWindow.onClosed = null;
					isFinish2 = true;
				};
			});
			while (!isFinish2)
			{
				yield return null;
			}
			if (doRecycle)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
				// Equips are sent before wears, so the server has the pending changes before the
				// item is recycled.
				if (_reqChange)
				{
					yield return base.StartCoroutine(this.Co_RequestChangeEquips());
					yield return base.StartCoroutine(this.Co_RequestChangeWears());
				}
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				yield return base.StartCoroutine(this.Co_RecycleEquip(_equipmentType, _dataID));
			}
			yield break;
		}

		/// <summary>
		/// Sends one equip request per entry in changeEquipDic. A single request object is reused,
		/// with only its type, data ID and flag changed each time. A server exception is routed to
		/// OnCallback_NetExceptionFail.
		/// </summary>
		protected IEnumerator Co_RequestChangeEquips()
		{
			if (this.m_ecr == null)
			{
				yield break;
			}
			Dictionary<DyConst.ItemType, long>.Enumerator enumerator = this.m_ecr.changeEquipDic.GetEnumerator();
			NetClosetChangeCharacterEquip net = new NetClosetChangeCharacterEquip();
			net.reqCharacterID = this.m_ecr.targetCharacterID;
			while (enumerator.MoveNext())
			{
				KeyValuePair<DyConst.ItemType, long> kvp = enumerator.Current;
				switch (kvp.Key)
				{
				case DyConst.ItemType.Weapon:
					net.reqEquipType = NetClosetData.TargetType.Weapon;
					break;
				case DyConst.ItemType.Dress:
					net.reqEquipType = NetClosetData.TargetType.Dress;
					break;
				case DyConst.ItemType.Accessory:
					net.reqEquipType = NetClosetData.TargetType.Accessory;
					break;
				case DyConst.ItemType.Wing:
					net.reqEquipType = NetClosetData.TargetType.Wing;
					break;
				}
				net.reqEquipDataID = kvp.Value;
				net.reqIsEquip = true;
				this.isRequestSuccess = false;
				net.exceptionFailCallback = new Action<LanbeTix.Net.UrlRequest>(this.OnCallback_NetExceptionFail);
				yield return base.StartCoroutine(LanbeTix.SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
				if (net.returnCode == 0L)
				{
					this.isRequestSuccess = true;
				}
			}

			// Local state takes over the pending changes only when the flag is true. With an empty
			// dictionary the flag keeps whatever value the previous run left.
			if(this.isRequestSuccess)
			{ 
				this.m_ecr.ApplyNextEquipWear();
				this.m_ecr.ApplyToDatabase();
			}
		}

		/// <summary>
		/// Shows the error only once NetController reports completion, and hides the indicator
		/// first. Return codes other than the three closet codes leave the body text empty.
		/// </summary>
		private IEnumerator Co_NetExceptionFail(NetBase net)
		{
			while (!LanbeTix.SingletonBehaviour<NetController>.Instance.isCompleted)
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Hide();
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			PopupWindow popup = GameManager.Instance.systemPopup;
			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("day");
			string title = msgBank.GetMessageByLabel("equip_change_error_title", 0);
			string message = string.Empty;
			switch ((NetConst.ReturnCode)net.returnCode)
			{
			case NetConst.ReturnCode.CLOSET_NOT_EQUIP_INIT:
				message = msgBank.GetMessageByLabel("equip_change_error_initwear", 0);
				break;
			case NetConst.ReturnCode.CLOSET_NOT_EQUIP_OTHER:
				message = msgBank.GetMessageByLabel("equip_change_error_other", 0);
				break;
			case NetConst.ReturnCode.CLOSET_NOT_EQUIP:
				message = msgBank.GetMessageByLabel("equip_change_error", 0);
				break;
			}
			popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
			popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
			popup.SetupText(title, message);
			popup.onClosed = delegate
			{
				popup.onClick = null;
			};
			popup.Open();
			while (popup.visible)
			{
				yield return null;
			}
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// Adapter for the request's failure callback; the request is cast to NetBase to read its
		/// return code.
		/// </summary>
		public void OnCallback_NetExceptionFail(LanbeTix.Net.UrlRequest request)
		{
			base.StartCoroutine(this.Co_NetExceptionFail(request as NetBase));
		}

		/// <summary>
		/// Same loop as Co_RequestChangeEquips, but with reqIsEquip false and requests sent through
		/// Co_RequestNet. The changes are applied locally afterwards with no success check.
		/// </summary>
		protected IEnumerator Co_RequestChangeWears()
		{
			if (this.m_ecr == null)
			{
				yield break;
			}
			Dictionary<DyConst.ItemType, long>.Enumerator enumerator = this.m_ecr.changeWearDic.GetEnumerator();
			NetClosetChangeCharacterEquip net = new NetClosetChangeCharacterEquip();
			net.reqCharacterID = this.m_ecr.targetCharacterID;
			while (enumerator.MoveNext())
			{
				KeyValuePair<DyConst.ItemType, long> kvp = enumerator.Current;
				switch (kvp.Key)
				{
				case DyConst.ItemType.Weapon:
					net.reqEquipType = NetClosetData.TargetType.Weapon;
					break;
				case DyConst.ItemType.Dress:
					net.reqEquipType = NetClosetData.TargetType.Dress;
					break;
				case DyConst.ItemType.Accessory:
					net.reqEquipType = NetClosetData.TargetType.Accessory;
					break;
				case DyConst.ItemType.Wing:
					net.reqEquipType = NetClosetData.TargetType.Wing;
					break;
				}
				net.reqEquipDataID = kvp.Value;
				net.reqIsEquip = false;
				yield return base.StartCoroutine(this.Co_RequestNet(net));
			}
			this.m_ecr.ApplyNextEquipWear();
			this.m_ecr.ApplyToDatabase();
			yield break;
		}

		/// <summary>
		/// Entry point for recycling an item from the list. Default items, wear-only items,
		/// equipped or worn items, and items owned by another character get an explanation popup
		/// instead.
		/// </summary>
		public void OnCallback_Recycle(DyConst.EquipmentType _equipmentType, long _dataID)
		{
			NetOwnEquipData equipData = this.m_ecr.GetDataByDataID(_dataID);
			if (equipData == null)
			{
				return;
			}
			NetOwnEquipData preE = this.m_ecr.GetPreEquipData(this.m_ecr.equipType);
			NetOwnEquipData preW = this.m_ecr.GetPreWearData(this.m_ecr.equipType);
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			PopupWindow popup = GameManager.Instance.systemPopup;
			if (DyUtility.IsDefaultEquip(equipData.id) || equipData.isOnlyWear || equipData.IsEquip() || equipData.IsWear() || (equipData.ownerID != -1L && this.m_ecr.targetCharacterID != equipData.ownerID))
			{
				string msg = string.Empty;
				// Messages follow a fixed priority: default item, then equipped or worn, then
				// wear-only, then other owner.
				if (DyUtility.IsDefaultEquip(equipData.id))
				{
					msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change_recycle_not_recycle");
				}
				else if (equipData.IsEquip() || equipData.IsWear())
				{
					msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change_not_recycle_equiped");
				}
				else if (equipData.isOnlyWear)
				{
					msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_chnage_not_recycle_wear_only");
				}
				else if (this.m_ecr.targetCharacterID != equipData.ownerID)
				{
					msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change_recycle_other_warning");
				}
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                popup.SetupText(string.Empty, msg);
				popup.onClosed = delegate
				{
					popup.onClosed = null;
				};
				popup.Open();
			}
			else
			{
				// When the item is the current equip or wear for the selected item type, pending
				// changes are committed before recycling.
				bool doReqChange = false;
				if (preE != null && preE.dataID == equipData.dataID)
				{
					doReqChange = true;
				}
				else if (preW != null && preW.dataID == equipData.dataID)
				{
					doReqChange = true;
				}
				base.StartCoroutine(this.Co_RecycleCheck(_equipmentType, _dataID, doReqChange));
			}
			// Touch is turned back on as soon as the popup is opened or the check coroutine has
			// started.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// Fills the shared sort popup config from the school database's saved filter, sort key and
		/// order. It then opens the popup over the menu, with OnClick_FilterSortPopupOK as the OK
		/// callback.
		/// </summary>
		public virtual void OnClick_EquipFilterSort()
		{
			SchoolDatabase school = Database.Instance.school;
			CmnSortListPopupMenu.configStatus.Clear();
			CmnSortListPopupMenu.configStatus.useType = CmnSortListPopup.UseType.FilterSort;
			CmnSortListPopupMenu.configStatus.filterKeys.AddRange(DataConst.EQUIP_FILTER_KEYS);
			CmnSortListPopupMenu.configStatus.sortKeys.AddRange(DataConst.EQUIP_SORT_KEYS);
			CmnSortListPopupMenu.configStatus.defaultFilterKey = school.equipFilterKey;
			CmnSortListPopupMenu.configStatus.defaultSortKey = school.equipSortKey;
			CmnSortListPopupMenu.configStatus.defaultSortOrder = school.equipSortOrder;
			CmnSortListPopupMenu.configStatus.onClickOk = new Action<CmnSortListPopupMenu>(this.OnClick_FilterSortPopupOK);
			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.CmnSortListPopup, null, true);
		}

		public virtual void OnClick_FilterSortPopupOK(CmnSortListPopupMenu _popup)
		{
			// Nothing happens unless the filter, sort key or order differs from m_ecr's. A change
			// is saved to the school database, pending changes are dropped and the list reloads
			// from page 1.
			if (_popup.selectedFilterKey != this.m_ecr.filterKey || _popup.selectedSortKey != this.m_ecr.sortKey || _popup.selectedSortOrder != this.m_ecr.sortOrder)
			{
				SchoolDatabase school = Database.Instance.school;
				school.equipFilterKey = _popup.selectedFilterKey;
				school.equipSortKey = _popup.selectedSortKey;
				school.equipSortOrder = _popup.selectedSortOrder;
				school.SaveOperationInfo();
				this.m_ecr.ClearData();
				this.m_ecr.filterKey = _popup.selectedFilterKey;
				this.m_ecr.sortKey = _popup.selectedSortKey;
				this.m_ecr.sortOrder = _popup.selectedSortOrder;
				this.m_ecr.page = 1;
				this.m_ecr.ResetChanges();
				base.StartCoroutine(this.Co_ChangeList(false));
			}
		}
	}
}
