/*
 * A result screen for one event. Layout setup caches the animation layouts and heart UV rects, one
 * of each per event type. Callers set the event and reward, then Rebuild fills in the image,
 * character loves, mission name and reward item, and picks the frames for that event type. The
 * appear and leave coroutines play in, loop and out animations chosen by the event type, and LE
 * also plays a sound whose bank is loaded only when needed. Co_Restart loads the reward item
 * prefab and Co_Clear frees it.
 */
namespace LandeLor.Game.Dy
{
	public class AlbmRsltView : LandeLor.Game.Dy.UIObject
	{
		[UnityEngine.SerializeField]
		private LoadImageIcon m_uiImage;

		[UnityEngine.SerializeField]
		private AlbmCharaLoves m_charaLoves;

		[UnityEngine.SerializeField]
		private UnityEngine.RectTransform m_attachReward;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_missionName;

		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_heartImage;

		/// <summary>
		/// Loaded by Co_SetupReward and freed by Co_Clear; it stays null when m_attachReward is
		/// unassigned, and Rebuild then skips the reward display.
		/// </summary>
		private CmnItemItem m_rewardItem;

		private LanbeTix.Gfx.AbsoluteLayout m_animAbs;
		private LanbeTix.Gfx.AbsoluteLayout m_animResultSwitchAbs;
		/// <summary>
		/// Indexed by (int)EventType; an entry is null when the layout has no view with the built
		/// ID.
		/// </summary>
		private System.Collections.Generic.List<LanbeTix.Gfx.AbsoluteLayout> m_animResultAbs;
		private LanbeTix.Gfx.AbsoluteLayout m_animLoveAbs;

		private LanbeTix.Gfx.ViewBase m_getMarkView;

		private UnityEngine.Rect[] m_heartUVs;

		/// <summary>
		/// -1 means no event has been set; SetEventID overwrites it before Rebuild.
		/// </summary>
		private int m_eventID = -1;
		private LandeLor.Net.NetSchoolSetEventResult.EventType m_eventType = LandeLor.Net.NetSchoolSetEventResult.EventType.None;
		/// <summary>
		/// -1 means no reward: Rebuild then hides the get mark and the attach layout.
		/// </summary>
		private int m_rewardItemID = -1;
		private int m_rewardItemQuantity = 0;

		public System.Action onClickOK
		{
			get;
			set;
		}

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animAbs = layout.FindViewByExId("root_1_result_image_base") as LanbeTix.Gfx.AbsoluteLayout;
			m_animLoveAbs = layout.FindViewByExId("sw_icon_chara_love_anim_chara_love_01") as LanbeTix.Gfx.AbsoluteLayout;
			m_animResultSwitchAbs = layout.FindViewByExId("swtbl_result_mov_friend") as LanbeTix.Gfx.AbsoluteLayout;
			m_getMarkView = layout.FindViewByExId("sw_result_reward_get");
			// The lists are sized by the enum's value count and later indexed by casting an
			// EventType to int, so the enum values must run from 0 up without gaps.
			int partsTypeCount = LanbeTix.Utility.EnumCount<LandeLor.Net.NetSchoolSetEventResult.EventType>();
			m_animResultAbs = new System.Collections.Generic.List<LanbeTix.Gfx.AbsoluteLayout>();
			for (int i = 0; i < partsTypeCount; i++)
			{
				// IDs are one-based and two-digit: i = 0 gives "sw_result_mov_01_white", and i = 9
				// gives "sw_result_mov_10_white".
				m_animResultAbs.Add(layout.FindViewByExId(string.Format("sw_result_mov_{0:D2}_white", (i + 1))) as LanbeTix.Gfx.AbsoluteLayout);
			}

			// One builder is reused for every ID via Clear; the extra 8 characters cover the
			// formatted number.
			System.Text.StringBuilder uiString = new System.Text.StringBuilder("res_mov_heart_{0:D2}".Length + 8);
			m_heartUVs = new UnityEngine.Rect[partsTypeCount];
			for (int i = 0; i < m_heartUVs.Length; i++)
			{
				uiString.Clear();
				uiString.AppendFormat("res_mov_heart_{0:D2}", (i + 1));
				var uvData = uvMan.GetUVData(uiString.ToString());
				m_heartUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			return true;
		}

		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();
			// Blanks the previous content before the reward prefab is loaded, so nothing stale
			// shows during the refresh.
			m_uiImage.RemoveImage();
			m_charaLoves.SetupData(-1, -1);
			m_charaLoves.UpdateDisplay();
			m_missionName.text = string.Empty;

			// The refresh count stays raised until the prefab load finishes, so callers polling
			// the refresh state wait for it.
			yield return StartCoroutine(Co_SetupReward());

			SubRefreshCount();
		}

		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Frees the prefab only if it was loaded, then drops the reference so Rebuild cannot
			// touch a released object.
			if (m_rewardItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.CmnItemItem, m_rewardItem.gameObject));
				m_rewardItem = null;
			}

			// Puts every animation back on its default label, so the next appearance starts from a
			// known pose.
			m_animLoveAbs.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
			m_animAbs.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
			m_animResultSwitchAbs.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
			m_animLoveAbs.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
			for (int i = 0; i < m_animResultAbs.Count; i++)
			{
				m_animResultAbs[i].StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
			}
			m_uiImage.RemoveImage();

			SubRefreshCount();
			yield break;
		}

		private System.Collections.IEnumerator Co_SetupReward()
		{
			if (m_attachReward != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.CmnItemItem, (UnityEngine.GameObject loadObj) =>
					{
						m_rewardItem = loadObj.GetComponent<CmnItemItem>();
					}, true));

				// Parents the loaded item under the layout view that backs m_attachReward.
				var attachAbs = layoutRuntime.FindViewBase(m_attachReward) as LanbeTix.Gfx.AbsoluteLayout;
				DyUtility.SetParent(m_attachReward, attachAbs, m_rewardItem.transform, false);
			}
		}

		public void SetEventID(int _eventID, LandeLor.Net.NetSchoolSetEventResult.EventType _eventType)
		{
			m_eventID = _eventID;
			m_eventType = _eventType;
		}

		public void SetReward(int _itemID, int _quantity)
		{
			m_rewardItemID = _itemID;
			m_rewardItemQuantity = _quantity;
		}

		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		private System.Collections.IEnumerator Co_Rebuild()
		{
			// The flag is set by hand because AlbumResult polls it. The body has no yield before
			// its end, so it runs fully inside the StartCoroutine call.
			isRefreshing_ = true;

			m_charaLoves.SetupData(m_eventID, -1);
			m_charaLoves.UpdateDisplay();

			m_uiImage.SetImage(LandeLor.Game.Common.TextureLoader.TextureType.Album, m_eventID);

			bool isExistReward = (m_rewardItemID != -1);
			if (m_getMarkView != null)
			{
				m_getMarkView.enabled = isExistReward;
			}

			if (m_rewardItem != null)
			{
				var attachAbs = layoutRuntime.FindViewBase(m_attachReward) as LanbeTix.Gfx.AbsoluteLayout;
				if (attachAbs != null)
				{
					attachAbs.enabled = isExistReward;
				}
				if (isExistReward)
				{
					m_rewardItem.itemID = m_rewardItemID;
					m_rewardItem.itemNum = 0;
					m_rewardItem.UpdateDisplay();
				}
			}

			m_missionName.text = string.Empty;
			// The name was cleared first, so a null lookup leaves it empty rather than showing the
			// last event's name.
			var missionDb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.mission.GetFriendMissionData(m_eventID);
			if (missionDb != null)
			{
				m_missionName.text = missionDb.mission_name;
			}

			// The frame number is the enum's integer value: an event type of value 2 holds the
			// switch table on frame 2.
			int animFrame = (int)m_eventType;
			m_animResultSwitchAbs.StartSiblingAnimGoStop(animFrame, animFrame);

			if (m_heartImage != null)
			{
				// Uses the same enum index as the frame, so the heart graphic matches the switch
				// frame.
				m_heartImage.uvRect = m_heartUVs[(int)m_eventType];
			}

			isRefreshing_ = false;
			yield break;
		}

		protected override System.Collections.IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			
			// The count selects two-digit labels; for example, 3 gives "go_in_03" and "st_in_03".
			int partCharaCount = m_charaLoves.partCharaCount;

			LanbeTix.Gfx.AbsoluteLayout animResultAbs = m_animResultAbs[(int)m_eventType];

			m_animAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
			animResultAbs.StartSiblingAnimGoStop("go_in", "st_in");
			m_animLoveAbs.StartSiblingAnimGoStop(string.Format("go_in_{0:D2}", partCharaCount), string.Format("st_in_{0:D2}", partCharaCount));

			// Only the base and result animations are waited on; the love animation may still be
			// running when the loops start.
			while (m_animAbs.IsPlaying()
				|| animResultAbs.IsPlaying())
			{
				yield return null;
			}

			m_animAbs.StartSiblingAnimLoop("go_lo_01", "st_lo_01");
			animResultAbs.StartSiblingAnimLoop("lo_go", "lo_en");
			m_animLoveAbs.StartSiblingAnimLoop(string.Format("logo_{0:D2}", partCharaCount), string.Format("loen_{0:D2}", partCharaCount));

			SubTransitionCount();
		}

		protected override System.Collections.IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			
			bool doLoadExtraSE = false;
			if (m_eventType == LandeLor.Net.NetSchoolSetEventResult.EventType.LE)
			{
				// A negative index means the bank lacks SE_7090. The bank is then loaded and
				// waited on, and doLoadExtraSE records that this coroutine owns the unload.
				if (DyScene.Instance.SoundManager.GetSeIndex(DySoundManager.Bank.Friend, "SE_7090") < 0)
				{
					doLoadExtraSE = true;
					DyScene.Instance.SoundManager.LoadBank(DySoundManager.Bank.Friend);
					while (DyScene.Instance.SoundManager.IsLoading)
					{
						yield return null;
					}
					
				}
				DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.Friend, "SE_7090", 0);
			}

			LanbeTix.Gfx.AbsoluteLayout animResultAbs = m_animResultAbs[(int)m_eventType];
			
			m_animAbs.StartSiblingAnimGoStop("go_en_01", "st_en_01");
			animResultAbs.StartSiblingAnimGoStop("go_en", "st_en");

			// The two waits run one after the other, so the loop ends only when both out
			// animations have stopped.
			while (m_animAbs.IsPlaying())
			{
				yield return null;
			}
			while (animResultAbs.IsPlaying())
			{
				yield return null;
			}

			if (m_eventType == LandeLor.Net.NetSchoolSetEventResult.EventType.LE)
			{
				// Waits for extra SE channel 0 to finish before unloading, so the sound is not cut
				// off. A bank that was already loaded is left in place.
				while (LandeLor.Game.Common.GameSound.IsPlayingExtraSE(0))
				{
					yield return null;
				}
				if (doLoadExtraSE)
				{
					yield return StartCoroutine(DyScene.Instance.SoundManager.UnloadBank(DySoundManager.Bank.Friend));
				}
			}

			SubTransitionCount();
		}

		public void OnClick_OK()
		{
			// Does nothing when no handler is assigned.
			if (onClickOK != null)
			{
				onClickOK();
			}
		}
	}
}
