/*
 * Runs a flower-viewing active event. The entry transition loads the event message bank and
 * setting asset, and builds the character group from the character passed in. It then starts the
 * scheduler and hands off to CoroutineMain. CoroutineMain plays a random opening skit, optionally
 * shows a guide, plays START and switches m_update to Update_Play. There, a tapped player or event
 * item opens a Yes/No popup, and confirming it fills m_result and m_player. From then on
 * CoroutineResult plays the matching result skit and CoroutineFinish closes the event;
 * ResultPopup, set as the scheduler's result callback, requests rewards from the server and shows
 * the result text.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;


namespace LandeLor.Game.Dy
{
	public class DyActiveHanami : DyActiveEventBase 
	{
		private DyActiveHanamiSetting m_setting;
		private ActiveGuideBase m_guide;
		private IEnumerator m_coroutinePopup;
		private StringBuilder m_str = new StringBuilder(32);
		private int m_inputChara;
		private int m_result;
		private bool m_isFirstTouch;

		protected override IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			GameManager.Instance.fullscreenFader.Fade(0f, 1f);
			Singleton<IndicatorController>.Instance.Show();
			// 読み込み待ち
			if (!Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1121"))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1121);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading) yield return null;
			}
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(1121, s => assets = s);
			while (assets == null) yield return null;
			// m_setting has to be assigned here, before SelectCharacter below reads its
			// groupTable.
			m_setting = assets.GetAssetObject("DyActiveHanamiSetting") as DyActiveHanamiSetting;
			// 主人公とヒロイン
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState();
			// The same input character is sent again with the result request in ResultPopup.
			m_inputChara = (int)TransitionArgs[0];
			group.Member = SelectCharacter(m_inputChara);
			base.StartActiveEvent(es, group);

			m_scheduler.Setting(m_group, m_group.CameraTrans, true);
			// The event ID is derived from the first member of the selected group.
			int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Hanami, m_group.Member[0]);
			m_scheduler.Execute(eventID, true);
			m_scheduler.ResultCallback = ResultPopup;
			
			// 読み込み待ち
			while (m_scheduler.IsLoading) yield return null;
			Singleton<IndicatorController>.Instance.Hide();

			base.StartCoroutine(CoroutineMain());
		}
		
		private IEnumerator CoroutineMain()
		{
			while (m_scheduler.IsExecuting) yield return null;
			// イベント開始スキット
			int openingChara = UnityEngine.Random.Range(0, m_group.Member.Count);
			// d2 zero-pads the index, e.g. 1 becomes "OPENING01".
			string openingSection = string.Format("OPENING{0:d2}", openingChara);
			m_scheduler.ExecuteSectionInMainScript(openingSection);
			NextChildTransition(UIAssetManager.Type.CmnMovie);
			CmnMovie cm = null;
			while (cm == null)
			{
				cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
				yield return null;
			}
			cm.ResetSetting();
			// 終了待ち
			while (m_scheduler.IsExecuting) yield return null;
			DyScene.Instance.TalkManager.ClearFukidashi(true);
			// Init sets m_result to -1 and m_player to null, so Update_Play keeps reading touches
			// until a choice is confirmed.
			Init();

			// ガイド予提示
			if (0f < m_setting.guideDisplaySecond)
			{
				GameObject go = null;
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveHanamiGuide, loadGO => go = loadGO);
				while (go == null) yield return null;
				m_guide = go.GetComponent<ActiveGuideBase>();
				TransitionManager.SetCanvas(m_guide.gameObject);
			}
			else
			{
				m_guide = null;
			}
			yield return ClearChildTransition();
			
			// 開始スキット
			m_scheduler.ExecuteSectionInMainScript("START");
			// 終了待ち
			while (m_scheduler.IsExecuting) yield return null;
			if (m_guide != null)
			{
				m_guide.Display();
			}

			// プレイ開始
			m_update = Update_Play;
		}

		// タッチ終了
		private IEnumerator CoroutineFinish()
		{
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);
			yield return ClearChildTransition();
			while (GameManager.Instance.fullscreenFader.isFading) yield return null;
			// 演出終了
			m_scheduler.Finish();
			while (m_scheduler.IsFinishing) yield return null;
			Finish();
		}

		private void Update_Play()
		{
			// While a decision popup is open, touches and results are ignored;
			// CoroutineTouchDecide clears this field when the popup closes.
			if (m_coroutinePopup != null) return;
			// m_result stays -1 until a popup is answered with the confirming button.
			if (0 <= m_result)
			{
				GotoResult();
			}
			else
			{
				UpdateTouch();
			}
		}

		// 結果に行く
		private void GotoResult()
		{
			// Switching to Update_Idle first keeps Update_Play from starting CoroutineResult again
			// on the next update.
			m_update = Update_Idle;
			base.StartCoroutine(CoroutineResult());
		}

		// 結果演出
		private IEnumerator CoroutineResult()
		{
			// 選択演出
			m_scheduler.ExecuteSectionInMainScript("DECIDE");
			while (m_scheduler.IsExecuting) yield return null;

			// スキットを再生する
			NextChildTransition(UIAssetManager.Type.CmnMovie);

			// 終了スキット
			if (m_result == (int)DyActiveHanamiSetting.Type.Other)
			{
				// Other comes from tapping an event item, where m_player stays null, so there is
				// no member index to use.
				m_scheduler.ExecuteSectionInMainScript("RESULT_OTHER");
			}
			else
			{
				// The section number is the player's position in the group, e.g. members [A, B, C]
				// with B chosen gives "RESULT01", the same numbering as the OPENING sections.
				int cast = m_group.Member.IndexOf(m_player.CharacterID);
				m_scheduler.ExecuteSectionInMainScript(string.Format("RESULT{0:d2}", cast));
			}
			// 終了待ち
			while (m_scheduler.IsExecuting) yield return null;

			// 終了
			base.StartCoroutine(CoroutineFinish());
		}

		#region Initから使用するメソッド

		protected override void Init()
		{
			base.Init();
			m_result = -1;
			m_player = null;
			InitTouchAction();
		}

		/// <summary>
		/// The guide prefab is freed before base.Finish; afterwards the menu transition opens and
		/// the fader is reset.
		/// </summary>
		protected override void Finish()
		{
			// アセットの解放
			if (null != m_guide)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveHanamiGuide, m_guide.gameObject);
				m_guide = null;
			}
			base.Finish();
			DyScene.Instance.MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu);
			GameManager.Instance.fullscreenFader.Fade(0f, 0f);
		}

		#endregion

		#region カメラ操作

		private bool IsValidCameraControl()
		{
			// カットシーン再生中は操作できない
			if (m_scheduler.IsExecuting) return false;
			return true;
		}

		#endregion

		#region ポップアップ表示関係

		// 結果ポップアップを表示
		private IEnumerator ResultPopup()
		{
			yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveHanamiResult);

			NetEventActiveResultEvent net = null;
			List<NetGetItemData> itemList = null;

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			// 通信して結果を取得
			net = new NetEventActiveResultEvent(
				1121,
				m_inputChara,
				m_result
				);
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));

			itemList = net.retItemList;

			string label = null;
			// Any value other than HizaMakura or Soine falls back to the "other" label.
			if (m_result == (int)DyActiveHanamiSetting.Type.HizaMakura)
			{
				label = "active_result_hizamakura";
			}
			else if (m_result == (int)DyActiveHanamiSetting.Type.Soine)
			{
				label = "active_result_soine";
			}
			else
			{
				label = "active_result_other";
			}
			// For the Other result m_player is null, so an empty name is formatted into the
			// message.
			string name = string.Empty;
			if (m_player != null)
			{
				name = SingletonBehaviour<Database>.Instance.chara.GetFirstName(m_player.CharacterID);
			}
			string message = string.Format(Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1121", label), name);

			// When itemName is not null, a second line naming the item is appended to the result
			// message.
			yield return CallResultPopup(net, itemList,
				itemName => itemName != null
				? message + "\n" + string.Format(Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1121", "active_result_get"), itemName)
					: message
				);
		}

		#endregion

		#region タッチ動作

		private void InitTouchAction()
		{
			m_coroutinePopup = null;
			m_isFirstTouch = true;
		}

		private void UpdateTouch()
		{
			DyPlayerManager pm = DyScene.Instance.PlayerManager;
			pm.CheckTouch(ref m_touchInfo);
			if (m_touchInfo.IsTouch)
			{
				// Only the first touch of play dismisses the guide.
				if (m_isFirstTouch)
				{
					if (m_guide != null) m_guide.Exit();
					m_isFirstTouch = false;
				}
				// Only taps count: a hit player opens the popup for that player; a hit object
				// opens it with a null player only if it has a DyEventItem component.
				if (DyConst.IsTap(m_touchInfo.touch))
				{
					if (m_touchInfo.IsHitPlayer)
					{
						m_coroutinePopup = CoroutineTouchDecide(m_touchInfo.player);
						StartCoroutine(m_coroutinePopup);
					}
					else if (m_touchInfo.IsHitObj)
					{
						DyEventItem eo = m_touchInfo.hitObj.GetComponent<DyEventItem>();
						if (eo != null)
						{
							m_coroutinePopup = CoroutineTouchDecide(null);
							StartCoroutine(m_coroutinePopup);
						}
					}
				}
			}
		}

		private IEnumerator CoroutineTouchDecide(DyPlayer player)
		{
			int result = 0;
			string message = null;
			if (player != null)
			{
				string label = null;
				// typeTable is indexed by CharacterID, so an ID at or beyond its length throws
				// IndexOutOfRangeException; every type except HizaMakura uses the soine label.
				DyActiveHanamiSetting.Type type = m_setting.typeTable[player.CharacterID];
				if (type == DyActiveHanamiSetting.Type.HizaMakura)
				{
					label = "active_decide_hizamakura";
				}
				else
				{
					label = "active_decide_soine";
				}
				result = (int)type;
				message = string.Format(Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1121", label), SingletonBehaviour<Database>.Instance.chara.GetFirstName(player.CharacterID));
			}
			else
			{
				result = (int)DyActiveHanamiSetting.Type.Other;
				message = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1121", "active_decide_other");
			}

			int pushd = 0;
			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			popup.SetupButtonTexts(new PopupWindow.ButtonTextType[] { PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes });
			popup.SetupText((string)null, message);
			// pushd keeps the pressed button index; 1 counts as acceptance, and the button texts
			// are set in the order No, Yes.
			popup.onClick = button => pushd = button;
			popup.Open();
			while (popup.visible) yield return null;
			popup.onClick = null;
			if(pushd == 1)
			{
				m_player = player;
				m_result = result;
			}
			// Cleared whether or not the choice was accepted, so Update_Play either resumes touch
			// handling or, with m_result set, goes to the result.
			m_coroutinePopup = null;
		}

		#endregion

		/// <summary>
		/// 指定キャラクターのセリフがあるグループを選択します
		/// </summary>
		public List<int> SelectCharacter(int chara)
		{
			// Returns the first group whose members include chara, converted to ints; if no group
			// matches, it returns null.
			for (int i = 0; i < m_setting.groupTable.Length; i++)
			{
				DyActiveHanamiSetting.Group group = m_setting.groupTable[i];
				if (group.member.Contains((Character.Enum)chara))
				{
					List<int> result = new List<int>(group.member.Length);
					for (int j = 0; j < group.member.Length; j++)
					{
						result.Add((int)group.member[j]);
					}
					return result;
				}
			}
			return null;
		}
	}
}
