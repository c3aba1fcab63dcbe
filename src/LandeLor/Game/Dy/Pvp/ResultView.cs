/*
 * Runs the PvP result screen. Co_Restart creates a RenderTexture and a model camera that draws
 * into it, and collects the four result layouts. Refresh then picks the layout for the result
 * type, fills the class mark, remaining-win bar, win and defeat counts, rate text and AP controls
 * from the stored result and the PvP database, and finally loads the character model.
 * PlayDemoFirst and PlayDemoSecond run the staged animations, the rate count and the class-up
 * effect, and Co_Clear releases the camera, texture and rate fonts. The player manager, result,
 * character data and resultSetting must be set before Refresh, because the model load reads all of
 * them.
 */
namespace LandeLor.Game.Dy.Pvp
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using LanbeTix;
	using LanbeTix.Gfx;
	using LandeLor.Game.Common;
	using LandeLor.Net;

	public class ResultView : UIObject
	{
		[SerializeField]
		private PlayerApStatus m_uiApStatus;

		[SerializeField]
		private ManualNumberDigit m_uiWinCount;

		[SerializeField]
		private ManualNumberDigit m_uiDefeatCount;

		[SerializeField]
		private RawImageEx m_uiCharaImage;

		[SerializeField]
		private LoadImageIcon m_uiClassImage;

		[SerializeField]
		private ManualNumberDigit m_uiRestWinCount;

		[SerializeField]
		private RawImageEx m_uiRestWinImage;
		/// <summary>
		/// Not serialized: InitializeFromLayout finds it as the "lv_bar0" child of this object's
		/// own view in the parent runtime. It stays null when no runtime or view is found, and
		/// Co_Refresh then skips the progress bar.
		/// </summary>
		private AbsoluteLayout m_absRestWinBar;

		[SerializeField]
		private ManualNumberDigit m_uiRate;

		[SerializeField]
		private ReplaceTextFont m_uiRateText;

		[SerializeField]
		private ReplaceTextFont m_uiRateIncrement;

		[SerializeField]
		private ReplaceTextFont m_uiRateDecrement;

		[SerializeField]
		private ResultViewBtnParts m_recoverButton;

		private DyPlayerManager m_playerMgr;

		/// <summary>
		/// Handle of the running Co_LoadModel, kept so ForceKillLoadModelTask can stop it. It is
		/// null when no load is running.
		/// </summary>
		private IEnumerator m_workLoad;
		/// <summary>
		/// Handle of the running demo coroutine. isPlayDemo reports whether it is non-null, and
		/// each demo coroutine clears it when it finishes.
		/// </summary>
		private IEnumerator m_workDemo;
		/// <summary>
		/// Created in each Co_Restart and released in Co_Clear. It renders the character model into
		/// the RenderTexture that m_uiCharaImage displays.
		/// </summary>
		private Camera m_modelCamera;

		// 昇格演出
		private ViewBase m_viewClassUp;
		private AbsoluteLayout m_absClassUp;

		private NetPvpResult m_resultData;
		private CharacterData m_charaData;
		private NetPvpEntryData m_entryData;

		/// <summary>
		/// Holds the layouts in the order Win, Draw, Lose, Retire, which is the index order
		/// Co_Refresh relies on when it maps result types.
		/// </summary>
		private List<AbsoluteLayout> m_lytResult;
		/// <summary>
		/// Reset to null by Co_Restart. Co_Refresh leaves it unchanged for result types outside its
		/// four cases, so Continue enables no layout.
		/// </summary>
		private AbsoluteLayout m_playResultLayout;

		private LayoutUGUIRuntime mRuntime;
		/// <summary>
		/// Handle of the running Co_Refresh. Refresh stops the previous run before starting a new
		/// one.
		/// </summary>
		private IEnumerator m_workRefresh;

		/// <summary>
		/// Receives battleCost, which is always 1.
		/// </summary>
		public System.Action<int> onClickBattle { get; set; }

		public System.Action onClickLockerRoom { get; set; }

		public System.Action onClickSchool { get; set; }

		public System.Action onClickRecoveryAP { get; set; }

		/// <summary>
		/// Invoked through OnCallbackApRecor, which RefreshAp registers as the AP status notifier.
		/// </summary>
		public System.Action onCallbackApRecovery { get; set; }

		/// <summary>
		/// Finds the title layout used for the in/out animations and the class-up layout, then
		/// looks up this object's own view to reach the progress bar. Always returns true.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_pvp_result_title") as AbsoluteLayout;

			m_absClassUp = layout.FindViewByExId("root_1_pvp_result_class_up") as AbsoluteLayout;
			// Stays hidden until Co_PlayDemoFirst shows it for a class up, and is hidden again
			// afterwards.
			m_absClassUp.enabled = false;

			var runtime = LayoutUGUIUtility.GetParentRuntime(this.transform);
			if (runtime != null)
			{
				var stat = runtime.FindViewBase(this.transform as RectTransform) as AbsoluteLayout;
				if (stat != null)
				{
					m_absRestWinBar = stat.FindViewById("lv_bar0") as AbsoluteLayout;
				}
			}

			// Runtime
			mRuntime = this.GetComponent<LayoutUGUIRuntime>();
			return true;
		}

		/// <summary>
		/// Prepares the resources that Co_Refresh and Co_LoadModel depend on, bracketed by
		/// AddRefreshCount and SubRefreshCount just as in Co_Clear.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// 下部メニュー(In)
			if (m_animInOutAbs != null)
				m_animInOutAbs.StartSiblingAnimGoStop(ANIMLABEL_DEFAULT, ANIMLABEL_DEFAULT);

			// モデル用テクスチャの作成
			Vector2 texSize = m_uiCharaImage.rectTransform.sizeDelta;
			// Sized from the image's sizeDelta with a 24-bit depth buffer; a 512.7 by 256 size
			// truncates to a 512 by 256 texture.
			RenderTexture renderTex = new RenderTexture((int)texSize.x, (int)texSize.y, 24);
			renderTex.enableRandomWrite = false;

			// モデル用のカメラ読み込み
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.MenuModelCamera, (loadGo) => m_modelCamera = loadGo.GetComponent<Camera>()));
			var db = Database.Instance.school;

			// Assigned only after the load finishes, because m_modelCamera is set inside the load
			// callback.
			m_modelCamera.targetTexture = renderTex;
			// Kept inactive until Co_LoadModel has a player to show.
			m_modelCamera.gameObject.SetActive(false);

			// With worldPositionStays false, the localPosition and rotation set later in
			// Co_LoadModel are relative to the UI asset manager.
			m_modelCamera.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);

			if (m_uiRateText != null)
			{
				// The null check on m_uiRateText gates all three rate text restarts.
				yield return StartCoroutine(m_uiRateText.Co_Restart());
				yield return StartCoroutine(m_uiRateIncrement.Co_Restart());
				yield return StartCoroutine(m_uiRateDecrement.Co_Restart());
			}

			// リザルト画面の表示
			if (m_lytResult == null)
			{
				m_lytResult = new List<AbsoluteLayout>();
			}
			// Cleared on every restart, so repeated restarts keep exactly four entries at indexes
			// 0 to 3.
			m_lytResult.Clear();

			m_lytResult.Add(mRuntime.Layout.FindViewByExId("sw_result_mov_list_mov_01") as AbsoluteLayout);
			m_lytResult.Add(mRuntime.Layout.FindViewByExId("sw_result_mov_list_mov_02") as AbsoluteLayout);
			m_lytResult.Add(mRuntime.Layout.FindViewByExId("sw_result_mov_list_mov_03") as AbsoluteLayout);
			m_lytResult.Add(mRuntime.Layout.FindViewByExId("sw_result_mov_list_mov_04") as AbsoluteLayout);

			// All layouts start hidden and Co_Refresh enables only the matching one. Layouts that
			// were not found are stored as null and skipped.
			for (int i = 0; i < m_lytResult.Count; i++)
			{
				if (m_lytResult[i] != null) m_lytResult[i].enabled = false;
			}

			m_playResultLayout = null;

			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Stops any model load first, so it cannot touch the camera or texture after they are
			// released below.
			ForceKillLoadModelTask();

			m_uiCharaImage.enabled = false;
			m_uiCharaImage.texture = null;

			// modelCamTexture の削除
			if (m_modelCamera != null)
			{
				// Detaches the RenderTexture from the camera before destroying it immediately.
				if (m_modelCamera.targetTexture != null)
				{
					RenderTexture tex = m_modelCamera.targetTexture;
					m_modelCamera.targetTexture = null;
					RenderTexture.DestroyImmediate(tex);
				}
				// Returns the camera prefab through the asset manager. The field is then cleared,
				// so the next Co_Restart loads a new camera.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MenuModelCamera, m_modelCamera.gameObject));
				m_modelCamera = null;
			}

			if (m_uiRateText != null)
			{
				yield return StartCoroutine(m_uiRateText.Co_Clear());
				yield return StartCoroutine(m_uiRateIncrement.Co_Clear());
				yield return StartCoroutine(m_uiRateDecrement.Co_Clear());
			}

			SubRefreshCount();
			yield break;
		}

		public ResultSetting resultSetting { get; set; }

		public void SetPlayerManager(DyPlayerManager _playerMgr)
		{
			m_playerMgr = _playerMgr;
		}

		public void SetResultData(NetPvpResult _data)
		{
			m_resultData = _data;
		}

		public void SetCharaData(CharacterData _data)
		{
			m_charaData = _data;
		}

		public void SetEntryData(NetPvpEntryData _data)
		{
			m_entryData = _data;
		}

		/// <summary>
		/// True while either demo stage is running.
		/// </summary>
		public bool isPlayDemo
		{
			get { return (m_workDemo != null); }
		}

		/// <summary>
		/// These result getters return 0, false or PvpResultType.Continue when no result data has
		/// been set.
		/// </summary>
		public int winCount
		{
			get { return (m_resultData != null) ? m_resultData.retTotalWinCount : 0; }
		}

		public int defeatCount
		{
			get { return (m_resultData != null) ? m_resultData.retTotalDefeatCount : 0; }
		}

		public bool isWin
		{
			get { return (m_resultData != null) ? (m_resultData.retResultType == PvpResultType.Win) : false; }
		}

		public PvpResultType resultType
		{
			get { return (m_resultData != null) ? m_resultData.retResultType : PvpResultType.Continue; }
		}

		public bool isClassUp
		{
			get { return (m_resultData != null) ? (m_resultData.retClassChangeType == NetPvpResult.ClassChangeType.Up) : false; }
		}

		public int changeRate
		{
			get { return (m_resultData != null) ? m_resultData.retChangeRate : 0; }
		}

		public int prevRate
		{
			get { return (m_resultData != null) ? m_resultData.prevRate : 0; }
		}

		public int resultRate
		{
			get { return (m_resultData != null) ? m_resultData.retResultRate : 0; }
		}

		/// <summary>
		/// Reads the live database status, not the stored result.
		/// </summary>
		public PvpUserDetailedStatus pvpUserStatus
		{
			get
			{
				var db = Database.Instance.pvp;

				return db.userStatus;
			}
		}

		public int battleCost
		{
			get { return 1; }
		}

		/// <summary>
		/// Does nothing when no model load is running.
		/// </summary>
		public void ForceKillLoadModelTask()
		{
			if (m_workLoad != null)
			{
				StopCoroutine(m_workLoad);
				m_workLoad = null;
			}
		}

		/// <summary>
		/// If a previous run was stopped part-way, the new Co_Refresh first kills the model load it
		/// left running. It then sets isRefreshing_ again and clears it at its own end.
		/// </summary>
		public void Refresh()
		{
			if (m_workRefresh != null)
			{
				StopCoroutine(m_workRefresh);
			}

			m_workRefresh = Co_Refresh();
			StartCoroutine(m_workRefresh);
		}

		/// <summary>
		/// Fills the static display in one pass and yields only for the model load. Needs
		/// Co_Restart to have filled m_lytResult and created m_modelCamera.
		/// </summary>
		private IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			ForceKillLoadModelTask();

			switch (resultType)
			{
				case PvpResultType.Win: m_playResultLayout = m_lytResult[0]; break;
				case PvpResultType.Draw: m_playResultLayout = m_lytResult[1]; break;
				case PvpResultType.Lose: m_playResultLayout = m_lytResult[2]; break;
				case PvpResultType.Retire: m_playResultLayout = m_lytResult[3]; break;
			}

			if (m_playResultLayout != null)
			{
				m_playResultLayout.enabled = true;
			}

			// 下部メニュー(In)
			m_animInOutAbs.StartSiblingAnimGoStop(ANIMLABEL_DEFAULT, ANIMLABEL_DEFAULT);

			// クラスマーク
			if (m_uiClassImage != null)
			{
				m_uiClassImage.SetPvpClassImage(pvpUserStatus.pvpClass, TextureLoader.PachType.L);
			}

			// The remaining-win count is shown only when it is positive; zero or less hides both
			// the image and the number.
			if (m_uiRestWinCount != null && null != m_uiRestWinImage)
			{
				// 現クラスが上がれる状態でない
				if (0 >= pvpUserStatus.restWinCount)
				{
					m_uiRestWinImage.enabled = false;
					m_uiRestWinCount.SetEnable(false);
				}
				else
				{
					m_uiRestWinImage.enabled = true;
					m_uiRestWinCount.SetEnable(true);
					m_uiRestWinCount.SetNumber(pvpUserStatus.restWinCount);
				}
			}

			if (m_uiRate != null)
			{
				// The rate is shown through m_uiRateText instead. It starts at prevRate until
				// Co_StartChangeRate animates it.
				m_uiRate.SetEnable(false);
			}

			if (null != m_uiRateText)
			{
				m_uiRateText.uiText.text = prevRate.ToString();
			}

			if (null != m_uiRateIncrement)
			{
				m_uiRateIncrement.uiText.enabled = false;
			}

			if (null != m_uiRateDecrement)
			{
				m_uiRateDecrement.uiText.enabled = false;
			}

			if (m_absRestWinBar != null)
			{
				// The default of 100 gives a full bar when promotion isn't possible, and also
				// avoids dividing by a zero needWinCount.
				int frame = 100;

				// 表示->昇格条件有り
				if (pvpUserStatus.canPromotedClass && 0 < pvpUserStatus.needWinCount)
				{
					// Wins made so far toward promotion. With needWinCount 5 and restWinCount 2
					// this gives 3, so frame is 60. Integer division truncates: need 3 and rest 2
					// give 33.
					int winCount = pvpUserStatus.needWinCount - pvpUserStatus.restWinCount;
					frame = (winCount * 100) / pvpUserStatus.needWinCount;
				}

				m_absRestWinBar.StartSiblingAnimGoStop(frame, frame);
			}

			if (m_uiWinCount != null)
			{
				m_uiWinCount.SetNumber(winCount);
			}

			if (m_uiDefeatCount != null)
			{
				m_uiDefeatCount.SetNumber(defeatCount);
			}

			if (m_viewClassUp != null)
			{
				// The class-up view follows isClassUp only when it is set.
				m_viewClassUp.enabled = isClassUp;
			}

			// AP関連更新
			RefreshAp();

			// モデル読み込み
			m_workLoad = Co_LoadModel();
			// Waits for the model to load. m_workLoad is kept so ForceKillLoadModelTask can stop
			// the load from outside.
			yield return StartCoroutine(m_workLoad);

			isRefreshing_ = false;

			// Cleared only when the run finishes normally. A stopped run's handle is replaced by
			// Refresh.
			m_workRefresh = null;
		}

		/// <summary>
		/// AP情報の更新
		/// </summary>
		public void RefreshAp()
		{
			if (m_uiApStatus != null)
			{
				m_uiApStatus.onNotifyApRecovered = OnCallbackApRecor;
				m_uiApStatus.UpdateDisplay();
			}

			// 回復ボタンの表示設定
			if (m_recoverButton != null)
			{
				PvpDatabase pdb = Database.Instance.pvp;
				// The button is visible only while current AP is below the auto-recovery maximum:
				// 3 of 5 shows it, 5 of 5 hides it.
				m_recoverButton.SetVisible(pdb.userStatus.crntAp < pdb.userStatus.maxAutoRecoveryAp);
			}
		}

		/// <summary>
		/// Waits for any load already in progress in the player manager, requests one character,
		/// then waits again before placing and posing it.
		/// </summary>
		private IEnumerator Co_LoadModel()
		{
			m_uiCharaImage.enabled = false;
			m_modelCamera.gameObject.SetActive(false);

			while (m_playerMgr.IsLoading)
			{
				yield return 0;
			}

			List<DyPlayerManager.CharaLoadInfo> loadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
			List<int> loadIDList = new List<int>();
			DyPlayerManager.CharaLoadInfo loadInfo = new DyPlayerManager.CharaLoadInfo();

			// エントリーデータと取得してきたプレイヤーデータが一致した場合はそちらを読み込む
			PvpCharacterData entryCharaData = null;
			// Prefers the entry-data member whose characterId matches m_charaData.id. Otherwise it
			// falls back to the character's own status, so m_charaData must be set.
			if (m_entryData != null)
			{
				for (int i = 0; i < m_entryData.memberList.Count; ++i)
				{
					if (m_entryData.memberList[i].characterId == m_charaData.id)
					{
						entryCharaData = m_entryData.memberList[i];
						break;
					}
				}
			}

			if (entryCharaData != null)
			{
				var dd = Database.Instance.dress;
				// On the entry-data path, the owner ID comes from the dress database entry for the
				// worn dress.
				var cos = dd.GetDbData(entryCharaData.wearingDressId);

				loadInfo.charaId = entryCharaData.characterId;
				loadInfo.ownerId = cos.owner_id;
				loadInfo.weaponId = entryCharaData.equipmentWeaponId;
				loadInfo.weaponLv = entryCharaData.equipmentWeaponLv;
				loadInfo.costumeId = entryCharaData.wearingDressId;
				loadInfo.costumeLv = entryCharaData.wearingDressLv;
			}
			else
			{
				loadInfo.charaId = m_charaData.status.characterID;
				loadInfo.ownerId = m_charaData.status.wearDressOwnerID;
				loadInfo.weaponId = m_charaData.status.equipWeaponID;
				loadInfo.weaponLv = m_charaData.status.equipWeaponLv;
				loadInfo.costumeId = m_charaData.status.wearDressID;
				loadInfo.costumeLv = m_charaData.status.wearDressLv;
			}

			loadInfoList.Add(loadInfo);
			loadIDList.Add(loadInfo.charaId);

			m_playerMgr.Load(loadInfoList, 11, -1);

			while (m_playerMgr.IsLoading)
			{
				yield return 0;
			}

			// If no player is returned, the image and camera stay hidden.
			DyPlayer player = m_playerMgr.GetPlayerScript(loadInfo.charaId);
			if (player != null)
			{
				m_modelCamera.gameObject.SetActive(true);
				m_uiCharaImage.enabled = true;
				// Shows the texture that Co_Restart created and assigned to the camera.
				m_uiCharaImage.texture = m_modelCamera.targetTexture;

				TransformInfo charaTransInfo = resultSetting.charaTrans;
				TransformInfo camTransInfo = resultSetting.cameraTrans;
				float camFov = resultSetting.cameraFov;

				m_modelCamera.transform.localPosition = camTransInfo.position;
				m_modelCamera.transform.localRotation = Quaternion.Euler(camTransInfo.rotate);
				m_modelCamera.fieldOfView = camFov;

				player.SetActive(true);
				// The weapon is hidden for the result pose.
				player.SetDisplayWeapon(false);

				player.transform.localPosition = charaTransInfo.position;
				player.transform.localRotation = Quaternion.Euler(charaTransInfo.rotate);

				// Keeps the last two decimal digits: an id of 1203 gives 3, which is substituted
				// into the motion name format below.
				int charaID = loadInfo.charaId % 100;
				string stateName = string.Empty;
				// Lose, Retire and any other type use the defeat motion.
				switch (resultType)
				{
					case PvpResultType.Win: stateName = resultSetting.winMotionNameFomat; break;

					case PvpResultType.Draw: stateName = resultSetting.drawMotionNameFomat; break;

					default: stateName = resultSetting.defeatMotionNameFomat; break;
				}

				stateName = string.Format(stateName, charaID);

				player.SetMotion(stateName, 0.01f, true);
			}

			m_workLoad = null;
		}

		/*----------------------------------------------------------------------------------------*/
		public override void AppearMain()
		{
		}

		/// <summary>
		/// 演出開始
		/// </summary>
		public void PlayDemoFirst()
		{
			if (m_workDemo != null)
			{
				StopCoroutine(m_workDemo);
			}
			m_workDemo = Co_PlayDemoFirst();
			StartCoroutine(m_workDemo);
		}

		/// <summary>
		/// Counts the rate from prevRate toward the change in 50 frames, in steps of 2 percent,
		/// while a second text counts the shown change down to zero.
		/// </summary>
		private IEnumerator Co_StartChangeRate()
		{
			// With no change, the increment and decrement texts stay hidden, as Co_Refresh left
			// them.
			if (changeRate == 0)
			{
				yield break;
			}

			if (null != m_uiRateText && null != m_uiRateIncrement && null != m_uiRateDecrement)
			{
				// The ExtCharaNo values of the image-font entries "up" and "down" are cast to char
				// and put in front of the number.
				int plusChar = UGuiImgFontAssetManager.GetExtCharaInfo("up").ExtCharaNo;
				int minusChar = UGuiImgFontAssetManager.GetExtCharaInfo("down").ExtCharaNo;

				int change = Mathf.Abs(changeRate);
				bool isInc = true;
				if (0 > changeRate)
				{
					isInc = false;
					m_uiRateDecrement.uiText.enabled = true;
					m_uiRateDecrement.uiText.text = (char)minusChar + change.ToString();
				}
				else
				{
					isInc = true;
					m_uiRateIncrement.uiText.enabled = true;
					m_uiRateIncrement.uiText.text = (char)plusChar + change.ToString();
				}

				GameSound.PlaySE(GameSound.SeID.Result_Count);

				for (int add = 2; add <= 100; add += 2)
				{
					// Integer division truncates toward zero. With prevRate 1000 and changeRate
					// -30: add 2 gives 1000, add 50 gives 985 and add 100 gives 970.
					int rate = prevRate + ((changeRate * add) / 100);
					m_uiRateText.uiText.text = rate.ToString();

					// The remaining change shown beside the rate: with a change of 30 it is 15 at
					// add 50 and 0 at add 100.
					int addRate = change - ((change * add) / 100);
					if (isInc)
					{
						m_uiRateIncrement.uiText.text = (char)plusChar + addRate.ToString();
					}
					else
					{
						m_uiRateDecrement.uiText.text = (char)minusChar + addRate.ToString();
					}

					// One step per frame.
					yield return null;
				}

				// Stops every sound effect, not only the count sound.
				GameSound.StopAllSE();

				m_uiRateDecrement.uiText.enabled = false;
				m_uiRateIncrement.uiText.enabled = false;

				// The final text is set from resultRate, not from the last loop value.
				m_uiRateText.uiText.text = resultRate.ToString();
			}
		}

		/// <summary>
		/// Order: voice, result logo, bottom result animation, rate count, then the class-up
		/// effect. Each later step waits for the one before it.
		/// </summary>
		private IEnumerator Co_PlayDemoFirst()
		{
			PlayResultVoice(resultType);

			/* 初めの演出 */

			// リザルトロゴ
			if (m_playResultLayout != null)
			{
				m_playResultLayout.StartAllAnimLoop("logo_");
			}

			// カード下部リザルト
			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");

			// The rate count starts only after the bottom animation has stopped playing.
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			yield return StartCoroutine(Co_StartChangeRate());

			// クラス昇格
			if (isClassUp && m_absClassUp != null)
			{
				GameSound.PlayJingle(5);
				// Completion of the class-up effect is judged by the layout's first child.
				var animCheckLayout = m_absClassUp[0] as AbsoluteLayout;

				m_absClassUp.enabled = true;
				m_absClassUp.StartAllAnimGoStop("go_in_03", "st_in_03");
				while (animCheckLayout.IsPlaying())
				{
					yield return null;
				}
				animCheckLayout = null;
				m_absClassUp.enabled = false;
			}

			m_workDemo = null;
		}

		/// <summary>
		/// 演出の続き
		/// </summary>
		public void PlayDemoSecond()
		{
			if (m_workDemo != null)
			{
				StopCoroutine(m_workDemo);
			}
			m_workDemo = Co_PlayDemoSecond();
			StartCoroutine(m_workDemo);
		}

		private IEnumerator Co_PlayDemoSecond()
		{
			m_animInOutAbs.StartSiblingAnimGoStop("go_in_02", "st_stop_02");
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			m_workDemo = null;
		}

		/*----------------------------------------------------------------------------------------*/

		private void PlayResultVoice(PvpResultType _result)
		{
			// No voice plays without character data.
			if (m_charaData == null)
			{
				return;
			}

			int charaID = m_charaData.id;

			// デモの開始時に流す
			int resultVoice;
			switch (_result)
			{
				case PvpResultType.Win: resultVoice = 81; break;

				default: resultVoice = 84; break;
			}

			string voiceLabel = string.Format("0_{0:D4}", resultVoice);
			GameSound.PlayVoice(0, GameSound.VoiceGroupID.Battle, GameSound.MakeCharacterLabel(charaID, string.Format("0_{0:D4}", resultVoice)));
		}

		/*----------------------------------------------------------------------------------------*/

		public void OnClick_Battle()
		{
			// Each click handler does nothing when its callback is unset.
			if (onClickBattle != null)
				onClickBattle(battleCost);
		}

		public void OnClick_LockerRoom()
		{
			if (onClickLockerRoom != null)
				onClickLockerRoom();
		}

		public void OnClick_School()
		{
			if (onClickSchool != null)
				onClickSchool();
		}

		public void OnClick_RecoverAP()
		{
			if (onClickRecoveryAP != null)
				onClickRecoveryAP();
		}

		/// <summary>
		/// Registered by RefreshAp as the AP status recovery notifier, and relays it to
		/// onCallbackApRecovery.
		/// </summary>
		public void OnCallbackApRecor()
		{
			if (onCallbackApRecovery != null)
				onCallbackApRecovery();
		}
	}

	/// <summary>
	/// A button that, when its press completes, calls the ResultView action chosen by its
	/// serialized part type.
	/// </summary>
	public class ResultViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			/// <summary>
			/// Illegal, like any type without a case, makes CallbackDecide do nothing.
			/// </summary>
			Illegal,
			Battle,
			LockerRoom,
			School,
			Recovery,
		}

		[SerializeField]
		private PartsType m_partsType;

		public PartsType partsType { get { return m_partsType; } }

		[SerializeField]
		private ResultView m_root;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// The decision fires only on the Off to OffIdle transition; every other transition
			// only runs the base handling.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			// A button with no root view does nothing.
			if (m_root == null)
			{
				return;
			}

			switch (m_partsType)
			{
				case PartsType.Battle:
					m_root.OnClick_Battle();
					break;

				case PartsType.LockerRoom:
					m_root.OnClick_LockerRoom();
					break;

				case PartsType.School:
					m_root.OnClick_School();
					break;

				case PartsType.Recovery:
					m_root.onClickRecoveryAP();
					break;
			}
		}
	}
}
