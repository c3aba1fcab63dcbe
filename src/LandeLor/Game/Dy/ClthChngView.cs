/*
 * Drives the clothes-change screen: a list of equipment slots and friend-closet entries beside a
 * 3D character that a camera renders into a RawImage, with items dressed onto the character by
 * dragging them onto it. Co_Restart builds the render texture, camera, drag clone, drop box on the
 * model and slot prefabs, and Co_Clear releases them. SetEquipDatabaseRuntime must come first,
 * then Rebuild, after which RefreshList fills the slots for the current page of m_ecr. RefreshWear
 * reloads the model and can play a costume reaction through RefreshAll, which chains Co_RefreshUI
 * and Co_RefreshModel. Button and drop handlers turn UI input into the public callbacks, and
 * Update spins the model from touch drags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy {

	public class ClthChngView : UIObject {

		/// <summary>
		/// Per-taste wait times set in the inspector; Co_RefreshModel picks one of these by the
		/// CostumeTaste read from the closet serif data.
		/// </summary>
		[SerializeField]
		private float m_reactionWaitTimeNormal = 3.0f;
		[SerializeField]
		private float m_reactionWaitTimeFan = 3.0f;
		[SerializeField]
		private float m_reactionWaitTimeAshamed = 3.0f;
		[SerializeField]
		private float m_reactionWaitTimeHate = 3.0f;

		//SerializeField.
		[SerializeField]
		private List<RectTransform> m_attachEquipList = null;
		/// <summary>
		/// List of attach points: Co_SetupEquipItems creates one ClthChngWearBoxPair per entry in
		/// the attach list above, so its length sets the number of slots on a page.
		/// </summary>
		[SerializeField]
		private FilterSortButton m_filterSortButton = null;
		[SerializeField]
		private LanbeTix.Gfx.RawImageEx m_modelImage = null;
		[SerializeField]
		private UnityEngine.UI.Text m_uiLevel = null;
		[SerializeField]
		private UnityEngine.UI.Text m_uiName = null;
		[SerializeField]
		private UnityEngine.UI.Text m_pageCount = null;
		[SerializeField]
		private List<ClthChngViewBtnParts> m_btnList = null;

		//Private.
		private List<ClthChngWearBoxPair> m_equipItemList = null;
		/// <summary>
		/// Character being dressed, looked up by Rebuild from m_ecr.targetCharacterID; its id is
		/// the source of targetCharacterID.
		/// </summary>
		private CharacterData m_targetCharaData = null;
		/// <summary>
		/// Friend characters from m_ecr.friendCharaList, refilled by Rebuild and searched by
		/// RefreshList to fill closet entries.
		/// </summary>
		private List<CharacterData> m_friendCharaDataList = new List<CharacterData>();
		/// <summary>
		/// Shared runtime state supplied by SetEquipDatabaseRuntime; paging, sort state, character
		/// ids and equipment data are all read from it, so Rebuild and RefreshList need it set.
		/// </summary>
		private StudentData.EquipChangeRuntime m_ecr = null;
		private CmnListRemoveItem m_removeItem = null;
		private DragDropBox m_modelBox = null;
		/// <summary>
		/// Single hidden item shown under the finger during a drag; OnBeginDrag copies the dragged
		/// equipment into it and OnEndDrag or OnDrop hide it again.
		/// </summary>
		private CmnClotheListItem m_dragEquipItem = null;
		private RenderTexture m_modelRenderTexture = null;
		private Camera m_modelCamera = null;
		private DyConst.EquipmentType m_activeType = DyConst.EquipmentType.Dress; //とりあえず服モード.
		private int m_selectObjID = -1;
		/// <summary>
		/// Drag-drop id of the item being dragged; OnBeginDrag sets it, and any value of zero or
		/// less means no drag is active, which OnDrop and UpdateRotation check.
		/// </summary>
		private int m_dragObjID = -1;
		/// <summary>
		/// Euler rotation of the model, reset to 200 degrees of yaw on each model load and then
		/// changed by UpdateRotation.
		/// </summary>
		private Vector3 mRot = Vector3.zero;
		/// <summary>
		/// Handles of the running refresh coroutines, kept so RefreshAll and ForceKillLoadModelTask
		/// can stop them before new work starts.
		/// </summary>
		private IEnumerator m_workAllRefresh = null;
		private IEnumerator m_workRefreshUI = null;
		private IEnumerator m_workRefreshModel = null;
		private DyConst.EquipmentType m_reactionEquipType = DyConst.EquipmentType.Num; // 使用されないので適当な値を入れておく.

		/// <summary>
		/// Speech-bubble manager fetched in Co_Restart from the scene's talk manager; StopSerif and
		/// the reaction playback use it, so neither may run before Co_Restart.
		/// </summary>
		private DyFukidashiManager m_fukidashiMgr = null;

		// 外部管理アニメーションタブ.
		private LanbeTix.Gfx.AbsoluteLayout m_animTabAbsView = null;

		// UI用Camera.
		private Camera m_uiCamera = null;

		//------------------------------.

		private LandeLor.Game.Dy.StudentData.EquipMenuData[] m_equipMenuDataList = null;
		/// <summary>
		/// Lazily filled cache for the rootCanvas property.
		/// </summary>
		private Canvas m_rootCanvas = null;
		private bool m_isRefresingModel = false;
		private bool m_isPlayingReaction = false;
		/// <summary>
		/// Reaction options stored by RefreshWear and read later by Co_RefreshModel, since that
		/// coroutine takes no arguments.
		/// </summary>
		private bool m_doReaction = false;
		private bool m_onlyMotion = false;
		private bool m_isLoop = false;

		//------------------------------.

		//Event.
		public System.Action<DyConst.EquipmentType> onClickRemove { get; set; }
		public System.Action onClickReset { get; set; }
		public System.Action<int> onClickCloset { get; set; }
		public System.Action onClickPrev { get; set; }
		public System.Action onClickNext { get; set; }
		public System.Action onClickFilterSort { get; set; }
		public System.Action<DyConst.EquipmentType> onClickEquipTab { get; set; }
		public System.Action onClickChangeChara { get; set; }
		public System.Action onClickChangeCharaPrev { get; set; }
		public System.Action onClickChangeCharaNext { get; set; }
		/// <summary>
		/// Raised by OnDrop when an item from the list is dropped on the character, with the active
		/// tab type and the item's dataID.
		/// </summary>
		public System.Action<DyConst.EquipmentType, long> onCallbackWear { get; set; }
		/// <summary>
		/// Serif database read by Co_RefreshModel to find costume tastes and reaction lines; it
		/// must be set before a reaction is requested.
		/// </summary>
		public ClosetSerifDatabase csdb { protected get; set; }
		//------------------------------.

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			// Base setup runs first so the layout lookups below can find their views.
			base.InitializeFromLayout(layout, uvMan);

			// The root view is kept in the inherited m_animInOutAbs; the tab animation view is
			// kept for SwitchActiveTab.
			this.m_animInOutAbs = layout.FindViewByExId("root_1_closet_equipment_select") as LanbeTix.Gfx.AbsoluteLayout;

			this.m_animTabAbsView = layout.FindViewByExId("sw_equipment_select_tab_anim_base_04_01") as LanbeTix.Gfx.AbsoluteLayout;

			LanbeTix.Gfx.ViewBase vb = layout.FindViewByExId("sw_equipment_select_tab");
			// FindViewByExId's result is used without a null check, so the layout must contain
			// this view id.
			vb.enabled = false;

			return true;
		}

		//------------------------------.
		protected override void Update() {
			base.Update();
			// Runs every frame after the base update so touch drags keep turning the model.
			this.UpdateRotation();
		}

		//------------------------------.
		public override IEnumerator Co_Restart() {

			// AddRefreshCount and SubRefreshCount bracket the whole setup so the count returns to
			// its start once every step below has finished.
			this.AddRefreshCount();

			// The steps run one after another: the camera and render texture, the drag clone and
			// model drop box, the remove button, the filter button, then the list slots.
			yield return this.StartCoroutine(
				this.Co_SetupCharacter()
			);
			yield return this.StartCoroutine(
				Co_SetupRecycle()
			);
			yield return this.StartCoroutine(
				this.Co_SetupRemoveItem()
			);
			yield return this.StartCoroutine(
				this.Co_CommonButton()
			);
			yield return this.StartCoroutine(
				this.Co_SetupEquipItems()
			);

			// Clear.
			this.m_uiName.text = string.Empty;
			// Slots stay hidden and the name empty until Rebuild and RefreshList supply data.
			for(int i = 0; i < this.m_equipItemList.Count; ++i) {
				ClthChngWearBoxPair item = this.m_equipItemList[i];
				item.gameObject.SetActive(false);
			}
			this.m_fukidashiMgr = DyScene.Instance.TalkManager.FukidashiObj.GetComponent<DyFukidashiManager>();
			// Both page arrows start hidden; RefreshList shows them again when there is more than
			// one page.
			UpdatePageArrow(false, false);

			this.SubRefreshCount();

			yield break;
		}

		//------------------------------.
		public override IEnumerator Co_Clear() {

			this.AddRefreshCount();

			// Stopping the refresh coroutines first keeps a model load from reaching the camera or
			// slots while they are being released.
			this.ForceKillLoadModelTask();

			// Model用Camera.
			if(this.m_modelCamera != null) {

				// The camera is detached from the render texture before either is freed, and the
				// texture is destroyed only after the camera is gone.
				this.m_modelCamera.targetTexture = null;
                yield return this.StartCoroutine(
					this.Co_FreePrefab(UIAssetManager.Type.MenuModelCamera, this.m_modelCamera.gameObject)
				);
				this.m_modelCamera = null;

			}

			// RenderTexture.
			if(this.m_modelRenderTexture != null) {

				Destroy(this.m_modelRenderTexture);
				this.m_modelRenderTexture = null;

			}

			if(this.m_dragEquipItem != null) {
                // Co_SetupRecycle turned raycasts off on this item's buttons; they are turned back
                // on before the object is released through Co_FreePrefab.
                NotifyButton[] nb = this.m_dragEquipItem.GetComponentsInChildren<NotifyButton>(true);
                for (int i = 0; i < nb.Length; ++i) {
                    nb[i].gameObject.SetImageRaycastTarget(true);
                }

				yield return this.StartCoroutine(
					this.Co_FreePrefab(UIAssetManager.Type.CmnClotheListItem, this.m_dragEquipItem.gameObject)
				);
				this.m_dragEquipItem = null;
			}

			if(this.m_modelBox != null) {

				yield return this.StartCoroutine(
					this.Co_FreePrefab(UIAssetManager.Type.DragDropBox, this.m_modelBox.gameObject)
				);
				this.m_modelBox = null;

			}

			if(this.m_removeItem != null) {

				yield return this.StartCoroutine(
					this.Co_FreePrefab(UIAssetManager.Type.CmnClotheListRemoveItem, this.m_removeItem.gameObject)
				);
				this.m_removeItem = null;

			}

			// Each slot is released in turn, waiting for each release to finish, and the list is
			// then set to null, which makes equipListItemCount return 0.
			if(this.m_equipItemList != null) {

				for(int i = 0; i < this.m_equipItemList.Count; ++i) {

					yield return this.StartCoroutine(
						this.Co_FreePrefab(UIAssetManager.Type.ClthChngWearBoxPair, this.m_equipItemList[i].gameObject)
					);

				}
				this.m_equipItemList.Clear();
				this.m_equipItemList = null;
			}

			this.SubRefreshCount();

            yield break;
		}

		/// <summary>
		/// Stops any running refresh coroutines; the UI and model handles are also cleared so a
		/// later refresh starts from nothing.
		/// </summary>
		public void ForceKillLoadModelTask() {

			if(this.m_workAllRefresh != null) {

				this.StopCoroutine(this.m_workAllRefresh);

			}

			if(this.m_workRefreshUI != null) {

				this.StopCoroutine(this.m_workRefreshUI);
				this.m_workRefreshUI = null;

			}

			if(this.m_workRefreshModel != null) {

				this.StopCoroutine(this.m_workRefreshModel);
				this.m_workRefreshModel = null;

			}

		}

		//------------------------------.
		private IEnumerator Co_SetupCharacter() {

			// The model image's sizeDelta sets the texture size in pixels, so a 400 by 600 image
			// gives a 400x600 texture with a 24-bit depth buffer.
			RectTransform atariRT = this.m_modelImage.GetComponent<RectTransform>();

			// RenderTexture.
			this.m_modelRenderTexture = new RenderTexture((int)atariRT.sizeDelta.x, (int)atariRT.sizeDelta.y, 24);
			this.m_modelRenderTexture.enableRandomWrite = false;
			this.m_modelImage.texture = this.m_modelRenderTexture;

			// Model用Camera.
            yield return this.StartCoroutine(
				this.Co_LoadUIObjectPref(UIAssetManager.Type.MenuModelCamera,
					delegate(GameObject loadObj) {
						this.m_modelCamera = loadObj.GetComponent<Camera>();
					}
				)
			);

			// Fixed framing for the model: the camera sits 0.6 up and 1.6 back, looking straight
			// ahead with a 45 degree field of view.
			this.m_modelCamera.transform.localPosition = new Vector3(0.0f, 0.6f, -1.6f);
			this.m_modelCamera.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			this.m_modelCamera.fieldOfView = 45.0f;

			// RenderTextureと紐づけ.
			this.m_modelCamera.targetTexture = this.m_modelRenderTexture;

			// 親決め(カメラじゃないと動かないので).
			this.m_modelCamera.gameObject.name += "-ClthCngView";
			// The name suffix marks this view's camera among objects under the asset manager's
			// transform, which becomes its parent.
			this.m_modelCamera.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);

			yield break;
		}

		//------------------------------.
		private IEnumerator Co_SetupRecycle() {

			// ドラッグするときに複製する用.
			yield return this.StartCoroutine(
				this.Co_LoadUIObjectPref(
					UIAssetManager.Type.CmnClotheListItem,
					delegate(GameObject loadObj) {
						// Pointer events on the clone are turned off below so that, while it
						// follows the finger, raycasts pass through to the drop target beneath it.
						this.m_dragEquipItem = loadObj.GetComponent<CmnClotheListItem>();
					}
				)
			);

			DyUtility.SetParent(this.transform, this.m_dragEquipItem.transform, false);
			this.m_dragEquipItem.gameObject.SetActive(false);

            NotifyButton[] nb = this.m_dragEquipItem.GetComponentsInChildren<NotifyButton>(true);
            for (int i = 0; i < nb.Length; ++i) {
                nb[i].gameObject.SetImageRaycastTarget(false);
            }
            
			// キャラモデルへのDD機構.
			this.m_modelBox = null;
			// CreateDragDropBox loads the box and wires the same drag handlers as the list slots
			// before handing it back here.
			yield return this.StartCoroutine(
				this.CreateDragDropBox(
					delegate(DragDropBox _ddBox) {
						this.m_modelBox = _ddBox;
					}
				)
			);
			DyUtility.SetParent(this.m_modelImage.transform, this.m_modelBox.transform, false);

			// The model box gets the Character area id, which OnDrop checks as the target for
			// wearing an item; isLockDrag and the matching size make the whole model image a drop
			// area.
			this.m_modelBox.id = ClthChngConst.GetDragDropAreaID(ClthChngConst.DragDropArea.Character, 0, 0, 0);
			this.m_modelBox.isLockDrag = true;
			this.m_modelBox.rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
			this.m_modelBox.rectTransform.sizeDelta = this.m_modelImage.rectTransform.sizeDelta;

			yield break;
		}

		//------------------------------.
		private IEnumerator Co_SetupRemoveItem() {

			// 外すボタン.
			yield return this.StartCoroutine(
				this.Co_LoadUIObjectPref(
					UIAssetManager.Type.CmnClotheListRemoveItem,
					delegate(GameObject loadObj) {
						this.m_removeItem = loadObj.GetComponent<CmnListRemoveItem>();
					}
				)
			);
			// The remove button routes to OnClick_Remove, which reports the active equipment type.
			this.m_removeItem.onClickRemove = this.OnClick_Remove;
		}

		//------------------------------.
		private IEnumerator Co_CommonButton() {
			this.m_filterSortButton.onClick = this.OnClick_FilterSort;

			yield break;
		}

		//------------------------------.
		private IEnumerator Co_SetupEquipItems() {
			this.m_equipItemList = new List<ClthChngWearBoxPair>();

			// Each slot is loaded, wired to the shared drag handlers and then parented under its
			// attach point together with that point's layout view.
			for(int i = 0; i < m_attachEquipList.Count; ++i) {

				ClthChngWearBoxPair item = null;
				yield return this.StartCoroutine(
					this.Co_LoadUIObjectPref(UIAssetManager.Type.ClthChngWearBoxPair,
						delegate(GameObject loadObj) {
							item = loadObj.GetComponent<ClthChngWearBoxPair>();
						}
					)
				);

				item.dragDropBox.onBeginDrag = this.OnBeginDrag;
				item.dragDropBox.onDrag = this.OnDrag;
				item.dragDropBox.onEndDrag = this.OnEndDrag;
				item.dragDropBox.onDrop = this.OnDrop;
				item.dragDropBox.onDown = this.OnDown;
				item.dragDropBox.onTapSelect = this.OnTapSelect;
				item.dragDropBox.onPressSelect = this.OnPressSelect;
				item.dragDropBox.onOutFocus = this.OnOutFocus;

				this.m_equipItemList.Add(item);

				RectTransform attachRT = this.m_attachEquipList[i];
				LanbeTix.Gfx.AbsoluteLayout attachAbs = (
					layoutRuntime.FindViewBase(attachRT) as LanbeTix.Gfx.AbsoluteLayout
				);
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);
			}
		}

		//------------------------------.
		private Canvas rootCanvas {
			get {
				// Searched for among the parents only on first use; later calls return the cached
				// canvas.
				if(this.m_rootCanvas == null) {

					this.m_rootCanvas = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<Canvas>(this.transform);

				}

				return this.m_rootCanvas;
			}
		}

		//------------------------------.
		public int equipListItemCount {
			get {
				int retv = 0;

				if(this.m_equipItemList != null) {

					retv = this.m_equipItemList.Count;

				}

				return retv;
			}
		}

		//------------------------------.
		private int targetCharacterID {
			get {
				// -1 stands for no target, and Co_RefreshModel stops early on it.
				int retv = -1;

				if(this.m_targetCharaData != null) {
					retv = this.m_targetCharaData.id;
				}

				return retv;
			}
		}

		private CharacterStatusData currentCharaStatus
		{
			get
			{
				CharacterStatusData retv = null;

				if (this.m_ecr != null)
				{
					// Returns the status the character will have after the pending change, which
					// is what the model and reactions show.
					retv = this.m_ecr.nextStatus;
				}

				return  retv;
			}
		}

		//------------------------------.
		public bool isRefresingModel {
			get {
				return this.m_isRefresingModel;
			}
		}

		//------------------------------.
		public bool isPlayingReaction {
			get {
				return this.m_isPlayingReaction;
			}
		}

		//------------------------------.
		private string pageCountText {
			get {
				string retv = string.Empty;

				if(this.m_ecr != null) {

					// Pages count the owned items plus one entry per friend closet, rounded up and
					// never below 1: 10 items and 2 friends at 6 per page give ceil(12/6) = 2.
					int maxPage = Mathf.Max(1, Mathf.CeilToInt((float)(this.m_ecr.netNumTotal + this.m_ecr.friendCharaList.Count)/ (float)this.m_ecr.numPerPage));
					// When a friend's closet is open, only one extra entry is counted instead of
					// every friend: 10 items at 6 per page give ceil(11/6) = 2; with no items the
					// result is still 1.
					if (this.m_ecr.targetCharacterID != this.m_ecr.closetCharacterID) {
						maxPage = Mathf.Max(1, Mathf.CeilToInt((float)(this.m_ecr.netNumTotal + 1) / (float)this.m_ecr.numPerPage));
					}


					string baseText = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "num_per_num");
					// The message "common/num_per_num" takes the current page and the page count
					// as its two format arguments.
					retv = string.Format(baseText, this.m_ecr.page, maxPage);
				}

				return retv;
			}
		}

		//------------------------------.
		public void SetUICamera(Camera _uiCamera) {
			this.m_uiCamera = _uiCamera;
		}

		//------------------------------.
		public void SetEquipDatabaseRuntime(StudentData.EquipChangeRuntime _ecr) {
			this.m_ecr = _ecr;
		}

		//------------------------------.
		public void Rebuild() {
			this.StartCoroutine(this.Co_Rebuild());
		}

		/// <summary>
		/// Needs m_ecr set; it loads the target and friend character data and allocates numPerPage
		/// reusable menu entries that RefreshList refills on each page change.
		/// </summary>
		private IEnumerator Co_Rebuild() {

			this.isRefreshing_ = true;

			//------------------------------.
			CharacterDatabase cdb = LanbeTix.SingletonBehaviour<Database>.Instance.chara;

			//------------------------------.
			this.m_targetCharaData = cdb.GetData_(this.m_ecr.targetCharacterID);
			
			//------------------------------.
			this.m_friendCharaDataList.Clear();
			for(int i = 0; i < this.m_ecr.friendCharaList.Count; ++i) {

				int friendCharaID = this.m_ecr.friendCharaList[i];
				// GetData_ results are stored as returned, and RefreshList reads their id without
				// a null check.
				this.m_friendCharaDataList.Add(cdb.GetData_(friendCharaID));

			}
			//------------------------------.
			this.m_uiName.text = cdb.GetFullName(this.m_targetCharaData.id);

			//------------------------------.
			this.m_equipMenuDataList = new StudentData.EquipMenuData[this.m_ecr.numPerPage];
			for(int i = 0; i < this.m_equipMenuDataList.Length; ++i) {

				this.m_equipMenuDataList[i] = new StudentData.EquipMenuData();

			}
			//------------------------------.
			this.isRefreshing_ = false;
			yield break;
		}

		//------------------------------.
		public void RefreshList() {

			//------------------------------.
			this.m_pageCount.text = this.pageCountText;

			//------------------------------.
			this.m_ecr.GetEquipMenuDataListByPage(this.m_ecr.page, this.m_equipMenuDataList);

			// Viewing another character's closet on page 1 shifts the slot ids by -1, since that
			// page holds the closet entry first.
			bool needSkip = (this.m_ecr.targetCharacterID == this.m_ecr.closetCharacterID);
			int offset = 0;
			if (!needSkip && this.m_ecr.page == 1) {
				offset = -1;
			}

			//------------------------------.
			for(int i = 0; i < this.m_equipItemList.Count; ++i) {
				ClthChngWearBoxPair item = this.m_equipItemList[i];

				//------------------------------.
				if(i < this.m_equipMenuDataList.Length) {
					LandeLor.Game.Dy.StudentData.EquipMenuData equipMenuData = this.m_equipMenuDataList[i];

					//------------------------------.
					if(equipMenuData.type == LandeLor.Game.Dy.StudentData.EquipMenuData.Type.Closet) {
						//------------------------------.
						item.gameObject.SetActive(true);
						item.dragDropBox.gameObject.SetActive(false);
						item.equipItem.gameObject.SetActive(false);
						item.rentalItem.gameObject.SetActive(true);

						//------------------------------.
						CharacterData rentalCharaData = null;
						// An open closet entry shows the friend whose closet is currently shown;
						// otherwise it shows the friend that owns the entry, and the data stays
						// null if no friend matches.
						if(equipMenuData.isClose) {

							for(int j = 0; j < this.m_friendCharaDataList.Count; ++j) {

								if(this.m_friendCharaDataList[j].id == this.m_ecr.closetCharacterID) {

									rentalCharaData = this.m_friendCharaDataList[j];
									break;

								}
							}

						} else {

							for(int j = 0; j < this.m_friendCharaDataList.Count; ++j) {

								if(this.m_friendCharaDataList[j].id == equipMenuData.closetCharaID) {

									rentalCharaData = this.m_friendCharaDataList[j];
									break;

								}
							}

						}

						//------------------------------.
						item.rentalItem.isSelected = equipMenuData.isClose;
						item.rentalItem.charaData = rentalCharaData;
						item.rentalItem.friendlyBaseCharaData = this.m_targetCharaData;
						item.rentalItem.UpdateDisplay();
						item.rentalItem.onClick = this.OnClick_Closet;

					//------------------------------.
					} else if(equipMenuData.type == LandeLor.Game.Dy.StudentData.EquipMenuData.Type.Equip) {
						//------------------------------.
						item.gameObject.SetActive(true);
						// Equipment slots show their drag box; closet slots hide it, so they
						// cannot start a drag.
						item.dragDropBox.gameObject.SetActive(true);
						item.equipItem.gameObject.SetActive(true);
						item.rentalItem.gameObject.SetActive(false);

						//------------------------------.
						item.equipItem.characterData = this.m_targetCharaData;
						item.equipItem.equipData = equipMenuData.equipData;
						item.equipItem.UpdateDisplay();

						//------------------------------.
						item.dragDropBox.id = EqpChngConst.GetDragDropAreaID(EqpChngConst.DragDropArea.List, i + offset, 0, i + offset + 1);

						//------------------------------.
						item.equipItem.ResetButton();
					} else {
						item.gameObject.SetActive(false);
					}
				} else {
					item.gameObject.SetActive(false);
				}

				//------------------------------.
			}

			//------------------------------.
			bool enablePrev = true;
			bool enableNext = true;
			// Both arrows are shown together, and only when maxPageEx is above 1.
			enablePrev = enableNext = (1 < this.m_ecr.maxPageEx);

			UpdatePageArrow(enablePrev, enableNext);
			//------------------------------.
			this.SwitchActiveTab();

			//------------------------------.
			this.m_filterSortButton.SetupKey(this.m_ecr.sortKey, this.m_ecr.sortOrder);
		}

		//------------------------------.
		public void SelectEquip(long _dataID) {

			for(int i = 0; i < this.m_equipItemList.Count; ++i) {
				ClthChngWearBoxPair item = this.m_equipItemList[i];

				//------------------------------.
				if(item.gameObject.activeSelf) {

					item.equipItem.UpdateDisplay();

				}
			}
		}

		//------------------------------.
		public void StopSerif() {

			// 吹き出し終了.
			m_fukidashiMgr.Clear(false);

			// SE終了.
			LandeLor.Game.Common.MenuSerifDatabase.StopMenuVoice();
		}

		//------------------------------.
		public void RefreshWear() {

			// A plain refresh reloads the model with no reaction; Num fills the unused equipment
			// type.
			this.RefreshWear(false, DyConst.EquipmentType.Num, false, false);

		}

		//------------------------------.
		public void RefreshWear(bool _doReaction, DyConst.EquipmentType _equipType, bool _onlyMotion, bool _isLoop) {

			//------------------------------.
			this.m_doReaction = _doReaction;
			this.m_onlyMotion = _onlyMotion;
			this.m_isLoop = _isLoop;
			this.m_reactionEquipType = _equipType;
			// Stores the options first, because Co_RefreshModel reads them from fields once it
			// runs.
			this.RefreshAll();

		}

		//------------------------------.
		private void RefreshAll() {

			//------------------------------.
			if(this.m_workAllRefresh != null) {

				// Any earlier refresh is stopped before a new one starts, so only one refresh
				// chain runs at a time.
				this.StopCoroutine(this.m_workAllRefresh);

			}

			//------------------------------.
			if(this.m_workRefreshUI != null) {

				this.StopCoroutine(this.m_workRefreshUI);
				this.m_workRefreshUI = null;

			}

			//------------------------------.
			if(this.m_workRefreshModel != null) {

				this.StopCoroutine(this.m_workRefreshModel);
				this.m_workRefreshModel = null;

			}

			//------------------------------.
			this.m_workAllRefresh = this.Co_RefreshAll();
			this.StartCoroutine(m_workAllRefresh);
		}

		//------------------------------.
		private IEnumerator Co_RefreshAll() {

			DyPlayerManager	playerMgr = DyScene.Instance.PlayerManager;
			LandeLor.Game.Common.TextureLoader	texLoader = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.TextureLoader>.Instance;

			//------------------------------.
			texLoader.Cancel();
			// Pending texture and character loads are cancelled and the loop waits until the
			// player manager reports the cancel done, so the new load does not overlap the old
			// one.
			playerMgr.LoadCancel();

			//------------------------------.
			while(playerMgr.IsCanceling) {
				yield return null;
			}

			//------------------------------.
			this.m_workRefreshUI = this.Co_RefreshUI();
			// The slot displays are refreshed before the model, and each step clears its own
			// handle when it finishes.
			yield return this.StartCoroutine(this.m_workRefreshUI);
			this.m_workRefreshModel = this.Co_RefreshModel();
			yield return this.StartCoroutine(this.m_workRefreshModel);

			//------------------------------.
			this.m_workAllRefresh = null;

			yield break;
		}

		//------------------------------.
		private IEnumerator Co_RefreshUI() {

			//------------------------------.
			for(int i = 0; i < this.m_equipItemList.Count; ++i) {

				ClthChngWearBoxPair item = this.m_equipItemList[i];
				
				//------------------------------.
				if(item.gameObject.activeSelf) {

					item.equipItem.UpdateDisplay();

				}
			}

			//------------------------------.
			this.m_workRefreshUI = null;

			yield break;
		}

		//------------------------------.
		private IEnumerator Co_RefreshModel() {
			
			// With no target character there is nothing to load.
			if(this.targetCharacterID == -1) {
					this.m_workRefreshModel = null;
					yield break;
			}

			DyPlayerManager	playerMgr = DyScene.Instance.PlayerManager;

			//------------------------------.
			this.StopSerif();

			//------------------------------.
			this.m_modelImage.enabled = false;
			
			//------------------------------.
			List<DyPlayerManager.CharaLoadInfo> characterList = new List<DyPlayerManager.CharaLoadInfo>();
			List<int> charaIDList = new List<int>();


			// One load entry is built from the pending status, so the model wears the costume and
			// weapon being chosen, not the saved ones.
			DyPlayerManager.CharaLoadInfo loadInfo = new DyPlayerManager.CharaLoadInfo();
			loadInfo.charaId = this.currentCharaStatus.characterID;
			loadInfo.costumeId = this.currentCharaStatus.wearDressID;
			loadInfo.costumeLv = this.currentCharaStatus.wearDressLv;
			loadInfo.ownerId = this.currentCharaStatus.wearDressOwnerID;
			loadInfo.weaponId = this.currentCharaStatus.equipWeaponID;
			loadInfo.weaponLv = this.currentCharaStatus.equipWeaponLv;
			characterList.Add(loadInfo);
			charaIDList.Add(loadInfo.charaId);

			//------------------------------.
			playerMgr.UnloadWithOut(charaIDList);
			// Every loaded character except this one is unloaded, then the loop polls each frame
			// until loading ends.
			playerMgr.Load(characterList, 4, -1);

			//------------------------------.
			while(playerMgr.IsLoading) {
					yield return null;
			}

			//------------------------------.
			int characterID = this.currentCharaStatus.characterID;
			// If no player comes back for the id, the image stays hidden and no reaction plays.
			DyPlayer dyPlayer = playerMgr.GetPlayerScript(characterID);
			if(dyPlayer != null) {
				dyPlayer.SetActive(true);

				//------------------------------.
				Vector3 pos = Vector3.zero;
				// Each load resets the yaw to 200 degrees, discarding any rotation from an earlier
				// drag.
				this.mRot = Vector3.up * 200.0f;
				dyPlayer.transform.localPosition = pos;
				dyPlayer.transform.localRotation = Quaternion.Euler(this.mRot);
				dyPlayer.SetDisplayWeapon(false);
				dyPlayer.SetMotion(string.Format("idle_{0:D2}", characterID), 0.0f, true);

				//------------------------------.
				yield return null; //NOTE: dummy.
				yield return null; //NOTE: dummy.
				yield return null; //NOTE: dummy.

				// The image is shown only after the three waited frames, so the first frames after
				// the load stay hidden.
				this.m_modelImage.enabled = true;
				
				//------------------------------.
				if(this.m_doReaction) {
					// Reactions play only for dress or accessory changes; an accessory keeps the
					// Normal taste and no line list, so it gets the motion and no spoken line.
					if(this.m_reactionEquipType == DyConst.EquipmentType.Dress || this.m_reactionEquipType == DyConst.EquipmentType.Accessory) {
						
						CostumeTaste serifTaste = CostumeTaste.Normal;
						List<int> serifIndexList = null;

						// 衣装変更時は趣味適性データを取得.
						if(this.m_reactionEquipType == DyConst.EquipmentType.Dress) {
							
							// Looks for the worn dress in the costume list; charaSerifList is
							// indexed by character id, so the id must fall inside that list.
							for(int i = 0; i < this.csdb.costumeList.Count; ++i) {
								MenuSerifEquipData equipData = this.csdb.costumeList[i];
								if(equipData.equipID == this.currentCharaStatus.wearDressID && 0 <= characterID && characterID < equipData.charaSerifList.Count) {
									MenuSerifEquipTasteData charaTasteData = equipData.charaSerifList[characterID];
									serifTaste = charaTasteData.taste;
									serifIndexList = charaTasteData.tasteIndexList;
									break;
								}
							}
						}

						// 趣味適性から待機時間を算出.
						float reactionWaitTime = 0.0f;
						// A taste outside the four cases leaves the wait time at 0.
						switch (serifTaste) {
							case CostumeTaste.Normal:	reactionWaitTime = this.m_reactionWaitTimeNormal;	break;
							case CostumeTaste.Fan:	reactionWaitTime = this.m_reactionWaitTimeFan;	break;
							case CostumeTaste.Ashamed:	reactionWaitTime = this.m_reactionWaitTimeAshamed;	break;
							case CostumeTaste.Hate:	reactionWaitTime = this.m_reactionWaitTimeHate;	break;
						}
						//CriManaPlayerとの兼ね合いで先に時刻は取っておくよ
						float startTime = LanbeTix.TimeWrapper.time;

						// 趣味適正に対応するモーション再生.
						int motionIndex = (int)serifTaste;
						// The reaction motion name uses the taste's integer value as a two-digit
						// number, and the "day" message bank supplies the bubble texts.
						LanbeTix.MessageBank bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");
						if(dyPlayer.ModelController.animator != null) {
							dyPlayer.SetMotion(string.Format("dressup_{0:D2}_Loop", motionIndex), 0.1f, false);
						}						
						// With only-motion set, the lines, bubbles and the return to idle below
						// are all skipped, so the reaction motion keeps playing.
						if(!this.m_onlyMotion) {

							// 趣味適正に対応の台詞再生.
							if(serifIndexList != null) {
								// Finds this character's line list for the same taste; a missing
								// entry logs a message and skips the voice.
								MenuSerifTasteData tasteSerifData = null;
								if(0 <= characterID && characterID < this.csdb.changeSerifList.Count) {	
									MenuSerifTasteList charaSerifList = this.csdb.changeSerifList[characterID];
									for(int i = 0; i < charaSerifList.tastes.Count; ++i) {
										if(charaSerifList.tastes[i].taste == serifTaste) {
											tasteSerifData = charaSerifList.tastes[i];
											break;
										}
									}
								}
								if(tasteSerifData != null) {
									// A line index is drawn at random from the costume's list and
									// checked against the line count before use.
									int serifIndex = serifIndexList[Random.Range(0, serifIndexList.Count)];
									if(0 <= serifIndex && serifIndex < tasteSerifData.sefifs.Count) {
										MenuSerifVoiceTextData voiceTextData = tasteSerifData.sefifs[serifIndex];
										
										// SE再生開始.
										MenuSerifDatabase.PlayMenuVoice(characterID, voiceTextData.voiceID);

										// 吹き出し順次再生.
										for(int i = 0; i < voiceTextData.textDatas.Count; ++i) {
											// Each text of the line is shown in a bubble at a
											// fixed screen position, waiting its delaySec before
											// the next one.
											MenuSerifTextData textData = voiceTextData.textDatas[i];
											m_fukidashiMgr.SetScreenPos(DyFukidashi.eType.CIRCLE, DyFukidashi.eSize.LONG , this.currentCharaStatus.characterID, new Vector3(100.0f, 300.0f, 0.0f), bank.GetMessageByLabel(textData.textID), true, 0);
											yield return new WaitForSeconds(textData.delaySec);
										}

										// 吹き出し終了.
										m_fukidashiMgr.Clear(false);
									}
								}else
								{
									Debug.Log("<color=red>not exist serif data. taste = " + serifTaste + "</color>");
								}
							}else{
								Debug.Log("<color=red>not exist serif data. equip = " + this.currentCharaStatus.wearDressID + "</color>");
							}
							
							// 服再生中はアニメが終わらないのでLoopが面倒だったから考えず実装しちゃった。
							// アニメ終わったらタイミング調査してきってとりあえず実装してるよ.
							if (!this.m_isLoop) {

								// Waits until the integer part of normalizedTime changes, which
								// marks the end of one pass of the motion; 0.7 reads as 0 and 1.02
								// reads as 1, ending the loop.
								int newTime = Mathf.FloorToInt(dyPlayer.ModelController.animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
								int oldTime;

								// Do While構文で再生開始もチェック.
								do {
									//最後に見たモーションの再生ステートを比較し、0と1に誤差がなければ待機.
									oldTime = newTime;
									yield return null;
									// The do-while always yields at least one frame before
									// comparing.
									newTime = Mathf.FloorToInt(dyPlayer.ModelController.animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
								} while (oldTime == newTime);
								// ここまで。

								const float interpTime = 0.1f;
								// The blend time 0.1 times 5 gives a 0.5 second hold on the shared
								// idle motion before the character's own idle starts.
								float delta = 0.0f;

								// 趣味に対応する待機モーション再生.
								dyPlayer.SetMotion("idle_00_Loop", interpTime, false);
																
								// 一定時間待ち用モーション再生.									
								while(delta < (interpTime * 5)) {
									// Time is summed from TimeWrapper.deltaTime, one frame per
									// pass.
									yield return null;
									delta += LanbeTix.TimeWrapper.deltaTime;
								}

								// 待機モーション再生開始直後は時間ミスったのか静止するのでDummy実行.
								yield return null;

								// 着替え後待機モーション再生.
								dyPlayer.SetMotion(string.Format("idle_{0:D2}", this.currentCharaStatus.characterID), 0.1f, true);
							}
						}
					}
				}
			}

			//------------------------------.
			this.m_workRefreshModel = null;

			yield break;
		}

		//------------------------------.
		private void SwitchActiveTab() {

			//------------------------------.
			DyConst.EquipmentType equipType = DyConst.EquipmentType.Dress;
			// Item types other than dress and accessory, or no runtime, leave the Dress tab
			// selected.
			if(this.m_ecr != null) {
				switch(this.m_ecr.equipType) {
				case DyConst.ItemType.Dress:
					equipType = DyConst.EquipmentType.Dress;
					break;
				case DyConst.ItemType.Accessory:
					equipType = DyConst.EquipmentType.Accessory;
					break;
				}
			}
			//------------------------------.
			switch(equipType) {
			case DyConst.EquipmentType.Dress:
				// The tab view plays sibling animation "1" for the dress tab and "2" for the
				// accessory tab.
				this.m_animTabAbsView.StartSiblingAnimGoStop("1");
				break;
			case DyConst.EquipmentType.Accessory:
				this.m_animTabAbsView.StartSiblingAnimGoStop("2");
				break;
			}
		}

		private void UpdatePageArrow(bool _enablePrev, bool _enableNext) {
			for(int i = 0; i < this.m_btnList.Count; ++i) {
				ClthChngViewBtnParts parts = this.m_btnList[i];

				// ページ送り系だけ.
				if(parts.partsType == ClthChngViewBtnParts.PartsType.Arrow) {

					switch(parts.arrowType) {
						// 前へ.
						case ClthChngViewBtnParts.ArrowType.Prev: {
							parts.SetVisible(_enablePrev);
							break;
						}

						// 次へ.
						case ClthChngViewBtnParts.ArrowType.Next: {
							parts.SetVisible(_enableNext);
							break;
						}
					}
				}
			}
		}
		
		//------------------------------.
		private IEnumerator CreateDragDropBox(System.Action<DragDropBox> callback) {

			GameObject go = null;
			// LoadPrefab reports the object through the callback; the loop polls every frame until
			// it arrives, and does not end if it never does.
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.DragDropBox,
				delegate(GameObject loadGo) {
					go = loadGo;
				}
			);

			while(go == null) {

				yield return null;

			}

			DragDropBox comp = go.GetComponent<DragDropBox>();
			// The box is reset, then its drag handlers point at this view, the same as the list
			// slots.
			comp.Reset();
			comp.onBeginDrag = this.OnBeginDrag;
			comp.onDrag = this.OnDrag;
			comp.onEndDrag = this.OnEndDrag;
			comp.onDrop = this.OnDrop;
			comp.onDown = this.OnDown;
			comp.onTapSelect = this.OnTapSelect;
			comp.onPressSelect = this.OnPressSelect;
			comp.onOutFocus = this.OnOutFocus;

			if(callback != null) {
				callback(comp);
			}

			yield break;
		}

		//------------------------------.
		private void GetLocalPointFromScreenPoint(Vector2 screenPoint, out Vector2 localPoint) {

			// Converts a screen point into the root canvas's local space through m_uiCamera, so
			// the drag clone lands under the finger.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(this.rootCanvas.GetComponent<RectTransform>(), screenPoint, this.m_uiCamera, out localPoint);

		}

		//------------------------------.
		public void OnDown(int id, DragDropBox ddBox) {
			ClthChngConst.DragDropArea dragDropArea = ClthChngConst.GetDragDropArea(id);
			int areaIndex = ClthChngConst.GetDragDropAreaIndex(id);
			int listIndex = ClthChngConst.GetDragDropListIndex(id);
			int dataIndex = ClthChngConst.GetDragDropDataIndex(id);

			dataIndex -= 1;

			if(dataIndex < 0) return;
		}

		//------------------------------.
		public void OnTapSelect(int id, DragDropBox ddBox) {
			ClthChngConst.DragDropArea dragDropArea = ClthChngConst.GetDragDropArea(id);
			int areaIndex = ClthChngConst.GetDragDropAreaIndex(id);
			int listIndex = ClthChngConst.GetDragDropListIndex(id);
			int dataIndex = ClthChngConst.GetDragDropDataIndex(id);

			dataIndex -= 1;
		}

		//------------------------------.
		public void OnPressSelect(int id, DragDropBox ddBox) {
		}

		//------------------------------.
		public void OnOutFocus(int id, DragDropBox ddBox) {
		}

		//------------------------------.
		public void OnBeginDrag(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData) {
			ClthChngConst.DragDropArea dragDropArea = ClthChngConst.GetDragDropArea(id);
			int areaIndex = ClthChngConst.GetDragDropAreaIndex(id);
			int listIndex = ClthChngConst.GetDragDropListIndex(id);
			int dataIndex = ClthChngConst.GetDragDropDataIndex(id);

			// The stored data index is one above the list index, so subtracting 1 gives the slot
			// index and a result below 0 leaves the drag unstarted.
			dataIndex -= 1;

			if(dataIndex < 0) return;

			int offset = 0;
			if (this.m_ecr.targetCharacterID != this.m_ecr.closetCharacterID && 1 < this.m_ecr.page) {
				offset = -1;
			}

			// Looks up the touched item on the current page, with the index shifted by offset.
			Net.NetOwnEquipData equipData = this.m_ecr.GetDataByPage(this.m_ecr.page, dataIndex, offset);

			//------------------------------.
			if(equipData.wearUserID == this.targetCharacterID) {
			} else if(equipData.IsSizeNG()) {
			} else if(equipData.wearUserID != this.m_targetCharaData.id && equipData.IsWear()) {
			} else {

				//------------------------------.
				this.m_dragObjID = id;

				// 現座標をっ取得.
				Vector2 localPoint = Vector2.zero;
				this.GetLocalPointFromScreenPoint(pointerEventData.position, out localPoint);
				// Half the clone's height is added so it sits above the touch point and is not
				// covered by the finger.
				localPoint.y += this.m_dragEquipItem.size.y * 0.5f;

				// 押したやつをドラッグ用ボックスに転写し,フォア側に移動させる.
				this.m_dragEquipItem.gameObject.SetActive(true);
				this.m_dragEquipItem.equipData = equipData;
				this.m_dragEquipItem.UpdateDisplay();
				this.m_dragEquipItem.transform.localPosition = localPoint;

			}
		}

		//------------------------------.
		public void OnDrag(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData) {
			// 現座標をっ取得.
			Vector2 localPoint = Vector2.zero;
			this.GetLocalPointFromScreenPoint(pointerEventData.position, out localPoint);
			localPoint.y += this.m_dragEquipItem.size.y * 0.5f;

			// フォア側に移動させる.
			this.m_dragEquipItem.transform.localPosition = localPoint;
		}

		//------------------------------.
		public void OnEndDrag(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData) {
			// Resets the drag state; OnDrop needs m_dragObjID still set, so a drop must be handled
			// before this runs.
			this.m_dragObjID = 0;
			this.m_dragEquipItem.gameObject.SetActive(false);
		}

		//------------------------------.
		public void OnDrop(int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData) {
			//------------------------------.
			if(this.m_dragObjID <= 0) {

				return;

			}

			//------------------------------.
			ClthChngConst.DragDropArea dragDropArea_0 = ClthChngConst.GetDragDropArea(this.m_dragObjID);
			int areaIndex_0 = ClthChngConst.GetDragDropAreaIndex(this.m_dragObjID);
			int listIndex_0 = ClthChngConst.GetDragDropListIndex(this.m_dragObjID);
			int dataIndex_0 = ClthChngConst.GetDragDropDataIndex(this.m_dragObjID);

			dataIndex_0 -= 1;
			
			//------------------------------.
			ClthChngConst.DragDropArea dragDropArea_1 = ClthChngConst.GetDragDropArea(id);
			int areaIndex_1 = ClthChngConst.GetDragDropAreaIndex(id);
			int listIndex_1 = ClthChngConst.GetDragDropListIndex(id);
			int dataIndex_1 = ClthChngConst.GetDragDropDataIndex(id);

			dataIndex_1 -= 1;
			
			//------------------------------.
			if(dragDropArea_0 == ClthChngConst.DragDropArea.List && dragDropArea_1 == ClthChngConst.DragDropArea.Character) {

				int offset = 0;
				if (this.m_ecr.targetCharacterID != this.m_ecr.closetCharacterID && 1 < this.m_ecr.page) {
					offset = -1;
				}
				//------------------------------.
				LandeLor.Net.NetOwnEquipData equipData = this.m_ecr.GetDataByPage(this.m_ecr.page, dataIndex_0, offset);

				//------------------------------.
				if(this.onCallbackWear != null) {
					this.onCallbackWear(this.m_activeType, equipData.dataID);
				}
			} else if(dragDropArea_0 == ClthChngConst.DragDropArea.List && dragDropArea_1 == ClthChngConst.DragDropArea.Recycle) {

			}

			//------------------------------.
			this.m_dragObjID = 0;
			this.m_dragEquipItem.gameObject.SetActive(false);
		}

		//------------------------------.
		public void OnClick_Closet(int _charaID) {
			if(this.onClickCloset != null) {
				this.onClickCloset(_charaID);
			}
		}

		//------------------------------.
		public void OnClick_EquipTab(DyConst.EquipmentType type) {

			//------------------------------.
			if(type != this.m_activeType) {

				// Only a change of tab updates the mode and raises the callback; pressing the
				// active tab does nothing.
				this.m_activeType = type;

				if(this.onClickEquipTab != null) {

					this.onClickEquipTab(this.m_activeType);

				}
			}
		}

		//------------------------------.
		public void OnClick_Arrow(ClthChngViewBtnParts.ArrowType _arrowType) {
			switch(_arrowType) {

				//------------------------------.
				case ClthChngViewBtnParts.ArrowType.Prev: {
					if(this.onClickPrev != null) {
						this.onClickPrev();
					}
					break;
				}
				//------------------------------.
				case ClthChngViewBtnParts.ArrowType.Next: {
					if(this.onClickNext != null) {
						this.onClickNext();
					}
					break;
				}
			}
		}

		//------------------------------.
		public void OnClick_Reset() {
			//------------------------------.
			if(this.onClickReset != null) {
				this.onClickReset();
			}
		}

		//------------------------------.
		public void OnClick_Remove() {
			//------------------------------.
			if(this.onClickRemove != null) {
				this.onClickRemove(this.m_activeType);
			}
		}

		//------------------------------.
		public void OnClick_ChangeChara() {
			if(this.onClickChangeChara != null) {

				this.onClickChangeChara();

			}
		}

		//------------------------------.
		public void OnClick_ChangeCharaArrow(ClthChngViewBtnParts.ArrowType _arrowType) {
			switch(_arrowType) {

				//------------------------------.
				case ClthChngViewBtnParts.ArrowType.Prev: {
					if(this.onClickChangeCharaPrev != null) {
						this.onClickChangeCharaPrev();
					}
					break;
				}
				//------------------------------.
				case ClthChngViewBtnParts.ArrowType.Next: {
					if(this.onClickChangeCharaNext != null) {
						this.onClickChangeCharaNext();
					}
					break;
				}
			}
		}

		//------------------------------.
		public void OnClick_FilterSort(LandeLor.Game.Common.DataConst.SortKey _sortKey, LandeLor.Game.Common.DataConst.SortOrder _sortOrder) {

			//------------------------------.
			if(this.onClickFilterSort != null) {

				// The chosen sort key and order are not forwarded; the listener reads sort state
				// elsewhere.
				this.onClickFilterSort();

			}

		}

		void UpdateRotation() {
			LanbeTix.TouchInfo touchInfo = LanbeTix.InputManager.Instance.GetTouchInfo(0);

			// No touch at index 0 means no rotation this frame.
			if(touchInfo == null) {
				return;
			}

			// ドラッグ中は回さない
			if(m_dragObjID > 0){
				return;
			}
		
			
			
			//------------------------------.
			DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;
			// Rotates only while the pending character's player is loaded and active.
			if(this.currentCharaStatus != null) {
				DyPlayer plyScr = playerMgr.GetPlayerScript(this.currentCharaStatus.characterID);
				if(plyScr != null && plyScr.gameObject.activeSelf) {
					Vector3 moveTouch = touchInfo.position - touchInfo.startPosition;
					// The turn uses the whole distance from the touch start, not the movement this
					// frame, and is added every frame: 100 pixels to the right gives 1.0, negated
					// to -1 degree of yaw per frame for as long as the finger stays there.
					float moveTouchVal = Vector3.Distance(touchInfo.position , touchInfo.startPosition);

					moveTouchVal *= 0.01f;

					if(moveTouch.x > 0){ moveTouchVal *= -1.0f;}
					mRot.y += moveTouchVal;
					plyScr.transform.localRotation = Quaternion.Euler(mRot);
				}
			}
		}
	}
}
