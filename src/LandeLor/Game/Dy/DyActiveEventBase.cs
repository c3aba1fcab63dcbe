/*
 * Base for active touch events: holds the scheduler, group, player and play timer, and drives the
 * subclass through a swappable per-frame delegate, m_update, which starts as Update_Idle. A
 * subclass calls StartActiveEvent first, then LoadEffect, Init before play and Finish at the end,
 * which drops the touch objects and unloads the effects. Helpers count play time, take tap and
 * swipe particles from a pooled loader, toggle the looped stroke sound, show result UI and popups,
 * and tear down child transitions. ActiveCamera toggles a free camera and restores the saved pose
 * when it is switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アクティブイベント基底
	/// </summary>
	public abstract class DyActiveEventBase : TransitionRoot
	{
		//--------------------------------------------------
		// 定数.
		//--------------------------------------------------

		/// <summary>
		/// エフェクトタイプ.
		/// </summary>
		private enum FxType
		{
			/* シングル - */ Tap,
			/* - ダブル */ Swipe,
		}

		/// <summary>
		/// エフェクトタイプ数.
		/// </summary>
		private static readonly int FXTYPE_COUNT = Utility.EnumCount<FxType>();

		/// <summary>
		/// スワイプエフェクト間隔.
		/// </summary>
		private const float SWIPE_EFFECT_INTERVAL = 0.2f;

		//--------------------------------------------------
		// メンバ変数.
		//--------------------------------------------------

		/// <summary>
		/// スクリプト実行クラス
		/// </summary>
		protected DyEventScheduler m_scheduler;

		/// <summary>
		/// グループ設定
		/// </summary>
		protected DyGroupSetting.GroupState m_group;

		/// <summary>
		/// プレイヤー
		/// </summary>
		protected DyPlayer m_player;

		/// <summary>
		/// 更新
		/// </summary>
		protected System.Action m_update;

		/// <summary>
		/// プレイ時間
		/// </summary>
		protected float m_playTime;

		/// <summary>
		/// 制限時間
		/// </summary>
		protected float m_maxTime;

		/// <summary>
		/// 成功/失敗
		/// </summary>
		protected bool m_isSuccess;

		/// <summary>
		/// 終了したかどうか
		/// </summary>
		protected bool m_isFinish;

		/// <summary>
		/// プレイヤータッチ情報
		/// </summary>
		protected DyPlayerManager.PlayerTouchInfo m_touchInfo;

		/// <summary>
		/// 当たり判定検出情報
		/// </summary>
		protected DyPlayerManager.PartsTouchInfo m_hitInfo;

		/// <summary>
		/// 当たり判定タッチカウンタ
		/// </summary>
		protected DyPlayerManager.PartsTouchCounter m_touchCounter;

		/// <summary>
		/// スワイプエフェクト
		/// </summary>
		private float m_swipeEffectInterval;

		/// <summary>
		/// SEを再生中かどうか
		/// </summary>
		private bool m_isSwipeSe;

		/// <summary>
		/// エフェクトローダー
		/// </summary>
		private DyFxCustomList.Loader m_fxLoader;

		//--------------------------------------------------
		// MonoBehaviour.
		//--------------------------------------------------

		/// <summary>
		/// 生成時に呼ばれます.
		/// </summary>
		protected override void Awake()
		{
			// m_update is set here so Update has a delegate to call from the first frame.
			base.Awake();
			m_update = Update_Idle;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		private void Update()
		{
			// Forwards each frame to whichever handler the subclass has installed.
			m_update();
		}

		/// <summary>
		/// 開始する
		/// </summary>
		public virtual void StartActiveEvent(DyEventScheduler es, DyGroupSetting.GroupState group)
		{
			//カメラ位置をここで更新、起動時に操作可能になるまでに遅延があり、その間のカメラのアクションが作物にひきずられるのを防ぐ
			DyScene.Instance.CameraControl.SetCameraFov(45.0f);

			m_scheduler = es;
			m_group = group;
			// Resets the scheduler before the subclass runs any sequence on it.
			m_scheduler.Reset();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected virtual void Init()
		{
			m_isSuccess = false;
			m_isFinish = false;

			// The touch objects are kept across Init calls; Finish drops them so the next Init
			// makes fresh ones.
			if (m_touchInfo == null)
			{
				m_touchInfo = new DyPlayerManager.PlayerTouchInfo();
			}
			if (m_hitInfo == null)
			{
				m_hitInfo = new DyPlayerManager.PartsTouchInfo();
			}
			if (m_touchCounter == null)
			{
				m_touchCounter = new DyPlayerManager.PartsTouchCounter();
			}
		}

		/// <summary>
		/// 終了
		/// </summary>
		protected virtual void Finish()
		{
			m_touchInfo = null;
			m_hitInfo = null;
			m_touchCounter = null;

			m_update = Update_Idle;
			UnloadEffect();
		}

		/// <summary>
		/// 待機
		/// </summary>
		protected virtual void Update_Idle()
		{
		}

		/// <summary>
		/// 時間更新
		/// </summary>
		protected bool UpdateTime()
		{
			float dt = TimeWrapper.deltaTime;
			m_playTime += dt;

			// Strictly greater: with m_maxTime 99, timeout comes on the first frame the play time
			// passes 99.
			return m_playTime > m_maxTime;
		}

		/// <summary>
		/// 残り時間を更新.
		/// </summary>
		protected int GetDisplayTime()
		{
			// Truncates toward zero: max 99 and play 0.5 give 98; past the limit, -1.3 becomes -1
			// and is clamped to 0.
			int disp = (int)(m_maxTime - m_playTime);
			disp = Mathf.Max(disp, 0);
			return disp;
		}

		/// <summary>
		/// リザルトポップアップ
		/// </summary>
		protected IEnumerator CallResultPopup(NetBase net, List<NetGetItemData> itemList, System.Func<string, string> callbackMessage, IEnumerator coroutinePreMessage = null)
		{
			PopupWindow popup = GameManager.Instance.systemPopup;

			// A net result with return code -12802 shows the big_event_expired message in place of
			// the pre-message and item popups.
			if (net != null && net.returnCode == -12802)
			{
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
				popup.SetupText(string.Empty, Singleton<MessageManager>.Instance.GetMessage("day", "big_event_expired"));
				popup.Open();
				while (popup.visible)
				{
					yield return null;
				}
			}
			else
			{
				if (coroutinePreMessage != null)
				{
					// The optional pre-message coroutine runs to completion before any item popup.
					yield return StartCoroutine(coroutinePreMessage);
				}
				if (itemList != null && itemList.Count > 0)
				{
					// Each item gets its own popup, and the next opens only after the previous one
					// closes; the callback receives that item's name.
					for (int i = 0; i < itemList.Count; ++i)
					{
						NetGetItemData item = itemList[i];
						string itemName = DyUtility.GetItemName(item.itemID);

						popup.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
						popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
						popup.SetupItemQuantity(item.itemID, item.quantity);
						popup.SetupText(string.Empty, callbackMessage(itemName));
						popup.Open();
						while (popup.visible)
						{
							yield return null;
						}
					}

					// リザルトポップアップ表示後は閉じるモーション再生を抑制
					popup.itemNum = 0;
				}
				else
				{
					popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
					// Without items, one popup is shown and the callback receives null as the
					// name.
					popup.SetupText(string.Empty, callbackMessage(null));
					popup.Open();
					while (popup.visible)
					{
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// 成功/失敗表示
		/// </summary>
		protected virtual IEnumerator DisplayResultUI(UIAssetManager.Type type, object[] args = null)
		{
			// Polls until the child exists as a CommuSingleResult, then waits for its transition
			// to finish.
			NextChildTransition(type, true, args);
			CommuSingleResult resultUI = null;
			while (resultUI == null)
			{
				resultUI = TransitionManager.Get(type) as CommuSingleResult;
				yield return null;
			}

			while (resultUI.IsExecTransition)
			{
				yield return null;
			}

			// 遷移終了
		}

		/// <summary>
		/// SE付きの成功/失敗表示
		/// </summary>
		protected IEnumerator DisplayResultUIAddSE(UIAssetManager.Type type, object[] args = null)
		{
			// SE
			DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.CommuSingle, "SE_7090");

			// The SE starts before the result UI transition begins.
			yield return DisplayResultUI(type, args);
		}

		/// <summary>
		/// 子遷移削除
		/// </summary>
		protected IEnumerator ClearChildTransition()
		{
			// Clears the history, steps back, and waits until every child menu is gone.
			ClearChildHistory();
			PrevTransition(true);
			while (childMenus.Count > 0)
			{
				yield return null;
			}
		}

		/// <summary>
		/// エフェクトロード
		/// </summary>
		protected IEnumerator LoadEffect()
		{
			m_swipeEffectInterval = 0.0f;
			m_isSwipeSe = false;

			m_fxLoader = new DyFxCustomList.Loader();
			var capaList = new List<int>(FXTYPE_COUNT);
			// Capacities follow FxType order, one tap particle and ten swipe particles, so the Add
			// order must match the enum.
			capaList.Add(1);
			capaList.Add(10);
			yield return m_fxLoader.Execute(DyFxManager.eAssetBundle.active_touch, capaList);
		}

		/// <summary>
		/// エフェクトアンロード
		/// </summary>
		protected void UnloadEffect()
		{
			if (m_fxLoader != null)
			{
				m_fxLoader.Unload();
				m_fxLoader = null;
			}
		}

		/// <summary>
		/// 撫でるSE管理
		/// </summary>
		protected bool UpdateEffect(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
		{
			if (point == DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				return false;
			}
			if (m_touchCounter.IsSwipe(point) == false)
			{
				return false;
			}

			// The first swipe frame spawns a particle, then 0.2 seconds are counted down by
			// deltaTime before the next; if Alloc returns null the interval stays unset and the
			// spawn is retried next frame.
			if (m_swipeEffectInterval > 0.0f)
			{
				m_swipeEffectInterval -= TimeWrapper.deltaTime;
			}
			else
			{
				DyFxParticleObject fx = m_fxLoader.Alloc((int)FxType.Swipe);
				if (fx != null)
				{
					Vector3 pos = m_touchCounter.SwipePos(point);
					// ScreenToWorldPoint uses z as the distance from the camera, placing the
					// effect 0.4 units in front of it.
					pos.z = 0.4f;
					Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos);
					fx.transform.position = worldPos;
					fx.isFreeInKill = true;
					fx.Play();

					m_swipeEffectInterval = SWIPE_EFFECT_INTERVAL;
				}
			}
			// Returns true while the point is swiped even if no particle was spawned, which keeps
			// the stroke sound on.
			return true;
		}

		/// <summary>
		/// 撫でるエフェクト制御
		/// </summary>
		protected void ClearEffect()
		{
			m_fxLoader.Clear();
		}

		/// <summary>
		/// スワイプSEを更新する
		/// </summary>
		protected void UpdateSwipeSe(bool on)
		{
			if (on)
			{
				// The flag ensures PlayLoopSE and StopLoopSE run only on a change, not every
				// frame.
				if (m_isSwipeSe == false)
				{
					GameSound.PlayLoopSE(GameSound.SeID.Chara_Stroke);
					m_isSwipeSe = true;
				}
			}
			else
			{
				if (m_isSwipeSe)
				{
					GameSound.StopLoopSE();
					m_isSwipeSe = false;
				}
			}
		}

		/// <summary>
		/// タップ時エフェクト
		/// </summary>
		protected void TapEffect(Vector3 screenPos)
		{
			DyFxParticleObject fx = m_fxLoader.Alloc((int)FxType.Tap);
			// With no free tap particle, neither the effect nor the clap sound plays.
			if (fx == null) return;

			screenPos.z = 0.4f;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
			fx.transform.position = worldPos;
			fx.isFreeInKill = true;
			fx.Play();

			GameSound.PlaySE(GameSound.SeID.Chara_Clap);
		}

		/// <summary>
		/// カメラ制御
		/// </summary>
		protected class ActiveCamera
		{
			private Vector3 m_cameraPos;
			private Quaternion m_cameraRot;
			private bool m_isCameraMode;

			//--------------------------------------------------
			// プロパティ.
			//--------------------------------------------------

			/// <summary>
			/// カメラ操作中かどうか
			/// </summary>
			public bool IsCameraMode
			{
				get { return m_isCameraMode; }
			}

			//--------------------------------------------------
			// Public.
			//--------------------------------------------------

			/// <summary>
			/// 初期化
			/// </summary>
			public void Init()
			{
				m_isCameraMode = false;
			}

			/// <summary>
			/// カメラボタンが押された
			/// </summary>
			public bool OnClickCamera(bool isCameraCtrl, System.Action cameraReset = null)
			{
				// When control is not allowed the mode is forced off; otherwise each click toggles
				// it. Only a change moves the camera: turning on saves the pose, runs the optional
				// reset and starts the free camera, and turning off restores the saved pose.
				bool prev = m_isCameraMode;
				if (isCameraCtrl == false)
				{
					m_isCameraMode = false;
				}
				else
				{
					m_isCameraMode = !m_isCameraMode;
				}

				if (prev != m_isCameraMode)
				{
					DyCameraControl cam = DyScene.Instance.CameraControl;
					if (m_isCameraMode)
					{
						m_cameraPos = cam.CameraTrans.position;
						m_cameraRot = cam.CameraTrans.rotation;
						if (cameraReset != null)
						{
							cameraReset();
						}
						cam.StartActiveCamera();
					}
					else
					{
						cam.SetFixCamera(m_cameraPos, m_cameraRot);
					}
				}

				return m_isCameraMode;
			}
		}
	}
}
