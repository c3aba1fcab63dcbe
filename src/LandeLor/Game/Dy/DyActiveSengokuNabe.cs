/*
 * Runs a minigame where the player picks one of five randomly drawn foods and drags it onto a
 * character's mouth or cheeks. ExecuteEntryTransition loads the message sheet, the event setting
 * asset and the event script, then starts CoroutineMain. CoroutineMain waits for the movie UI, the
 * selection scene and the guide, and loops until OnClickSelect sets m_select. It then resolves the
 * Result and item through the setting asset and switches m_update to Update_Play, which drives the
 * drag until m_isSuccess is set. CoroutineResult runs the script section for that Result, and
 * CoroutineFinish fades out, finishes the scheduler and calls Finish.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class DyActiveSengokuNabe : DyActiveEventBase {

		private const MessageLoader.eSheet MESSAGE_SHEET = MessageLoader.eSheet.big_event_1151;
		private const string MESSAGE_BANK = "big_event_1151";
		private const int BIG_EVENT_ID = 1151; // 大型イベントID　仕様書に記載

		private const int FOOD_COUNT = 5;
		public const int HAND_COUNT = 10;
		public const int FOOD_TYPE_COUNT = 9;
		/// <summary>
		/// With FOOD_TYPE_COUNT this gives the food IDs 2700001 to 2700009.
		/// </summary>
		public const int FOOD_ID_FIRST = 2700001;

		private DyActiveSengokuNabeSetting m_setting;
		private ActiveSengokuNabeScene m_scene;
		private ActiveGuideBase m_guide;
		private DyActiveSengokuNabeSetting.Result m_result;

		private bool m_isCameraMode;

		private StringBuilder m_str = new StringBuilder(32);

		/// <summary>
		/// Holds FOOD_COUNT food IDs; m_select indexes it and stays -1 until a choice is made.
		/// </summary>
		private int[] m_foodList;
		private int m_select;
		private DyEventItemManager.eType m_foodItemType;

		/// <summary>
		/// Time the idle timer started; a negative value means the timer is off.
		/// </summary>
		private float m_noTouchStart;

		private enum TouchMode {
			None,
			Food
		}
		private TouchMode m_touchMode;
		private DyEventItem m_food;
		private Vector3 m_foodInitPos;
		private Quaternion m_foodInitRot;
		/// <summary>
		/// Screen-space depth of the food's start position, reused while dragging so the food keeps
		/// its distance from the camera.
		/// </summary>
		private float m_foodZ;

		protected override IEnumerator ExecuteEntryTransition() {
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			// The first transition argument is the character ID, unboxed from object.
			int charaID = (int)this.TransitionArgs[0];

			m_foodList = SelectFood();

			DyGroupSetting.GroupState group
				= new DyGroupSetting.GroupState(charaID);

			StartActiveEvent(es, group);
			// Lets script conditions be answered by CustomIf.
			m_scheduler.CustomIfCallback = CustomIf;

			GameManager.Instance.fullscreenFader.Fade(0.0f, 1.0f);
			IndicatorController.Instance.Show();

			// メッセージシートの読み込み待ち
			yield return MessageLoader.CoroutineLoad(MESSAGE_SHEET);

			// 開催イベント情報を探す	
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			OpenEventSettingAssetManager.Instance.LoadStart(BIG_EVENT_ID, (OpenEventSettingAssetManager.openEventSettingAssets s) => {
				assets = s;
			});

			// LoadStart reports through the callback, so this polls once per frame until the
			// assets arrive.
			while( assets == null ) {
				yield return null;
			}

			m_setting = assets.GetAssetObject("DyActiveSengokuNabeSetting") as DyActiveSengokuNabeSetting;
			
			m_scene = null;

			m_scheduler.Setting(m_group, m_group.CameraTrans, true);
			// The event script is picked from the first group member.
			int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.SengokuNabe, m_group.Member[0]);
			m_scheduler.Execute(eventID, true);
			m_scheduler.ResultCallback = ResultPopup;

			while(m_scheduler.IsLoading) yield return null;

			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);
			
			IndicatorController.Instance.Hide();

			StartCoroutine(CoroutineMain());
		}

		// コルーチン定義
		private IEnumerator CoroutineMain() {
			// 録画できる状態に

			// UI 読み込んでおくべきなのはMOVIEボタンだけ！
			NextChildTransition(
				UIAssetManager.Type.CmnMovie,
				true
			);

			// オブジェクト読み込みと初期設定
			CmnMovie cm = null;

			// The child transition loads asynchronously, so this polls each frame until its
			// instance exists.
			while(cm == null){
				cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
				yield return null;
			}
			cm.ResetSetting();

			while(m_scheduler.IsExecuting) yield return null;
			
			DyScene.Instance.TalkManager.ClearFukidashi();

			// シーン読み込みと初期設定
			m_select = -1;

			// 画面タッチ可能OK
			m_touchMode = TouchMode.None;

			// ここでスタート！
			NextChildTransition(
				UIAssetManager.Type.ActiveSengokuNabeScene,
				true,
				new object[] { m_foodList }
			);

			// 読み込み完了待ち
			while(m_scene == null){
				m_scene = TransitionManager.Get(UIAssetManager.Type.ActiveSengokuNabeScene) as ActiveSengokuNabeScene;
				yield return null;
			}

			// ボタン登録
			m_scene.onClickSelect = OnClickSelect;
			m_scene.onClickCamera = OnClickCamera;

			m_scene.SetEnableCameraButton(true);

			// 待ち
			while(m_scene.IsExecTransition)yield return null;
			
			// ガイド読み込み
			GameObject go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveSengokuNabeGuide, (GameObject loadGO)=>{ go = loadGO; });
			while(go == null){
				yield return null;
			}
			m_guide = go.GetComponent<ActiveGuideBase>();

			// 動かす
			TransitionManager.SetCanvas(m_guide.gameObject);
			m_guide.Display(m_setting.guideDisplaySecond);

			// 放置処理初期化
			InitNoTouch();

			// 選択肢ループ
			while(m_select < 0) {
				// The idle timer also runs while the player is still choosing.
				UpdateNoTouch();
				yield return null;
			}

			//アイテムの取得・減算処理
			int foodID = m_foodList[m_select];
			m_result = m_setting.GetFoodResult(m_group.Member[0], foodID, out m_foodItemType);
			// For any food except sengokunabe_chop_suppon, the chosen item is added and
			// ConvertItem redirects the script's sengokunabe_chop_suppon item to it.
			if(m_foodItemType != DyEventItemManager.eType.sengokunabe_chop_suppon) {
				yield return m_scheduler.AddItemInExecute(m_foodItemType);
				
				m_scheduler.ItemConvertCallback = ConvertItem;
			}

			m_scheduler.ImmediateExecuteInMainScript("START");

			// Runs after the START section: resets play time, re-enables touch effects, creates
			// the player's hit objects and prepares the food for dragging.
			Init();

			m_update = Update_Play;
		}

		private void Update_Play() {
			// The camera button is usable only while no food is being dragged.
			m_scene.SetEnableCameraButton(IsValidCameraControl());

			// Set by UpdateTouch once the dragged food reaches the face.
			if(m_isSuccess) {
				GotoResult();
				return;
			}

			if(!m_isCameraMode) {
				UpdateTouch();
			}
			UpdateNoTouch();
		}

		private void GotoResult() {
			UpdateSwipeSe(false);

			m_update = Update_Idle;	// 何もしない
			
			StartCoroutine(CoroutineResult());
		}

		private IEnumerator CoroutineResult() {
			DyScene.Instance.FxManager.Touch.IsBusy = true;
			// Undoes the foodScale applied in InitTouch.
			m_food.transform.localScale = Vector3.one;	// もとに戻す

			NextChildTransition(
				UIAssetManager.Type.CmnMovie,
				true
			);
			
			// 全員共通
			if(m_scheduler.IsExistSectionInMainScript("RESULT_COMMON")) {
				// The common section is optional and must finish before the per-result section
				// starts.
				m_scheduler.ExecuteSectionInMainScript("RESULT_COMMON");
				
				while ( m_scheduler.IsExecuting ) {
					yield return null;
				}	
			}
			

			// リザルト
			if(m_result == DyActiveSengokuNabeSetting.Result.Like) {
				// 無条件
				m_scheduler.ExecuteSectionInMainScript("RESULT00");

			} else if(m_result == DyActiveSengokuNabeSetting.Result.Hate) {
				// 無条件
				m_scheduler.ExecuteSectionInMainScript("RESULT01");

			} else if(m_result == DyActiveSengokuNabeSetting.Result.Suppon) {
				// 無条件
				m_scheduler.ExecuteSectionInMainScript("RESULT02");

			} else{
				// 無条件
				m_scheduler.ExecuteSectionInMainScript("RESULT03");
				
			}

			// The final else covers Poison, which plays RESULT03.
			while ( m_scheduler.IsExecuting ) {
				yield return null;
			}

			StartCoroutine(CoroutineFinish());
		}

		private IEnumerator CoroutineFinish() {

			// フェード開始
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);

			// Child transitions are cleared while the fade runs, and the scheduler is finished
			// only after the fade ends.
			yield return ClearChildTransition();

			while(GameManager.Instance.fullscreenFader.isFading)yield return null;

			m_scheduler.Finish();

			while(m_scheduler.IsFinishing) {
				yield return null;
			}

			Finish();
		}

		protected override void Init() {
			base.Init();

			m_playTime = 0f;

			DyScene.Instance.FxManager.Touch.IsBusy = false;
			
			DyPlayerManager pm = DyScene.Instance.PlayerManager; 
			pm.InstantiateHitObj(m_player);

			InitTouch();
		}

		protected override void Finish() {
			if(m_guide != null) {
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveSengokuNabeGuide, m_guide.gameObject);
				m_guide = null;
			}

			DyPlayerManager pm = DyScene.Instance.PlayerManager;
			// Pairs with InstantiateHitObj in Init.
			pm.DestroyHitObj(m_player);

			base.Finish();

			DyScene.Instance.PrevTransition(true);
			GameManager.Instance.fullscreenFader.Fade(0.0f, 0.0f);
		}

		private bool IsValidCameraControl() {
			if(m_touchMode != TouchMode.None) {
				return false;
			}
			return true;
		}

		private bool CustomIf(string[] param) {
			if(param[0].Equals("CameraOn") || param[0].Equals("CameraOff")) {
				// CameraOn and CameraOff are true once a food has been chosen; every other
				// condition is false.
				return (0 <= m_select);
			}
			return false;
		}

		private IEnumerator ResultPopup() {
			yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveWakeupSuccess);

			NetEventActiveResultEvent net = null;
			List<NetGetItemData> itemList = null;

			int option = 0;
			SchoolDatabase sdb = Database.Instance.school;

			// Asks the server for the result rewards for this event and character, with option 0.
			net = new NetEventActiveResultEvent(BIG_EVENT_ID, m_player.CharacterID, option);
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));
			itemList = net.retItemList;

			string label = null;

			if(m_result == DyActiveSengokuNabeSetting.Result.Like){
				// いいね！
				label = "active_result_like";
			} else if( m_result == DyActiveSengokuNabeSetting.Result.Hate ){
				// いやー
				label = "active_result_hate";
			}else if( m_result == DyActiveSengokuNabeSetting.Result.Suppon ){
				// すっぽんだ
				label = "active_result_suppon";
			}else if( m_result == DyActiveSengokuNabeSetting.Result.Poison ){
				// どくざこだ！
				label = "active_result_poison";
			}

			// Each of the four Result values has its own label; {0} in the message is filled with
			// the character's first name.
			string message = string.Format ( MessageManager.Instance.GetMessage( MESSAGE_BANK, label ), Database.Instance.chara.GetFirstName( m_player.CharacterID ));
			yield return CallResultPopup(net, itemList, (string itemName) => {
				// A second line naming the item is added only when an item name is passed.
				if(itemName != null) {
					return message + "\n" + string.Format(MessageManager.Instance.GetMessage(MESSAGE_BANK, "active_result_get"), itemName);
				}
				return message;		
			});
		}

		private DyEventItemManager.eType ConvertItem(DyEventItemManager.eType type, int chara) {
			if(type == DyEventItemManager.eType.sengokunabe_chop_suppon) {
				type = m_foodItemType;
			}
			return type;
		}

		private void InitNoTouch() {
			if(m_scheduler.IsExistSectionInMainScript("NO_TOUCH")) {
				// The idle prompt is armed only when the script has a NO_TOUCH section.
				m_noTouchStart = TimeWrapper.time;
			} else {
				m_noTouchStart = -1f;
			}
		}

		private void UpdateNoTouch() {
			if(m_noTouchStart < 0.0f) {
				return;
			}

			float diff = TimeWrapper.time - m_noTouchStart;
			// Fires once per event. If the timer started at 10.0 and noTouchWait is 5, the first
			// frame at or after 15.0 runs NO_TOUCH and turns the timer off.
			if(m_setting.noTouchWait <= diff) {
				m_scheduler.ExecuteSectionInMainScript("NO_TOUCH");
				m_noTouchStart = -1f;
			}
		}

		// 初期化
		private void InitTouch() {
			m_touchMode = TouchMode.None;

			// 料理
			m_food = m_scheduler.GetItemDictionary((int)m_foodItemType, -1, 0);

			// A hit collider must be on so the first touch can pick the food.
			m_food.SetEnableHit(true);

			m_food.transform.localScale = Vector3.one * m_setting.foodScale;

			m_foodInitPos = m_food.transform.position;
			m_foodInitRot = m_food.transform.rotation;
			m_foodZ = Camera.main.WorldToScreenPoint(m_foodInitPos).z;
		}

		// 更新
		private void UpdateTouch() {
			DyPlayerManager pm = DyScene.Instance.PlayerManager;

			pm.CheckTouch(ref m_touchInfo);

			if(m_touchMode == TouchMode.None) {
				// ドラッグ開始が料理か？
				if(m_touchInfo.IsHitObj) {
					DyEventItem item = m_touchInfo.hitObj.GetComponent<DyEventItem>();
					// Only the food starts a drag. Turning its hit off lets later touch checks
					// report the face hit objects under the food.
					if(item != null && item == m_food) {
						m_touchMode = TouchMode.Food;

						m_food.SetEnableHit(false);
					}
				}

			} else if(m_touchMode == TouchMode.Food) {

				// 顔に押し付けられたか
				if( m_touchInfo.IsHitObj && ( m_touchInfo.hitObj.name.Equals( "hit_mouth" ) || 
					m_touchInfo.hitObj.name.Equals( "hit_cheek_l" ) || 
					m_touchInfo.hitObj.name.Equals( "hit_cheek_r" ) ) ) {
					// There is no return here, so the food still follows the finger this frame.
					// Update_Play moves to the result on the next frame.
					m_isSuccess = true;
				}
				
				// ドラッグ終了
				if(!m_touchInfo.IsTouch) {
					// Letting go puts the food back in its starting pose and makes it touchable
					// again.
					m_food.transform.position = m_foodInitPos;
					m_food.transform.rotation = m_foodInitRot;

					m_food.SetEnableHit(true);

					m_touchMode = TouchMode.None;

					return;
				}
				
				// 料理を動かす
				Vector3 pos = m_touchInfo.touch.nativePosition;
				// The touch keeps the stored depth, so the food moves in a plane facing the
				// camera.
				pos.z = m_foodZ;
				pos = Camera.main.ScreenToWorldPoint(pos);
				m_food.transform.position = pos;
			}
		}

		// 選択ボタンを操作したときの動作
		private void OnClickSelect(int number) {
			// The value is used directly as the index into m_foodList.
			m_select = number;
		}

		private bool OnClickCamera() {

			// Camera mode is forced off while dragging; otherwise each click toggles it.
			if(!IsValidCameraControl()) {
				m_isCameraMode = false;
			} else {
				m_isCameraMode = !m_isCameraMode;
			}

			DyCameraControl cc = DyScene.Instance.CameraControl;
			if(m_isCameraMode) {
				m_scheduler.ImmediateExecuteInMainScript("CAMERA_ON");
			} else {
				m_scheduler.ImmediateExecuteInMainScript("CAMERA_OFF");
			}

			return m_isCameraMode;
		}

		/// <summary>
		/// Makes five independent draws, so duplicates can occur. Random.Range(int,int) excludes
		/// its upper bound, so q runs from 0 to 8; for example, q = 3 gives 2700004.
		/// </summary>
		public static int[] SelectFood(){
			int[] ret = new int[FOOD_COUNT];

			for(int i = 0; i < FOOD_COUNT; i++){
				int q = Random.Range(0, FOOD_TYPE_COUNT);
				int trueNo = FOOD_ID_FIRST + q;
				ret[i] = trueNo;
			}
			return ret;
		}
	}
}
