/*
 * Drives an equipment-change screen: one character's stats and equipped icons, a paged list of
 * owned equipment and closet entries, a recycle drop area, and a status popup. Co_Restart loads
 * the child prefabs in order after InitializeFromLayout has resolved the layout views. Callers
 * then set the runtime data with SetEquipDatabaseRuntime, call Rebuild to resolve characters and
 * size the page buffer, and call RefreshList and the status refreshers to fill the UI. Drag, tap
 * and button events are decoded locally and forwarded through the public Action properties, which
 * the owner must assign. Co_Clear returns every loaded prefab.
 */
namespace LandeLor.Game.Dy
{
	public class EqpChngView : UIObject
	{
		private const int ITEM_NUM_PER_LINE = 4;

		[UnityEngine.SerializeField]
		private UnityEngine.RectTransform m_attachCharaStatus;

		[UnityEngine.SerializeField]
		private UnityEngine.RectTransform m_attachEquipStatus;

		[UnityEngine.SerializeField]
		private UnityEngine.RectTransform m_attachRecycle;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.RectTransform> m_attachEquipList;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<EqpEquipmentIcon> m_equipIconList;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_pageCount;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_closetTitle;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_charaLv;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_charaName;

		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_recycleImage;

		[UnityEngine.SerializeField]
		private FilterSortButton m_filterSortButton;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<EqpChngViewBtnParts> m_btnList;

		/// <summary>
		/// Loaded by Co_SetupCharaStatus and freed in Co_Clear; null outside that window.
		/// </summary>
		private CmnCharaStatusItem m_charaStatus;

		private CmnEquipStatusItem m_equipStatus;

		/// <summary>
		/// One slot per entry in m_attachEquipList, in the same order, so slot i shows
		/// m_equipMenuDataList[i] in RefreshList.
		/// </summary>
		private System.Collections.Generic.List<EqpChngEquipBoxPair> m_equipItemList;

		/// <summary>
		/// Shared runtime state for paging, sort keys, the target and closet characters and status
		/// snapshots; most refresh and drag methods read it without a null check.
		/// </summary>
		private LandeLor.Game.Dy.StudentData.EquipChangeRuntime m_ecr;

		private LandeLor.Game.Common.CharacterData m_targetCharaData;

		/// <summary>
		/// Rebuilt in Co_Rebuild from the runtime's friend id list and searched by id when a closet
		/// slot is drawn.
		/// </summary>
		private System.Collections.Generic.List<LandeLor.Game.Common.CharacterData> m_friendCharaDataList = new System.Collections.Generic.List<LandeLor.Game.Common.CharacterData>();

		/// <summary>
		/// Tab type forwarded with equip and recycle callbacks; seeded in Co_Restart and changed by
		/// OnClick_Tab.
		/// </summary>
		private DyConst.EquipmentType m_activeType;

		private DragDropBox m_recycleBox;

		private CmnListEquipItem m_dragEquipItem;

		/// <summary>
		/// Keeps its initial -1; the code shown never reads or writes it again.
		/// </summary>
		private int m_selectObjID = -1;

		/// <summary>
		/// Id of the box a drag started from; starts at -1 and is reset to 0 after a drag, and
		/// OnDrop treats any value of 0 or below as no drag.
		/// </summary>
		private int m_dragObjID = -1;

		private UnityEngine.RectTransform m_equipStatusTrans;

		private System.Collections.Generic.List<UnityEngine.RectTransform> m_equipStatusBGTransList;

		private LanbeTix.Gfx.ViewBase m_equipStatusView;

		private LanbeTix.Gfx.AbsoluteLayout m_animTabAbsView;

		private LanbeTix.Gfx.AbsoluteLayout m_animEquipStatusAbs;

		/// <summary>
		/// Index 0 holds the normal recycle artwork and index 1 the off artwork, filled in
		/// InitializeFromLayout.
		/// </summary>
		private UnityEngine.Rect[] m_recycleUVs;

		private UnityEngine.Camera m_uiCamera;

		/// <summary>
		/// Per-page buffer sized to numPerPage in Co_Rebuild and refilled by the runtime on every
		/// RefreshList.
		/// </summary>
		private LandeLor.Game.Dy.StudentData.EquipMenuData[] m_equipMenuDataList;

		private UnityEngine.Canvas m_rootCanvas;

		public System.Action<DyConst.EquipmentType, long> onClickEquip { get; set; }

		public System.Action onClickReset { get; set; }

		public System.Action onClickRecycle { get; set; }

		public System.Action<int> onClickCloset { get; set; }

		public System.Action onClickPrev { get; set; }

		public System.Action onClickNext { get; set; }

		public System.Action onClickChangeChara { get; set; }

		public System.Action onClickChangeCharaPrev { get; set; }

		public System.Action onClickChangeCharaNext { get; set; }

		public System.Action<DyConst.EquipmentType> onClickEquipTab { get; set; }

		public System.Action onClickFilterSort { get; set; }

		public System.Action<int, int> onClickDetailFinisher { get; set; }

		public System.Action<int, int> onClickDetailTraining { get; set; }

		public System.Action onClickEquipStatusClose { get; set; }

		public System.Action onClickEquipment { get; set; }

		public System.Action<DyConst.EquipmentType, long> onCallbackRecycle { get; set; }

		public override System.Collections.IEnumerator Co_Restart()
		{
			// The indicator is shown here, and nothing in this method hides it again.
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();
			// Paired with SubRefreshCount at the end so the base class can treat the whole setup
			// as one refresh.
			this.AddRefreshCount();
			// Each setup step is awaited in turn. Co_SetupEquipStatus needs m_equipStatusView from
			// InitializeFromLayout, and the final HideEquipStatusWindow needs m_equipStatus to be
			// loaded already.
			yield return base.StartCoroutine(this.Co_SetupCharaStatus());
			yield return base.StartCoroutine(this.Co_SetupEquipStatus());
			yield return base.StartCoroutine(this.Co_SetupRecycle());
			yield return base.StartCoroutine(this.Co_CommonButton());
			yield return base.StartCoroutine(this.Co_SetupEquipItems());
			// Only a weapon runtime keeps the weapon tab; any other runtime equip type selects
			// dress, and no runtime defaults to weapon.
			if (this.m_ecr == null)
			{
				this.m_activeType = DyConst.EquipmentType.Weapon;
			}
			else if (this.m_ecr.equipType == DyConst.ItemType.Weapon)
			{
				this.m_activeType = DyConst.EquipmentType.Weapon;
			}
			else
			{
				this.m_activeType = DyConst.EquipmentType.Dress;
			}
			// Texts are blanked until Rebuild and RefreshList supply real values.
			this.m_pageCount.text = string.Empty;
			this.m_closetTitle.text = string.Empty;
			this.m_charaLv.text = string.Empty;
			this.m_charaName.text = string.Empty;
			// All slots start hidden; RefreshList activates only those with menu data.
			for (int i = 0; i < this.m_equipItemList.Count; i++)
			{
				EqpChngEquipBoxPair eqpChngEquipBoxPair = this.m_equipItemList[i];
				eqpChngEquipBoxPair.gameObject.SetActive(false);
			}
			this.SwitchActiveTab();
			this.HideEquipStatusWindow();
			this.SubRefreshCount();
		}

		/// <summary>
		/// Closes the status popup before the base leave logic runs.
		/// </summary>
		protected override System.Collections.IEnumerator Co_LeaveSub()
		{
			this.HideEquipStatusWindow();
			return base.Co_LeaveSub();
		}

		/// <summary>
		/// Closes the status popup before the base hide logic runs.
		/// </summary>
		protected override System.Collections.IEnumerator Co_Hide()
		{
			this.HideEquipStatusWindow();
			return base.Co_Hide();
		}

		/// <summary>
		/// Frees each loaded prefab back to the asset manager and nulls the field, so running it
		/// twice or before setup skips what is already gone.
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			if (this.m_charaStatus != null)
			{
				yield return base.StartCoroutine(this.Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.CmnCharaStatusItem, this.m_charaStatus.gameObject));
				this.m_charaStatus = null;
			}
			if (this.m_equipStatus != null)
			{
				yield return base.StartCoroutine(this.Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.CmnEquipStatusItem, this.m_equipStatus.gameObject));
				this.m_equipStatus = null;
			}
			if (this.m_dragEquipItem != null)
			{
				// Turns raycasting back on for the drag ghost's buttons, undoing Co_SetupRecycle,
				// before the instance is freed.
				NotifyButton[] nb = this.m_dragEquipItem.GetComponentsInChildren<NotifyButton>(true);
				for (int i = 0; i < nb.Length; i++)
				{
					LanbeTix.Gfx.LayoutUGUIUtility.SetImageRaycastTarget(nb[i].gameObject, true);
				}
				yield return base.StartCoroutine(this.Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.CmnListEquipItem, this.m_dragEquipItem.gameObject));
				this.m_dragEquipItem = null;
			}
			if (this.m_recycleBox != null)
			{
				yield return base.StartCoroutine(this.Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, this.m_recycleBox.gameObject));
				this.m_recycleBox = null;
			}
			if (this.m_equipItemList != null)
			{
				for (int i = 0; i < this.m_equipItemList.Count; i++)
				{
					yield return base.StartCoroutine(this.Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.EqpChngEquipBoxPair, this.m_equipItemList[i].gameObject));
				}
				// The list is dropped entirely, so Co_SetupEquipItems must run again before
				// RefreshList can be used.
				this.m_equipItemList.Clear();
				this.m_equipItemList = null;
			}
			this.SubRefreshCount();
			yield break;
		}

		private System.Collections.IEnumerator Co_SetupCharaStatus()
		{
			// The load callback assigns the field, and the lines after the awaited load rely on it
			// being set.
			yield return base.StartCoroutine(this.Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.CmnCharaStatusItem, delegate(UnityEngine.GameObject loadObj)
			{
				this.m_charaStatus = loadObj.GetComponent<CmnCharaStatusItem>();
			}, true));
			this.m_charaStatus.useType = CmnCharaStatusItem.UseType.Normal;
			this.m_charaStatus.isVisibleName = false;
			LanbeTix.Gfx.AbsoluteLayout attachAbs = this.layoutRuntime.FindViewBase(this.m_attachCharaStatus) as LanbeTix.Gfx.AbsoluteLayout;
			// Parents the item under the attach transform and its AbsoluteLayout view, found
			// through layoutRuntime.
			DyUtility.SetParent(this.m_attachCharaStatus.transform, attachAbs, this.m_charaStatus.transform, false);
			yield break;
		}

		private System.Collections.IEnumerator Co_SetupEquipStatus()
		{
			yield return base.StartCoroutine(this.Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.CmnEquipStatusItem, delegate(UnityEngine.GameObject loadObj)
			{
				this.m_equipStatus = loadObj.GetComponent<CmnEquipStatusItem>();
			}, true));
			// Detail clicks inside the status item go through this view's handlers to the owner's
			// callbacks.
			this.m_equipStatus.onClickDetailFinisher = new System.Action<int, int>(this.OnClick_DetailFinisher);
			this.m_equipStatus.onClickDetailTraining = new System.Action<int, int>(this.OnClick_DetailTraining);
			// Starts hidden; ShowEquipStatusWindow turns both the object and its layout view on
			// together.
			this.m_equipStatus.gameObject.SetActive(false);
			this.m_equipStatusView.enabled = false;
			LanbeTix.Gfx.AbsoluteLayout attachAbs = this.layoutRuntime.FindViewBase(this.m_attachEquipStatus) as LanbeTix.Gfx.AbsoluteLayout;
			DyUtility.SetParent(this.m_attachEquipStatus.transform, attachAbs, this.m_equipStatus.transform, false);
			yield break;
		}

		private System.Collections.IEnumerator Co_SetupRecycle()
		{
			// Loads the list item used as a drag ghost that follows the pointer during a drag.
			yield return base.StartCoroutine(this.Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.CmnListEquipItem, delegate(UnityEngine.GameObject loadObj)
			{
				this.m_dragEquipItem = loadObj.GetComponent<CmnListEquipItem>();
			}, true));
			DyUtility.SetParent(base.transform, this.m_dragEquipItem.transform, false);
			this.m_dragEquipItem.gameObject.SetActive(false);
			// The ghost's buttons stop receiving raycasts so that, while under the pointer, they
			// do not block drop targets beneath.
			NotifyButton[] nb = this.m_dragEquipItem.GetComponentsInChildren<NotifyButton>(true);
			for (int i = 0; i < nb.Length; i++)
			{
				LanbeTix.Gfx.LayoutUGUIUtility.SetImageRaycastTarget(nb[i].gameObject, false);
			}
			this.m_recycleBox = null;
			// Builds the recycle drop box through the same handler wiring as list slots, so drops
			// on it reach OnDrop.
			yield return base.StartCoroutine(this.CreateDragDropBox(delegate(DragDropBox _ddBox)
			{
				this.m_recycleBox = _ddBox;
			}));
			DyUtility.SetParent(this.m_attachRecycle, this.m_recycleBox.transform, false);
			// The box is tagged as the Recycle area with zero indices; OnTapSelect and OnDrop tell
			// it apart by that area.
			this.m_recycleBox.id = EqpChngConst.GetDragDropAreaID(EqpChngConst.DragDropArea.Recycle, 0, 0, 0);
			// Locked so the recycle box acts only as a drop target and tap target.
			this.m_recycleBox.isLockDrag = true;
			this.m_recycleBox.rectTransform.anchoredPosition = new UnityEngine.Vector2(0f, 0f);
			// Fills the attach point exactly: no offset, same size.
			this.m_recycleBox.rectTransform.sizeDelta = this.m_attachRecycle.sizeDelta;
			yield break;
		}

		/// <summary>
		/// Loads one box pair per attach point, one at a time; the loop variable is advanced by
		/// hand so it stays valid across the yields.
		/// </summary>
		private System.Collections.IEnumerator Co_SetupEquipItems()
		{
			this.m_equipItemList = new System.Collections.Generic.List<EqpChngEquipBoxPair>();
			int i = 0;
			while (i < this.m_attachEquipList.Count)
			{
				EqpChngEquipBoxPair item = null;
				yield return base.StartCoroutine(this.Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.EqpChngEquipBoxPair, delegate(UnityEngine.GameObject loadObj)
				{
					item = loadObj.GetComponent<EqpChngEquipBoxPair>();
				}, true));
				UnityEngine.RectTransform attachRT = this.m_attachEquipList[i];
				// Every slot shares this view's handlers; the slot is identified later by the id
				// RefreshList stores on its box.
				item.dragDropBox.onBeginDrag = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnBeginDrag);
				item.dragDropBox.onDrag = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnDrag);
				item.dragDropBox.onEndDrag = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnEndDrag);
				item.dragDropBox.onDrop = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnDrop);
				item.dragDropBox.onDown = new System.Action<int, DragDropBox>(this.OnDown);
				item.dragDropBox.onTapSelect = new System.Action<int, DragDropBox>(this.OnTapSelect);
				item.dragDropBox.onPressSelect = new System.Action<int, DragDropBox>(this.OnPressSelect);
				item.dragDropBox.onOutFocus = new System.Action<int, DragDropBox>(this.OnOutFocus);
				this.m_equipItemList.Add(item);
				LanbeTix.Gfx.AbsoluteLayout attachAbs = this.layoutRuntime.FindViewBase(attachRT) as LanbeTix.Gfx.AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);
				i++;
			}
			yield break;
		}

		private System.Collections.IEnumerator Co_CommonButton()
		{
			// The button's sort key and order arguments reach OnClick_FilterSort but only a
			// parameterless callback is raised.
			this.m_filterSortButton.onClick = new System.Action<LandeLor.Game.Common.DataConst.SortKey, LandeLor.Game.Common.DataConst.SortOrder>(this.OnClick_FilterSort);
			yield break;
		}

		/// <summary>
		/// Resolves named layout views and texture UVs; it must run before Co_Restart, whose setup
		/// steps use m_equipStatusView.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_equipStatusView = (layout.FindViewByExId("root_1_equipment_parameter") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_animInOutAbs = (layout.FindViewByExId("root_1_equipment_chara_equipment") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_animTabAbsView = (layout.FindViewByExId("sw_equipment_select_tab_anim_base_04_01") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_animEquipStatusAbs = (layout.FindViewByExId("swtbl_equipment_parameter_parameter") as LanbeTix.Gfx.AbsoluteLayout);
			this.m_equipStatusView.enabled = false;
			this.m_equipStatusTrans = this.layoutRuntime.FindRectTransform(this.m_equipStatusView);
			this.m_equipStatusBGTransList = new System.Collections.Generic.List<UnityEngine.RectTransform>();
			// Looks up background views with ids ending 01, 02 and 03; any that are missing, or
			// have no RectTransform, are skipped, so the list can hold fewer than three.
			for (int i = 0; i < 3; i++)
			{
				string exId = string.Format("sw_equipment_info_base_{0:D2}", i + 1);
				LanbeTix.Gfx.ViewBase viewBase = layout.FindViewByExId(exId);
				if (viewBase != null)
				{
					UnityEngine.RectTransform rectTransform = this.layoutRuntime.FindRectTransform(viewBase);
					if (rectTransform != null)
					{
						this.m_equipStatusBGTransList.Add(rectTransform);
					}
				}
			}
			// Two UV rects from the atlas, chosen later by RefreshRecycleImage depending on whose
			// closet is shown.
			this.m_recycleUVs = new UnityEngine.Rect[2];
			LanbeTix.Gfx.TexUVData uvData = uvMan.GetUVData("eq_set_recycle");
			this.m_recycleUVs[0] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
			uvData = uvMan.GetUVData("eq_set_recycle_off");
			this.m_recycleUVs[1] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
			return true;
		}

		protected override System.Collections.IEnumerator Co_AppearMain()
		{
			// Reset buttons are hidden each time the screen appears, before the base appearance
			// runs.
			if (this.m_btnList != null)
			{
				for (int i = 0; i < this.m_btnList.Count; i++)
				{
					if (this.m_btnList[i].partsType == EqpChngViewBtnParts.PartsType.Reset)
					{
						this.m_btnList[i].SetVisible(false);
					}
				}
			}
			return base.Co_AppearMain();
		}

		/// <summary>
		/// Looked up from the parent hierarchy on first use and cached; drag position conversion
		/// uses it.
		/// </summary>
		private UnityEngine.Canvas rootCanvas
		{
			get
			{
				if (this.m_rootCanvas == null)
				{
					this.m_rootCanvas = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<UnityEngine.Canvas>(base.transform);
				}
				return this.m_rootCanvas;
			}
		}

		public UnityEngine.RectTransform equipStatusPopupRoot
		{
			get
			{
				return this.m_equipStatusTrans;
			}
		}

		public System.Collections.Generic.List<UnityEngine.RectTransform> equipStatusPopupBGList
		{
			get
			{
				return this.m_equipStatusBGTransList;
			}
		}

		/// <summary>
		/// Total pages are the count of owned items plus friend entries divided by numPerPage,
		/// rounded up and at least one. Example: 10 items, 3 friends, 8 per page gives ceil(13/8) =
		/// 2. Browsing another character's closet counts the items plus one entry instead, so 10
		/// items give ceil(11/8) = 2, and 0 items with no friends still give 1.
		/// </summary>
		private string pageCountText
		{
			get
			{
				if (this.m_ecr != null)
				{
					int maxPage = UnityEngine.Mathf.Max(1, UnityEngine.Mathf.CeilToInt((float)(this.m_ecr.netNumTotal + this.m_ecr.friendCharaList.Count) / (float)this.m_ecr.numPerPage));
					if (this.m_ecr.targetCharacterID != this.m_ecr.closetCharacterID)
					{
						maxPage = UnityEngine.Mathf.Max(1, UnityEngine.Mathf.CeilToInt((float)(this.m_ecr.netNumTotal + 1) / (float)this.m_ecr.numPerPage));
					}
					// The "num_per_num" message supplies the format; the current page fills the
					// first slot and the page total the second.
					string format = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "num_per_num");
					return string.Format(format, this.m_ecr.page, maxPage);
				}
				return string.Empty;
			}
		}

		private string closetName
		{
			get
			{
				if (this.m_ecr != null)
				{
					// Fills the "CLOSET_TITLE" message with the full name of the character whose
					// closet is being browsed.
					string format = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", "CLOSET_TITLE");
					return string.Format(format, LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFullName(this.m_ecr.closetCharacterID));
				}
				return string.Empty;
			}
		}

		private string charaLvText
		{
			get
			{
				if (this.m_targetCharaData != null)
				{
					return DyUtility.GetLevelText(this.m_targetCharaData.level);
				}
				return string.Empty;
			}
		}

		private string charaName
		{
			get
			{
				if (this.m_targetCharaData != null)
				{
					return LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFullName(this.m_targetCharaData.id);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Needed by GetLocalPointFromScreenPoint to turn pointer positions into canvas coordinates
		/// during drags.
		/// </summary>
		public void SetUICamera(UnityEngine.Camera _uiCamera)
		{
			this.m_uiCamera = _uiCamera;
		}

		public void SetEquipDatabaseRuntime(LandeLor.Game.Dy.StudentData.EquipChangeRuntime _ecr)
		{
			this.m_ecr = _ecr;
		}

		/// <summary>
		/// The coroutine contains no yield before it ends, so it finishes within this call and
		/// RefreshList can follow straight away.
		/// </summary>
		public void Rebuild()
		{
			base.StartCoroutine(this.Co_Rebuild());
		}

		private System.Collections.IEnumerator Co_Rebuild()
		{
			// The base class refresh flag is held on while character data and the page buffer are
			// rebuilt.
			this.isRefreshing_ = true;
			LandeLor.Game.Common.CharacterDatabase cdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			this.m_targetCharaData = cdb.GetData_(this.m_ecr.targetCharacterID);
			this.m_friendCharaDataList.Clear();
			for (int i = 0; i < this.m_ecr.friendCharaList.Count; i++)
			{
				int friendCharaID = this.m_ecr.friendCharaList[i];
				this.m_friendCharaDataList.Add(cdb.GetData_(friendCharaID));
			}
			this.m_charaLv.text = this.charaLvText;
			this.m_charaName.text = this.charaName;
			// A fresh array of numPerPage empty entries that GetEquipMenuDataListByPage fills in
			// place on every RefreshList.
			this.m_equipMenuDataList = new LandeLor.Game.Dy.StudentData.EquipMenuData[this.m_ecr.numPerPage];
			for (int i = 0; i < this.m_equipMenuDataList.Length; i++)
			{
				this.m_equipMenuDataList[i] = new LandeLor.Game.Dy.StudentData.EquipMenuData();
			}
			this.isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// Redraws the page: counter, closet title, one slot per menu entry, page arrows, recycle
		/// artwork, tab and sort key. Rebuild must have run, since it allocates the menu data
		/// buffer used here.
		/// </summary>
		public void RefreshList()
		{
			this.m_pageCount.text = this.pageCountText;
			this.m_closetTitle.text = this.closetName;
			this.m_ecr.GetEquipMenuDataListByPage(this.m_ecr.page, this.m_equipMenuDataList);
			// True when the target character is browsing its own closet; this picks the recycle
			// artwork and the slot index shift.
			bool isSelfEquip = this.m_ecr.targetCharacterID == this.m_ecr.closetCharacterID;
			int idxPlus = 0;
			// On page one of another character's closet, equip slot ids are shifted down by one.
			// Example: slot i = 2 stores 1 and 2 instead of 2 and 3.
			if (!isSelfEquip && this.m_ecr.page == 1)
			{
				idxPlus = -1;
			}
			for (int i = 0; i < this.m_equipItemList.Count; i++)
			{
				EqpChngEquipBoxPair item = this.m_equipItemList[i];
				// Slots beyond the page size stay hidden.
				if (i < this.m_equipMenuDataList.Length)
				{
					LandeLor.Game.Dy.StudentData.EquipMenuData equipMenuData = this.m_equipMenuDataList[i];
					if (equipMenuData.type == LandeLor.Game.Dy.StudentData.EquipMenuData.Type.Closet)
					{
						item.gameObject.SetActive(true);
						item.equipItem.gameObject.SetActive(false);
						item.rentalItem.gameObject.SetActive(true);
						LandeLor.Game.Common.CharacterData charaData = null;
						// A selected closet entry is drawn with the character whose closet is
						// open; other entries use the character id the menu data names. If no
						// friend matches, the entry gets a null character.
						if (equipMenuData.isClose)
						{
							for (int j = 0; j < this.m_friendCharaDataList.Count; j++)
							{
								if (this.m_friendCharaDataList[j].id == this.m_ecr.closetCharacterID)
								{
									charaData = this.m_friendCharaDataList[j];
									break;
								}
							}
						}
						else
						{
							for (int j = 0; j < this.m_friendCharaDataList.Count; j++)
							{
								if (this.m_friendCharaDataList[j].id == equipMenuData.closetCharaID)
								{
									charaData = this.m_friendCharaDataList[j];
									break;
								}
							}
						}
						item.rentalItem.isSelected = equipMenuData.isClose;
						item.rentalItem.charaData = charaData;
						item.rentalItem.friendlyBaseCharaData = this.m_targetCharaData;
						item.rentalItem.UpdateDisplay();
						item.rentalItem.onClick = new System.Action<int>(this.OnClick_Closet);
						item.dragDropBox.syncAnimButton = item.rentalItem.button;
						// Closet entries carry the List area with zero indices, so the drag
						// handlers decode no equipment position from them.
						item.dragDropBox.id = EqpChngConst.GetDragDropAreaID(EqpChngConst.DragDropArea.List, 0, 0, 0);
					}
					else if (equipMenuData.type == LandeLor.Game.Dy.StudentData.EquipMenuData.Type.Equip)
					{
						item.gameObject.SetActive(true);
						item.equipItem.gameObject.SetActive(true);
						item.rentalItem.gameObject.SetActive(false);
						item.equipItem.characterData = this.m_targetCharaData;
						item.equipItem.equipData = equipMenuData.equipData;
						item.equipItem.UpdateDisp();
						// The last argument is the shifted index plus one; the handlers subtract
						// one, so a stored value of 0 becomes -1 and is ignored by OnBeginDrag.
						item.dragDropBox.id = EqpChngConst.GetDragDropAreaID(EqpChngConst.DragDropArea.List, i + idxPlus, 0, i + idxPlus + 1);
						item.equipItem.onClickEquip = new System.Action<CmnListEquipItem>(this.OnClick_Equip);
						item.equipItem.SetIdleButton();
						// An entry is highlighted only when it is equipped and its equip user is
						// the target character.
						if (item.equipItem.equipData.IsEquip() && item.equipItem.equipData.equipUserID == this.m_targetCharaData.id)
						{
							item.equipItem.SetSelectButton();
						}
						// Lets the drag box drive the press animation of whichever button is shown
						// in this slot.
						item.dragDropBox.syncAnimButton = item.equipItem.button;
					}
					else
					{
						item.gameObject.SetActive(false);
					}
				}
				else
				{
					item.gameObject.SetActive(false);
				}
			}
			bool enablePrev = true;
			bool enableNext = true;
			// Both arrows appear together and only when maxPageEx is above 1; a single page hides
			// both.
			enableNext = (enablePrev = (1 < this.m_ecr.maxPageEx));
			this.UpdatePageArrow(enablePrev, enableNext);
			this.RefreshRecycleImage(isSelfEquip);
			this.SwitchActiveTab();
			this.m_filterSortButton.SetupKey(this.m_ecr.sortKey, this.m_ecr.sortOrder);
		}

		/// <summary>
		/// Shows the confirmed status: preStatus as the base and nextStatus as the new values, then
		/// updates the weapon, dress and wing icons from nextStatus.
		/// </summary>
		public void RefreshCharaEquipStatus()
		{
			LandeLor.Game.Common.CharacterStatusData preStatus = null;
			LandeLor.Game.Common.CharacterStatusData nextStatus = null;
			if (this.m_ecr != null)
			{
				preStatus = this.m_ecr.preStatus;
				nextStatus = this.m_ecr.nextStatus;
			}
			this.RefreshCharacterStatus(preStatus, nextStatus);
			this.RefreshCharacterEquip(nextStatus.equipWeaponID, nextStatus.equipWeaponLv);
			this.RefreshCharacterEquip(nextStatus.equipDressID, nextStatus.equipDressLv);
			this.RefreshCharacterEquip(nextStatus.equipWingID, nextStatus.equipWingLv);
		}

		/// <summary>
		/// Same as RefreshCharaEquipStatus but compares against the provisional status, the one
		/// shown before a change is confirmed.
		/// </summary>
		public void RefreshCharaEquipProvisionalStatus()
		{
			LandeLor.Game.Common.CharacterStatusData preStatus = null;
			LandeLor.Game.Common.CharacterStatusData nextStatus = null;
			if (this.m_ecr != null)
			{
				preStatus = this.m_ecr.preStatus;
				nextStatus = this.m_ecr.provStatus;
			}
			this.RefreshCharacterStatus(preStatus, nextStatus);
			this.RefreshCharacterEquip(nextStatus.equipWeaponID, nextStatus.equipWeaponLv);
			this.RefreshCharacterEquip(nextStatus.equipDressID, nextStatus.equipDressLv);
			this.RefreshCharacterEquip(nextStatus.equipWingID, nextStatus.equipWingLv);
		}

		/// <summary>
		/// Opens the status popup for the slot showing the given data id and shows or hides the
		/// equip decide buttons.
		/// </summary>
		public void ShowEquipStatusWindow(long _dataID, bool _equipEnable)
		{
			this.m_equipStatus.gameObject.SetActive(true);
			this.m_equipStatusView.enabled = true;
			int segment = 0;
			EqpChngEquipBoxPair pair = null;
			for (int i = 0; i < this.m_equipItemList.Count; i++)
			{
				EqpChngEquipBoxPair item = this.m_equipItemList[i];
				if (item.equipItem.dataID == _dataID)
				{
					// Slots are taken in groups of four to pick the popup's animation position.
					// Example: slot 6 gives segment 1; an id not found leaves segment 0.
					segment = i / 4;
					pair = item;
					break;
				}
			}
			for (int i = 0; i < this.m_btnList.Count; i++)
			{
				if (this.m_btnList[i].partsType == EqpChngViewBtnParts.PartsType.EquipDecide)
				{
					this.m_btnList[i].enabled = _equipEnable;
					this.m_btnList[i].SetVisible(_equipEnable);
				}
			}
			this.m_animEquipStatusAbs.StartSiblingAnimGoStop(segment, segment);
			this.m_equipStatus.useType = CmnEquipStatusItem.UseType.Change;
			// If no slot holds the id, the popup gets null equipment data and still refreshes.
			if (pair != null)
			{
				this.m_equipStatus.equipData = pair.equipItem.equipData.equipLvData;
			}
			else
			{
				this.m_equipStatus.equipData = null;
			}
			this.m_equipStatus.UpdateDisplay();
		}

		public void HideEquipStatusWindow()
		{
			this.m_equipStatus.gameObject.SetActive(false);
			this.m_equipStatusView.enabled = false;
		}

		/// <summary>
		/// Highlights the active slot whose data id matches and resets every other active slot to
		/// idle; hidden slots are left as they are.
		/// </summary>
		public void SelectEquip(long _dataID)
		{
			for (int i = 0; i < this.m_equipItemList.Count; i++)
			{
				EqpChngEquipBoxPair item = this.m_equipItemList[i];
				if (item.gameObject.activeSelf)
				{
					if (item.equipItem.dataID == _dataID)
					{
						item.equipItem.SetSelectButton();
					}
					else
					{
						item.equipItem.SetIdleButton();
					}
					item.equipItem.UpdateDisp();
				}
			}
		}

		/// <summary>
		/// Feeds the status item the previous status as its base and the new totals as the add
		/// values. Next values are shown if any of the five stats the item reports differs from its
		/// new total.
		/// </summary>
		private void RefreshCharacterStatus(LandeLor.Game.Common.CharacterStatusData _preStatus, LandeLor.Game.Common.CharacterStatusData _nextStatus)
		{
			this.m_charaStatus.charaStatus = _preStatus;
			this.m_charaStatus.isVisibleName = false;
			this.m_charaStatus.addHp = (int)_nextStatus.netTotalHP;
			this.m_charaStatus.addAttack = (int)_nextStatus.netTotalAttack;
			this.m_charaStatus.addDefense = (int)_nextStatus.netTotalDefense;
			this.m_charaStatus.addEvasion = (int)_nextStatus.netTotalEvasion;
			this.m_charaStatus.addPrecision = (int)_nextStatus.netTotalPrecision;
			if (this.m_charaStatus.hp != this.m_charaStatus.addHp || this.m_charaStatus.attack != this.m_charaStatus.addAttack || this.m_charaStatus.defense != this.m_charaStatus.addDefense || this.m_charaStatus.evasion != this.m_charaStatus.addEvasion || this.m_charaStatus.precision != this.m_charaStatus.addPrecision)
			{
				this.m_charaStatus.isVisibleNextValues = true;
			}
			else
			{
				this.m_charaStatus.isVisibleNextValues = false;
			}
			// A new total lower than the previous total is stored as its negative. Example:
			// previous HP 120 and new HP 100 give addHp = -100; a new HP of 130 stays 130.
			if (this.m_charaStatus.addHp < (int)_preStatus.netTotalHP)
			{
				this.m_charaStatus.addHp *= -1;
			}
			if (this.m_charaStatus.addAttack < (int)_preStatus.netTotalAttack)
			{
				this.m_charaStatus.addAttack *= -1;
			}
			if (this.m_charaStatus.addDefense < (int)_preStatus.netTotalDefense)
			{
				this.m_charaStatus.addDefense *= -1;
			}
			if (this.m_charaStatus.addEvasion < (int)_preStatus.netTotalEvasion)
			{
				this.m_charaStatus.addEvasion *= -1;
			}
			if (this.m_charaStatus.addPrecision < (int)_preStatus.netTotalPrecision)
			{
				this.m_charaStatus.addPrecision *= -1;
			}
			this.m_charaStatus.UpdateDisplay();
		}

		/// <summary>
		/// Finds the icon slot for the item type of the given equipment id. Types outside the four
		/// listed fall back to weapon. Only the first icon of that type is updated.
		/// </summary>
		private void RefreshCharacterEquip(int _equipID, int _version)
		{
			DyConst.EquipmentType equipType = DyConst.EquipmentType.Weapon;
			switch (DyConst.GetItemType(_equipID))
			{
			case DyConst.ItemType.Weapon:
				equipType = DyConst.EquipmentType.Weapon;
				break;
			case DyConst.ItemType.Dress:
				equipType = DyConst.EquipmentType.Dress;
				break;
			case DyConst.ItemType.Accessory:
				equipType = DyConst.EquipmentType.Accessory;
				break;
			case DyConst.ItemType.Wing:
				equipType = DyConst.EquipmentType.Wing;
				break;
			}
			for (int i = 0; i < this.m_equipIconList.Count; i++)
			{
				EqpEquipmentIcon icon = this.m_equipIconList[i];
				if (icon.type == equipType)
				{
					icon.equipID = _equipID;
					icon.version = _version;
					icon.UpdateDisplay();
					break;
				}
			}
		}

		private void RefreshRecycleImage(bool _isMine)
		{
			// Skips quietly when the image or the UVs have not been set up.
			if (this.m_recycleImage == null)
			{
				return;
			}
			if (this.m_recycleUVs == null)
			{
				return;
			}
			// Own closet shows the normal artwork (index 0); another character's closet shows the
			// off artwork (index 1).
			this.m_recycleImage.uvRect = ((!_isMine) ? this.m_recycleUVs[1] : this.m_recycleUVs[0]);
		}

		private void SwitchActiveTab()
		{
			DyConst.EquipmentType showTabType = DyConst.EquipmentType.Weapon;
			// Only weapon and dress runtimes switch tabs; any other equip type, or no runtime,
			// shows the weapon tab.
			if (this.m_ecr != null)
			{
				switch (this.m_ecr.equipType)
				{
				case DyConst.ItemType.Weapon:
					showTabType = DyConst.EquipmentType.Weapon;
					break;
				case DyConst.ItemType.Dress:
					showTabType = DyConst.EquipmentType.Dress;
					break;
				}
			}
			if (this.m_animTabAbsView != null)
			{
				switch (showTabType)
				{
				case DyConst.EquipmentType.Weapon:
					this.m_animTabAbsView.StartSiblingAnimGoStop("1");
					break;
				case DyConst.EquipmentType.Dress:
					this.m_animTabAbsView.StartSiblingAnimGoStop("2");
					break;
				}
			}
			for (int i = 0; i < this.m_btnList.Count; i++)
			{
				EqpChngViewBtnParts parts = this.m_btnList[i];
				if (parts.partsType != EqpChngViewBtnParts.PartsType.Tab)
				{
					continue;
				}
				// The tab already on show is made untouchable, and every other tab can be touched.
				parts.SetEnableTouch(!(parts.tabType == showTabType));
			}
		}

		private void UpdatePageArrow(bool _enablePrev, bool _enableNext)
		{
			for (int i = 0; i < this.m_btnList.Count; i++)
			{
				EqpChngViewBtnParts parts = this.m_btnList[i];
				if (parts.partsType == EqpChngViewBtnParts.PartsType.Arrow)
				{
					if (parts.arrowType == EqpChngViewBtnParts.ArrowType.Prev)
					{
						parts.SetVisible(_enablePrev);
					}
					else if (parts.arrowType == EqpChngViewBtnParts.ArrowType.Next)
					{
						parts.SetVisible(_enableNext);
					}
				}
			}
		}

		/// <summary>
		/// Requests the prefab and waits a frame at a time until the load callback delivers it; if
		/// it never does, this coroutine does not finish.
		/// </summary>
		private System.Collections.IEnumerator CreateDragDropBox(System.Action<DragDropBox> callback)
		{
			UnityEngine.GameObject go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, delegate(UnityEngine.GameObject loadGo)
			{
				go = loadGo;
			});
			while (go == null)
			{
				yield return null;
			}
			DragDropBox comp = go.GetComponent<DragDropBox>();
			// Resets the pooled box, then wires the same handlers the list slots use before
			// handing it to the caller.
			comp.Reset();
			comp.onBeginDrag = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnBeginDrag);
			comp.onDrag = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnDrag);
			comp.onEndDrag = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnEndDrag);
			comp.onDrop = new System.Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData>(this.OnDrop);
			comp.onDown = new System.Action<int, DragDropBox>(this.OnDown);
			comp.onTapSelect = new System.Action<int, DragDropBox>(this.OnTapSelect);
			comp.onPressSelect = new System.Action<int, DragDropBox>(this.OnPressSelect);
			comp.onOutFocus = new System.Action<int, DragDropBox>(this.OnOutFocus);
			if (callback != null)
			{
				callback(comp);
			}
			yield break;
		}

		private void GetLocalPointFromScreenPoint(UnityEngine.Vector2 screenPoint, out UnityEngine.Vector2 localPoint)
		{
			// Converts into the root canvas's local space with the camera given to SetUICamera,
			// which is the space the drag ghost is positioned in.
			UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(this.rootCanvas.GetComponent<UnityEngine.RectTransform>(), screenPoint, this.m_uiCamera, out localPoint);
		}

		public void OnDown(int id, DragDropBox ddBox)
		{
			EqpChngConst.DragDropArea area = EqpChngConst.GetDragDropArea(id);
			int areaIndex = EqpChngConst.GetDragDropAreaIndex(id);
			int listIndex = EqpChngConst.GetDragDropListIndex(id);
			int dataIndex = EqpChngConst.GetDragDropDataIndex(id);
			dataIndex--;
			if (dataIndex < 0)
			{
				return;
			}
		}

		public void OnTapSelect(int id, DragDropBox ddBox)
		{
			EqpChngConst.DragDropArea area = EqpChngConst.GetDragDropArea(id);
			int areaIndex = EqpChngConst.GetDragDropAreaIndex(id);
			int listIndex = EqpChngConst.GetDragDropListIndex(id);
			int dataIndex = EqpChngConst.GetDragDropDataIndex(id);
			dataIndex--;
			// A tap on the recycle box raises onClickRecycle; taps on other areas do nothing here.
			if (area == EqpChngConst.DragDropArea.Recycle && this.onClickRecycle != null)
			{
				this.onClickRecycle();
			}
		}

		public void OnPressSelect(int id, DragDropBox ddBox)
		{
			EqpChngConst.DragDropArea area = EqpChngConst.GetDragDropArea(id);
			int areaIndex = EqpChngConst.GetDragDropAreaIndex(id);
			int listIndex = EqpChngConst.GetDragDropListIndex(id);
			int dataIndex = EqpChngConst.GetDragDropDataIndex(id);
			dataIndex--;
			if (dataIndex < 0)
			{
				return;
			}
		}

		public void OnOutFocus(int id, DragDropBox ddBox)
		{
			EqpChngConst.DragDropArea area = EqpChngConst.GetDragDropArea(id);
			int areaIndex = EqpChngConst.GetDragDropAreaIndex(id);
			int listIndex = EqpChngConst.GetDragDropListIndex(id);
			int dataIndex = EqpChngConst.GetDragDropDataIndex(id);
			dataIndex--;
			if (dataIndex < 0)
			{
				return;
			}
		}

		/// <summary>
		/// Starts a drag from a list slot: records the source id, looks up the equipment at the
		/// decoded index on the current page, and shows the ghost at the pointer.
		/// </summary>
		public void OnBeginDrag(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData)
		{
			EqpChngConst.DragDropArea area = EqpChngConst.GetDragDropArea(id);
			int areaIndex = EqpChngConst.GetDragDropAreaIndex(id);
			int listIndex = EqpChngConst.GetDragDropListIndex(id);
			int dataIndex = EqpChngConst.GetDragDropDataIndex(id);
			// The stored index is one-based; a decoded value below zero means the box holds no
			// equipment, so no drag is started.
			dataIndex--;
			if (dataIndex < 0)
			{
				return;
			}
			this.m_dragObjID = id;
			int idxPlus = 0;
			// This shift applies only after page one of another character's closet.
			if (this.m_ecr.targetCharacterID != this.m_ecr.closetCharacterID && 1 < this.m_ecr.page)
			{
				idxPlus = -1;
			}
			LandeLor.Net.NetOwnEquipData netOwnEquipData = this.m_ecr.GetDataByPage(this.m_ecr.page, dataIndex, idxPlus);
			UnityEngine.Vector2 pos = UnityEngine.Vector2.zero;
			this.GetLocalPointFromScreenPoint(pointerEventData.position, out pos);
			// The ghost is raised by half its height so it sits above the pointer.
			pos.y += this.m_dragEquipItem.size.y * 0.5f;
			this.m_dragEquipItem.gameObject.SetActive(true);
			this.m_dragEquipItem.equipData = netOwnEquipData;
			this.m_dragEquipItem.UpdateDisp();
			this.m_dragEquipItem.transform.localPosition = pos;
		}

		/// <summary>
		/// Moves the ghost to follow the pointer, with the same half-height offset as OnBeginDrag.
		/// </summary>
		public void OnDrag(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData)
		{
			UnityEngine.Vector2 pos = UnityEngine.Vector2.zero;
			this.GetLocalPointFromScreenPoint(pointerEventData.position, out pos);
			pos.y += this.m_dragEquipItem.size.y * 0.5f;
			this.m_dragEquipItem.transform.localPosition = pos;
		}

		public void OnEndDrag(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData)
		{
			// Clearing the id to 0 makes a later OnDrop for this drag do nothing.
			this.m_dragObjID = 0;
			this.m_dragEquipItem.gameObject.SetActive(false);
		}

		public void OnDrop(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData)
		{
			// Drops with no drag in progress are ignored, whether the id is still the initial -1
			// or the 0 left by an earlier drag.
			if (this.m_dragObjID <= 0)
			{
				return;
			}
			EqpChngConst.DragDropArea dragDropArea = EqpChngConst.GetDragDropArea(this.m_dragObjID);
			int areaIndex1 = EqpChngConst.GetDragDropAreaIndex(this.m_dragObjID);
			int listIndex1 = EqpChngConst.GetDragDropListIndex(this.m_dragObjID);
			int dataIndex1 = EqpChngConst.GetDragDropDataIndex(this.m_dragObjID);
			dataIndex1--;
			EqpChngConst.DragDropArea recycle = EqpChngConst.GetDragDropArea(id);
			int areaIndex2 = EqpChngConst.GetDragDropAreaIndex(id);
			int listIndex2 = EqpChngConst.GetDragDropListIndex(id);
			int dataIndex2 = EqpChngConst.GetDragDropDataIndex(id);
			dataIndex2--;
			// Only a drag from a list slot onto the recycle box raises onCallbackRecycle with the
			// active tab and the dragged equipment's data id.
			if (dragDropArea == EqpChngConst.DragDropArea.List && recycle == EqpChngConst.DragDropArea.Recycle && this.onCallbackRecycle != null)
			{
				int idxPlus = 0;
				if (this.m_ecr.targetCharacterID != this.m_ecr.closetCharacterID && 1 < this.m_ecr.page)
				{
					idxPlus = -1;
				}
				LandeLor.Net.NetOwnEquipData netOwnEquipData = this.m_ecr.GetDataByPage(this.m_ecr.page, dataIndex1, idxPlus);
				this.onCallbackRecycle(this.m_activeType, netOwnEquipData.dataID);
			}
			// Whatever the result, the drag state is cleared and the ghost hidden.
			this.m_dragObjID = 0;
			this.m_dragEquipItem.gameObject.SetActive(false);
		}

		public void OnClick_Equip(CmnListEquipItem equipItem)
		{
			if (this.onClickEquip != null)
			{
				// Forwards the active tab and the clicked item's data id.
				this.onClickEquip(this.m_activeType, equipItem.dataID);
			}
		}

		public void OnClick_Equipment()
		{
			// The status window close callback is raised only when an equipment callback is
			// assigned.
			if (this.onClickEquipment != null)
			{
				this.onClickEquipment();
				this.OnClick_EquipStatusClose();
			}
		}

		public void OnClick_Tab(DyConst.EquipmentType type)
		{
			// The active type is updated first, so drags and equip clicks after this use the new
			// tab even with no callback assigned.
			this.m_activeType = type;
			if (this.onClickEquipTab != null)
			{
				this.onClickEquipTab(this.m_activeType);
			}
		}

		public void OnClick_Closet(int _charaID)
		{
			if (this.onClickCloset != null)
			{
				this.onClickCloset(_charaID);
			}
		}

		public void OnClick_Arrow(EqpChngViewBtnParts.ArrowType _arrowType)
		{
			// Prev and Next map to their own callbacks; any other arrow value does nothing.
			switch (_arrowType)
			{
			case EqpChngViewBtnParts.ArrowType.Prev:
				if (this.onClickPrev != null)
				{
					this.onClickPrev();
				}
				break;
			case EqpChngViewBtnParts.ArrowType.Next:
				if (this.onClickNext != null)
				{
					this.onClickNext();
				}
				break;
			}
		}

		public void OnClick_Reset()
		{
			if (this.onClickReset != null)
			{
				this.onClickReset();
			}
		}

		public void OnClick_DetailFinisher(int _skillID, int _skillLv)
		{
			if (this.onClickDetailFinisher != null)
			{
				this.onClickDetailFinisher(_skillID, _skillLv);
			}
		}

		public void OnClick_DetailTraining(int _trainingID, int _trainingLv)
		{
			if (this.onClickDetailTraining != null)
			{
				this.onClickDetailTraining(_trainingID, _trainingLv);
			}
		}

		public void OnClick_EquipStatusClose()
		{
			if (this.onClickEquipStatusClose != null)
			{
				this.onClickEquipStatusClose();
			}
		}

		public void OnClick_ChangeChara()
		{
			if (this.onClickChangeChara != null)
			{
				this.onClickChangeChara();
			}
		}

		public void OnClick_ChangeCharaArrow(EqpChngViewBtnParts.ArrowType _arrowType)
		{
			// Same mapping as OnClick_Arrow, but for switching between characters instead of
			// pages.
			switch (_arrowType)
			{
			case EqpChngViewBtnParts.ArrowType.Prev:
				if (this.onClickChangeCharaPrev != null)
				{
					this.onClickChangeCharaPrev();
				}
				break;
			case EqpChngViewBtnParts.ArrowType.Next:
				if (this.onClickChangeCharaNext != null)
				{
					this.onClickChangeCharaNext();
				}
				break;
			}
		}

		public void OnClick_FilterSort(LandeLor.Game.Common.DataConst.SortKey _sortKey, LandeLor.Game.Common.DataConst.SortOrder _sortOrder)
		{
			// The chosen sort key and order are not forwarded; the owner gets a bare notification.
			if (this.onClickFilterSort != null)
			{
				this.onClickFilterSort();
			}
		}
	}
}
