/*
 * Shows one gacha result in the multi-pull presentation: a background image, a 3D character model
 * drawn by its own camera into a render texture, an equipment status panel, and the rarity, in/out
 * and first-get layout animations. Co_Restart builds the background, camera and status panel, and
 * Co_Clear releases them. Refresh then stores a result and points the camera. Appear or
 * SkipAppear, followed by Leave or SkipLeave, play the transitions. The transition methods share
 * m_workTransition and m_workTransitionWait, so starting one stops any other in progress. A skip
 * button part reports presses back through OnClick_Skip to onClickSkip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// マルチ演出
	/// </summary>
	public class GchRsltMltDirectItem : UIObject
	{
		/// <summary>
		/// Anchor that the status panel is parented under; when unset, no status panel is loaded
		/// and Refresh skips the status update.
		/// </summary>
		[SerializeField] private RectTransform m_attachStatus;
		[SerializeField] private LoadImageIcon m_uiCharaImage;
		/// <summary>
		/// Every image here displays the same render texture, and the first one's size sets the
		/// texture resolution, so the list must not be empty.
		/// </summary>
		[SerializeField] private List<RawImageEx> m_uiModelImages;
		/// <summary>
		/// Scanned by SetEnabelSkip; only parts of type Skip are shown or hidden.
		/// </summary>
		[SerializeField] private List<GchRsltMltDirectItemBtnParts> m_btnParts;

		private CmnEquipStatusItem m_uiStatus; //!< 装備のステータス.

		private Camera m_modelCamera;
		private RenderTexture m_modelRenderTexture;

		/// <summary>
		/// m_animRarityAbsList holds five layouts indexed by the 0-based result rarity, filled in
		/// InitializeFromLayout.
		/// </summary>
		private AbsoluteLayout m_animSwitchAbs;		private List<AbsoluteLayout> m_animRarityAbsList;
		private AbsoluteLayout m_animNewAbs;

		private NetGachaGetData m_resultData;		private int m_execCharaID = -1;
		/// <summary>
		/// Key passed to GachaResult.GetModelFromBuffer to pick the character model shown by Appear
		/// and SkipAppear.
		/// </summary>
		private int m_execDyPlayerCharaID = -1;

		private IEnumerator m_workRefresh;
		private IEnumerator m_workRefreshModel;
		/// <summary>
		/// Handle of the running transition coroutine; m_workTransitionWait holds the wait
		/// coroutine it is yielding on, so both must be stopped to halt a transition.
		/// </summary>
		private IEnumerator m_workTransition;
		private IEnumerator m_workTransitionWait;

		private bool m_isRefreshing;
		/// <summary>
		/// Set at the start of each transition coroutine and cleared at its end; a transition
		/// stopped midway leaves it true until another transition finishes or ResetTransition runs.
		/// </summary>
		private bool m_isPlayTransition;

		//!< スキップ時の通知
		public System.Action onClickSkip
		{
			get;
			set;
		}

		/// <summary>
		/// 破棄時
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// レイアウト初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_result_02_chara_bg") as AbsoluteLayout;
			m_animSwitchAbs = layout.FindViewByExId("swtbl_result_mov_mov_01") as AbsoluteLayout;
			m_animNewAbs = layout.FindViewByExId("sw_result_new_new") as AbsoluteLayout;

			var sb = new StringBuilder(32);

			// Rarity
			m_animRarityAbsList = new List<AbsoluteLayout>();
			// Builds the ids sw_result_mov_01_chara through sw_result_mov_05_chara, so i = 0 gives
			// 01 and list index i matches rarity value i.
			for(int i = 0; i < 5; ++i)
			{
				sb.Clear();
				sb.AppendFormat("sw_result_mov_{0:D2}_chara", i + 1);

				var baseAbs = layout.FindViewByExId(sb.ToString()) as AbsoluteLayout;
				baseAbs.StartSiblingAnimGoStop("st_wait");
				m_animRarityAbsList.Add(baseAbs);
			}

			// 初期状態
			m_animInOutAbs.StartSiblingAnimGoStop("st_wait");
			m_animSwitchAbs.StartSiblingAnimGoStop("st_wait");
			m_animNewAbs.StartAllAnimGoStop("st_wait");

			return true;
		}

		public GachaSetting gachaSetting
		{
			get;
			set;
		}

		/// <summary>
		/// 更新中か
		/// </summary>
		public bool isRefreshing
		{
			get
			{
				return m_isRefreshing;
			}
		}

		/// <summary>
		/// 実行したキャラID
		/// </summary>
		public int execCharaID
		{
			get
			{
				return m_execCharaID;
			}
		}

		/// <summary>
		/// レア度
		/// </summary>
		public DyConst.Rarity rarity
		{
			get
			{
				if(m_resultData != null)
				{
					return (DyConst.Rarity)m_resultData.rarity;
				}
				// Returned when Refresh has not yet stored a result.
				return DyConst.Rarity.D;  // 万が一取れなかった場合
			}
		}

		/// <summary>
		/// 再開
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// Runs the three setup steps one after another, each awaited to completion, between a
			// matching AddRefreshCount and SubRefreshCount; Refresh needs the camera created here.
			AddRefreshCount();
			yield return StartCoroutine(Co_SetupBG());
			yield return StartCoroutine(Co_SetupRenderingData());
			yield return StartCoroutine(Co_SetupStatus());

			SubRefreshCount();
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			m_uiCharaImage.RemoveImage();
			m_uiCharaImage.Clear();
			// Waits for the image to finish its own clearing before the camera and status panel
			// are freed.
			while(m_uiCharaImage.doRefreshing)
			{
				yield return null;
			}

			// カメラ
			if(m_modelCamera != null)
			{
				// Detaches the render texture first, so the camera released below no longer
				// targets the texture destroyed afterwards.
				m_modelCamera.targetTexture = null;
				// カメラの解放
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MenuModelCamera, m_modelCamera.gameObject));
				m_modelCamera = null;
			}

			if(m_modelRenderTexture != null)
			{
				// レンダリングテクスチャの解放
				GameObject.Destroy(m_modelRenderTexture);
				m_modelRenderTexture = null;
			}

			// ステータスの解放
			if(m_uiStatus != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnEquipStatusItem, m_uiStatus.gameObject));
				m_uiStatus = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// 背景画像
		/// </summary>
		private IEnumerator Co_SetupBG()
		{
			// Waits for the image to report ready before Restart, then for its refresh to finish,
			// so Co_Restart moves on only once the background has finished refreshing.
			m_uiCharaImage.Setup(null);
			while(!m_uiCharaImage.isReady)
			{
				yield return null;
			}

			m_uiCharaImage.Restart();
			while(m_uiCharaImage.doRefreshing)
			{
				yield return null;
			}
		}

		/// <summary>
		/// キャラ絵のセットアップ
		/// </summary>
		private IEnumerator Co_SetupRenderingData()
		{
			// テクスチャサイズ決定
			var texSize = (m_uiModelImages[0].transform as RectTransform).sizeDelta;

			// レンダリングテクスチャ
			m_modelRenderTexture = new RenderTexture((int)texSize.x, (int)texSize.y, 24);
			// The texture size is the first model image's sizeDelta truncated to whole pixels,
			// e.g. 512.7 by 300 gives 512 by 300, with a 24-bit depth buffer.
			m_modelRenderTexture.enableRandomWrite = false;

			// 出力箇所にレンダリングテクスチャ
			for(int i = 0; i < m_uiModelImages.Count; ++i)
			{
				// All model images share one render texture, so the single camera's output appears
				// in each of them.
				m_uiModelImages[i].texture = m_modelRenderTexture;
			}

			yield return null;

			var sdb = Database.Instance.school;

			GameObject go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.MenuModelCamera, (GameObject loadGo) => { go = loadGo; });
			// Polls each frame until the load callback supplies the camera object.
			while(go == null)
			{
				yield return null;
			}

			// The camera stays inactive until Refresh enables it. It is parented under the asset
			// manager with its local transform kept, so the positions Refresh sets are relative to
			// that parent.
			m_modelCamera = go.GetComponent<Camera>();

			// カメラにレンダリングテクスチャをセット
			m_modelCamera.targetTexture = m_modelRenderTexture;
			// カメラを非表示
			m_modelCamera.gameObject.SetActive(false);

			// 親子付け
			m_modelCamera.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);
		}


		/// <summary>
		/// ステータスのセットアップ
		/// </summary>
		private IEnumerator Co_SetupStatus()
		{
			if(m_attachStatus == null)
			{
				// Without an anchor no status panel is created, leaving m_uiStatus null.
				yield break;
			}

			// ステータス
			yield return StartCoroutine( Co_LoadUIObjectPref(
					UIAssetManager.Type.CmnEquipStatusItem,
					(GameObject loadObj) =>
					{
						m_uiStatus = loadObj.GetComponent<CmnEquipStatusItem>();
					},
					true
			));

			// Finds the layout view that owns the anchor and attaches the loaded panel beneath it.
			var attachAbs = layoutRuntime.FindViewBase(m_attachStatus) as AbsoluteLayout;
			DyUtility.SetParent(m_attachStatus, attachAbs, m_uiStatus.transform, false);
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void Refresh(NetGachaGetData _resultData, int _charaID, int _dyPlayerCharaID)
		{
			// Stops any earlier refresh so that only the latest result is applied.
			if(m_workRefresh != null)
			{
				StopCoroutine(m_workRefresh);
			}
			if(m_workRefreshModel != null)
			{
				StopCoroutine(m_workRefreshModel);
			}

			m_workRefresh = Co_Refresh(_resultData, _charaID, _dyPlayerCharaID);
			// StartCoroutine runs Co_Refresh up to its first yield at once, and Co_Refresh yields
			// only at its end, so the whole update completes inside this call.
			StartCoroutine(m_workRefresh);
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		private IEnumerator Co_Refresh(NetGachaGetData _resultData, int _charaID, int _dyPlayerCharaID)
		{
			// Requires Co_Restart to have created m_modelCamera and gachaSetting to be assigned,
			// since both are used without null checks.
			m_isRefreshing = true;

			// 結果を格納
			m_resultData = _resultData;
			m_execCharaID = _charaID;
			m_execDyPlayerCharaID = _dyPlayerCharaID;

			// 各表示を更新
			m_uiCharaImage.SetImage(TextureLoader.TextureType.GachaBG, m_execCharaID);
			// The status panel exists only when Co_SetupStatus had an anchor; it shows the won
			// item at level 1.
			if(m_uiStatus != null)
			{
				m_uiStatus.useType = CmnEquipStatusItem.UseType.Gacha11Shot;
				m_uiStatus.equipData = DyUtility.GetEquipLvData(m_resultData.itemID, 1);
				m_uiStatus.UpdateDisplay();
			}

			// New発生
			m_animNewAbs.enabled = m_resultData.isFirstGet;

			// レアリティ
			m_animSwitchAbs.StartSiblingAnimGoStop((m_resultData.rarity+1).ToString());// 1オリジンなので足してます

			// スキップボタン無効
			SetEnabelSkip(false);

			// カメラ表示
			m_modelCamera.gameObject.SetActive(true);

			// カメラの位置等デバッグ設定を反映
			m_modelCamera.transform.localPosition = gachaSetting.gachaResultModelCamPosition + gachaSetting.gachaResultOffsetPosition;
			m_modelCamera.transform.localRotation = Quaternion.Euler(gachaSetting.gachaResultModelCamRotation);
			m_modelCamera.fieldOfView = gachaSetting.gachaResultModelCamFov;
			m_modelCamera.backgroundColor = gachaSetting.gachaResultModelCamClearColor;

			// Clears both handles because this coroutine is finished, so a later Refresh has
			// nothing to stop.
			m_workRefreshModel = null;
			m_workRefresh = null;

			m_isRefreshing = false;
			yield break;
		}

		/// <summary>
		/// トランジション再生中か
		/// </summary>
		public override bool isPlayTransition
		{
			get
			{
				return m_isPlayTransition;
			}
		}

		/// <summary>
		/// トランジションリセット
		/// </summary>
		public void ResetTransition()
		{
			// Stops any transition, puts the in/out, switch and New layouts back to st_wait, and
			// hides the skip button; the rarity layouts are not reset here.
			if(m_workTransition != null)
			{
				StopCoroutine(m_workTransition);
				m_workTransition = null;
			}
			if(m_workTransitionWait != null)
			{
				StopCoroutine(m_workTransitionWait);
				m_workTransitionWait = null;
			}
			m_animInOutAbs.StartSiblingAnimGoStop("st_wait");
			m_animSwitchAbs.StartSiblingAnimGoStop("st_wait");
			m_animNewAbs.StartAllAnimGoStop("st_wait");
			SetEnabelSkip(false);
			m_isPlayTransition = false;
		}

		/// <summary>
		/// スキップ有効制御
		/// </summary>
		public void SetEnabelSkip(bool _isEnable)
		{
			if(m_btnParts != null)
			{
				for(int i = 0; i < m_btnParts.Count; ++i)
				{
					var parts = m_btnParts[i];
					if(parts.partsType == GchRsltMltDirectItemBtnParts.PartsType.Skip)
					{
						parts.SetVisible(_isEnable);
					}
				}
			}
		}

		//--------------------表示遷移ここから---------------------------
		/// <summary>
		/// 登場
		/// </summary>
		public void Appear()
		{
			AppearMain();
		}

		/// <summary>
		/// 登場
		/// </summary>
		public override void AppearMain()
		{
			// Stopping both handles keeps a single transition running, whichever method started
			// it.
			if(m_workTransition != null)
			{
				StopCoroutine(m_workTransition);
			}
			if(m_workTransitionWait != null)
			{
				StopCoroutine(m_workTransitionWait);
			}

			m_workTransition = Co_Appear();
			StartCoroutine(m_workTransition);
		}

		/// <summary>
		/// 登場
		/// </summary>
		private IEnumerator Co_Appear()
		{
			m_isPlayTransition = true;

			// inへ遷移
			m_animInOutAbs.StartSiblingAnimIn();

			// 完了まで待機
			while(m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			// モデルを遷移

			// モデル取得
			var equipType = DyUtility.GetEquipType(m_resultData.itemID);
			// The model comes from GachaResult's buffer by m_execDyPlayerCharaID, and its weapon
			// is shown only when the won item is a weapon.
			var dyPlayer = GachaResult.GetModelFromBuffer(m_execDyPlayerCharaID);

			// モデル表示
			dyPlayer.SetActive(true);
			dyPlayer.SetDisplayWeapon
			(
				(equipType == DyConst.EquipmentType.Weapon)
			);

			var sdb = Database.Instance.school;

			// モデルに任意の位置を指定
			dyPlayer.transform.localPosition = gachaSetting.gachaResultModelPosition + gachaSetting.gachaResultOffsetPosition;
			dyPlayer.transform.localRotation = Quaternion.Euler(gachaSetting.gachaResultModelRotation);
			// The motion is chosen from the model's character id and the equipment type.
			GachaResult.CallGachaMotion(dyPlayer, dyPlayer.CharacterID, equipType);

			// 待機(エフェクトが前に出てしまうので一瞬待機させる)
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;

			// エフェクト
			GachaResult.instance.PlayDirectFXEffect((DyConst.Rarity)m_resultData.rarity, false);

			// 次の状態に遷移
			var animRarityAbs = m_animRarityAbsList[m_resultData.rarity];

			// The rarity value indexes the five rarity layouts directly, e.g. rarity 2 uses
			// sw_result_mov_03_chara, matching the switch animation "3" chosen in Co_Refresh.
			m_animInOutAbs.StartSiblingAnimGoStop("st_stop", "st_stop");
			animRarityAbs.StartSiblingAnimIn();
			m_workTransitionWait = Co_WaitAnim(animRarityAbs);
			yield return StartCoroutine(m_workTransitionWait);

			// Once the rarity layout's in animation ends, it loops logo_ while the in/out layout
			// moves to its second in state.
			animRarityAbs.StartSiblingAnimLoop("logo_");

			m_animInOutAbs.StartSiblingAnimGoStop("go_in_02", "st_in_02");

			// 初回獲得
			if(m_animNewAbs.enabled)
			{
				m_animNewAbs.StartSiblingAnimIn();
			}

			// Only the in/out layout is awaited; the New layout plays alongside it.
			m_workTransitionWait = Co_WaitAnim(m_animInOutAbs);
			yield return StartCoroutine(m_workTransitionWait);

			m_animInOutAbs.StartSiblingAnimLoop("logo_");

			// 初回獲得
			if(m_animNewAbs.enabled)
			{
				m_animNewAbs.StartSiblingAnimLoop("logo_");
			}

			// Clearing the handles marks that no transition is in progress.
			m_workTransition = null;
			m_workTransitionWait = null;
			m_isPlayTransition = false;
		}

		/// <summary>
		/// 登場
		/// </summary>
		public void SkipAppear()
		{
			if(m_workTransition != null)
			{
				StopCoroutine(m_workTransition);
			}
			if(m_workTransitionWait != null)
			{
				StopCoroutine(m_workTransitionWait);
			}

			m_workTransition = Co_SkipAppear();
			StartCoroutine(m_workTransition);
		}

		/// <summary>
		/// 登場
		/// </summary>
		private IEnumerator Co_SkipAppear()
		{
			// Reaches the same end state as Co_Appear without the in animation, the frame delay or
			// any waits, and finishes within the calling frame.
			m_isPlayTransition = true;

			// モデルを遷移

			// モデル取得
			var equipType = DyUtility.GetEquipType(m_resultData.itemID);
			var dyPlayer = GachaResult.GetModelFromBuffer(m_execDyPlayerCharaID);

			// モデル表示
			dyPlayer.SetActive(true);
			dyPlayer.SetDisplayWeapon
			(
				(equipType == DyConst.EquipmentType.Weapon)
			);

			var sdb = Database.Instance.school;

			// モデルに任意の位置を指定
			dyPlayer.transform.localPosition = gachaSetting.gachaResultModelPosition + gachaSetting.gachaResultOffsetPosition;
			dyPlayer.transform.localRotation = Quaternion.Euler(gachaSetting.gachaResultModelRotation);
			GachaResult.CallGachaMotion(dyPlayer, dyPlayer.CharacterID, equipType);

			// エフェクト
			GachaResult.instance.PlayDirectFXEffect((DyConst.Rarity)m_resultData.rarity, false);

			// 次の状態に遷移
			var animRarityAbs = m_animRarityAbsList[m_resultData.rarity];

			m_animInOutAbs.StartSiblingAnimGoStop("st_stop", "st_stop");
			animRarityAbs.StartSiblingAnimLoop("logo_");
			m_animInOutAbs.StartSiblingAnimLoop("logo_");

			// 初回獲得
			if(m_animNewAbs.enabled)
			{
				m_animNewAbs.StartSiblingAnimLoop("logo_");
			}

			m_workTransition = null;
			m_workTransitionWait = null;
			m_isPlayTransition = false;
			yield break;
		}

		/// <summary>
		/// 退場
		/// </summary>
		public void Leave()
		{
			LeaveMain();
		}

		/// <summary>
		/// 退場
		/// </summary>
		public override void LeaveMain()
		{
			if(m_workTransition != null)
			{
				StopCoroutine(m_workTransition);
			}
			if(m_workTransitionWait != null)
			{
				StopCoroutine(m_workTransitionWait);
			}

			m_workTransition = Co_Leave();
			StartCoroutine(m_workTransition);
		}

		/// <summary>
		/// 退場
		/// </summary>
		private IEnumerator Co_Leave()
		{
			// The out animations run only while the in/out layout is enabled, otherwise the
			// transition ends at once; only the in/out layout's completion is awaited.
			m_isPlayTransition = true;

			// モデルを削除する登場アニメあり
			if(m_animInOutAbs.enabled)
			{
				m_animInOutAbs.StartSiblingAnimOut();
				m_animRarityAbsList[m_resultData.rarity].StartSiblingAnimOut();

				// 初回獲得
				if(m_animNewAbs.enabled)
				{
					m_animNewAbs.StartSiblingAnimOut();
				}
				m_workTransitionWait = Co_WaitAnim(m_animInOutAbs);
				yield return StartCoroutine(m_workTransitionWait);
			}

			m_workTransition = null;
			m_workTransitionWait = null;
			m_isPlayTransition = false;
		}

		/// <summary>
		/// 退場
		/// </summary>
		public void SkipLeave()
		{
			if(m_workTransition != null)
			{
				StopCoroutine(m_workTransition);
			}
			if(m_workTransitionWait != null)
			{
				StopCoroutine(m_workTransitionWait);
			}

			m_workTransition = Co_SkipLeave();
			StartCoroutine(m_workTransition);
		}

		/// <summary>
		/// 退場
		/// </summary>
		private IEnumerator Co_SkipLeave()
		{
			// Jumps each layout straight to st_out with no waiting, finishing within the call.
			m_isPlayTransition = true;

			// モデルを削除する登場アニメあり
			if(m_animInOutAbs.enabled)
			{
				m_animInOutAbs.StartSiblingAnimGoStop("st_out", "st_out");
				m_animRarityAbsList[m_resultData.rarity].StartSiblingAnimGoStop("st_out", "st_out");

				// 初回獲得
				if(m_animNewAbs.enabled)
				{
					m_animNewAbs.StartSiblingAnimGoStop("st_out", "st_out");
				}
			}

			m_workTransition = null;
			m_workTransitionWait = null;
			m_isPlayTransition = false;
			yield break;
		}
		//--------------------表示遷移ここまで---------------------------

		/// <summary>
		/// 再生完了待ち
		/// </summary>
		private IEnumerator Co_WaitAnim(AbsoluteLayout _abs)
		{
			// Polls once per frame until the layout stops playing, and returns at once if it is
			// not playing.
			while(_abs.IsPlaying())
			{
				yield return null;
			}
		}

		// ------------------リアクションここから------------------
		// スキップ
		public void OnClick_Skip()
		{
			// Does nothing when no listener is set.
			if(onClickSkip != null)
			{
				onClickSkip();
			}
		}
	}
}
