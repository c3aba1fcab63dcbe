/*
 * Runs a two-card pick minigame for one character: the player finds the ace between two cards, and
 * the other card is the joker. ExecuteEntryTransition loads the message bank and settings asset,
 * starts the event script, and then hands off to CoroutineMain. CoroutineMain waits for the intro
 * script, sets up the cards, guide and scene UI, and then installs Update_Play as the per-frame
 * handler. Tapping one card plays a hint reaction, and tapping the same card again decides. A
 * decision or the scene finishing switches to CoroutineResult, then CoroutineFinish, and the
 * scheduler's result callback sends the outcome to the server through ResultPopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DyActiveOldMaid : DyActiveEventBase
	{
		private enum Select
		{
			None,
			Left,
			Right
		}

		private DyActiveOldMaidSetting m_setting;

		private ActiveOldMaidScene m_scene;

		private ActiveOldMaidGuide m_guide;

		private bool m_isCameraMode;

		/// <summary>
		/// Last card tapped, or None before any tap; a second tap on this same card commits the
		/// choice.
		/// </summary>
		private DyActiveOldMaid.Select m_select;

		/// <summary>
		/// Chosen at random once per game in InitTouchAction; true puts the ace on the right card.
		/// </summary>
		private bool m_isRightAce;

		private bool m_isDecide;

		/// <summary>
		/// When true, the hint reaction shown after a tap points the opposite way to the real
		/// answer.
		/// </summary>
		private bool m_isLier;

		private bool m_isFirstTouch;

		private DyEventItem m_cardLeft;

		private DyEventItem m_cardRight;

		private DyEventItem m_cardSelect;

		private StringBuilder m_str = new StringBuilder(32);

		private string m_aceSection;

		private string m_jokerSection;

		private int m_reactionNo;

		/// <summary>
		/// Seconds since the last tap, or -1 when the idle reaction is off or has already played.
		/// </summary>
		private float m_noTouchTime;

		protected override IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			// The first transition argument must be the character ID, boxed as an int.
			int charaID = (int)base.TransitionArgs[0];
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState(charaID);
			base.StartActiveEvent(es, group);
			GameManager.Instance.fullscreenFader.Fade(0f, 1f);
			Singleton<IndicatorController>.Instance.Show();
			// Fetches the message sheet only if it is not already cached, and polls until the load
			// ends.
			if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1101"))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1101);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// The callback fills assets, and the loop below polls until it is set.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(1101, delegate(OpenEventSettingAssetManager.openEventSettingAssets s)
			{
				assets = s;
			});
			while (assets == null)
			{
				yield return null;
			}
			this.m_setting = (assets.GetAssetObject("DyActiveOldMaidSetting") as DyActiveOldMaidSetting);
			this.m_scene = null;
			this.m_group.Place = DyConst.ePlace.CLASS_ROOM;
			this.m_scheduler.Setting(this.m_group, this.m_group.CameraTrans, true);
			int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.OldMaid, this.m_group.Member[0]);
			this.m_scheduler.Execute(eventID, true, null);
			// The scheduler calls this at its result step, and it sends the outcome through
			// ResultPopup.
			this.m_scheduler.ResultCallback = new Func<IEnumerator>(this.ResultPopup);
			while (this.m_scheduler.IsLoading)
			{
				yield return null;
			}
			this.m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);
			Singleton<IndicatorController>.Instance.Hide();
			base.StartCoroutine(this.CoroutineMain());
			yield break;
		}

		private IEnumerator CoroutineMain()
		{
			this.NextChildTransition(UIAssetManager.Type.CmnMovie, true, null, false);
			CmnMovie cm = null;
			while (cm == null)
			{
				cm = (TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie);
				yield return null;
			}
			cm.ResetSetting();
			// Setup waits until the intro script finishes, so the cards it places can be found.
			while (this.m_scheduler.IsExecuting)
			{
				yield return null;
			}
			DyScene.Instance.TalkManager.ClearFukidashi(true);
			this.Init();
			// A guideDisplaySecond of zero or less turns the guide overlay off altogether.
			if (this.m_setting.guideDisplaySecond > 0f)
			{
				GameObject go = null;
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveOldMaidGuide, delegate(GameObject loadGO)
				{
					go = loadGO;
				});
				while (go == null)
				{
					yield return null;
				}
				this.m_guide = go.GetComponent<ActiveOldMaidGuide>();
				TransitionManager.SetCanvas(this.m_guide.gameObject);
			}
			else
			{
				this.m_guide = null;
			}
			this.NextChildTransition(UIAssetManager.Type.ActiveOldMaidScene, true, null, false);
			while (this.m_scene == null)
			{
				this.m_scene = (TransitionManager.Get(UIAssetManager.Type.ActiveOldMaidScene) as ActiveOldMaidScene);
				yield return null;
			}
			// The scene asks OnClickCamera for the new camera state when its button is pressed.
			this.m_scene.onClickCamera = new Func<bool>(this.OnClickCamera);
			while (this.m_scene.IsExecTransition)
			{
				yield return null;
			}
			if (this.m_guide != null)
			{
				this.m_guide.SetTexture(ActiveOldMaidGuide.TexType.Select);
				this.m_guide.Display(this.m_setting.guideDisplaySecond);
			}
			this.m_update = new Action(this.Update_Play);
			yield break;
		}

		private IEnumerator CoroutineFinish()
		{
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);
			yield return this.ClearChildTransition();
			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}
			this.m_scheduler.Finish();
			while (this.m_scheduler.IsFinishing)
			{
				yield return null;
			}
			this.Finish();
			yield break;
		}

		/// <summary>
		/// Runs every frame while the player is choosing, and the branch order matters: a decision
		/// wins over the scene finishing, and touches are only read when neither has happened.
		/// </summary>
		private void Update_Play()
		{
			bool flag = this.IsValidCameraControl();
			this.m_scene.SetEnableCameraButton(flag);
			if (this.m_isDecide)
			{
				this.m_isSuccess = this.IsHit(this.m_select);
				this.GotoResult();
			}
			else if (this.m_scene.IsFinish)
			{
				this.m_isDecide = false;
				this.m_isSuccess = false;
				this.GotoResult();
			}
			else if (!this.m_isCameraMode)
			{
				this.UpdateTouch();
				// The idle timer only runs while no script section is playing, so a reaction never
				// counts toward the wait.
				if (flag)
				{
					this.UpdateNoTouch();
				}
			}
		}

		private void GotoResult()
		{
			// Switching to Update_Idle first keeps the next frame from starting a second result
			// coroutine.
			this.m_update = new Action(this.Update_Idle);
			base.StartCoroutine(this.CoroutineResult());
		}

		private IEnumerator CoroutineResult()
		{
			// Hides the selection marker so it does not show during the reveal.
			this.m_cardSelect.gameObject.SetActive(false);
			if (this.m_isDecide)
			{
				if (this.m_select == DyActiveOldMaid.Select.Left)
				{
					this.m_scheduler.ExecuteSectionInMainScript("DECIDE_LEFT");
				}
				else
				{
					this.m_scheduler.ExecuteSectionInMainScript("DECIDE_RIGHT");
				}
				while (this.m_scheduler.IsExecuting)
				{
					yield return null;
				}
				if (this.m_isSuccess)
				{
					this.m_scheduler.ExecuteSectionInMainScript("OPEN_ACE");
					while (this.m_scheduler.IsExecuting)
					{
						yield return null;
					}
					yield return this.DisplayResultUIAddSE(UIAssetManager.Type.ActiveOldMaidWin, null);
					this.m_scheduler.ExecuteSectionInMainScript("DELETE_ACE");
				}
				else
				{
					this.m_scheduler.ExecuteSectionInMainScript("OPEN_JOKER");
					while (this.m_scheduler.IsExecuting)
					{
						yield return null;
					}
					yield return this.DisplayResultUIAddSE(UIAssetManager.Type.ActiveOldMaidLose, null);
					this.m_scheduler.ExecuteSectionInMainScript("DELETE_JOKER");
				}
				while (this.m_scheduler.IsExecuting)
				{
					yield return null;
				}
			}
			else
			{
				// No card was chosen, so there is no reveal and only the lose banner is shown.
				yield return this.DisplayResultUIAddSE(UIAssetManager.Type.ActiveOldMaidLose, null);
			}
			this.NextChildTransition(UIAssetManager.Type.CmnMovie, true, null, false);
			if (this.m_isSuccess)
			{
				// m_isSuccess is false on the no-decision path, so that path always ends in
				// RESULT01.
				this.m_scheduler.ExecuteSectionInMainScript("RESULT00");
			}
			else
			{
				this.m_scheduler.ExecuteSectionInMainScript("RESULT01");
			}
			while (this.m_scheduler.IsExecuting)
			{
				yield return null;
			}
			base.StartCoroutine(this.CoroutineFinish());
			yield break;
		}

		protected override void Init()
		{
			base.Init();
			this.m_isCameraMode = false;
			this.m_playTime = 0f;
			this.InitTouchAction();
			this.InitNoTouch();
		}

		protected override void Finish()
		{
			// The guide is loaded separately from the child transitions, so it is freed here
			// before the base teardown.
			if (this.m_guide != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveOldMaidGuide, this.m_guide.gameObject);
				this.m_guide = null;
			}
			base.Finish();
			DyScene.Instance.MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu, true, null);
			GameManager.Instance.fullscreenFader.Fade(0f, 0f);
		}

		private bool IsValidCameraControl()
		{
			return !this.m_scheduler.IsExecuting;
		}

		private IEnumerator ResultPopup()
		{
			NetEventActiveResultEvent net = null;
			List<NetGetItemData> itemList = null;
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			// The server receives 1 for a win and 0 for a loss.
			int option = this.m_isSuccess ? 1 : 0;
			net = new NetEventActiveResultEvent(1101, this.m_player.CharacterID, option);
			yield return base.StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
			itemList = net.retItemList;
			string label = null;
			if (this.m_isSuccess)
			{
				label = "active_result_success";
			}
			else
			{
				label = "active_result_failed";
			}
			// Fills the first-name slot of the result text, and the delegate below adds a reward
			// line only when an item name is given.
			string message = string.Format(Singleton<MessageManager>.Instance.GetMessage("big_event_1101", label), SingletonBehaviour<Database>.Instance.chara.GetFirstName(this.m_player.CharacterID));
			yield return this.CallResultPopup(net, itemList, delegate(string itemName)
			{
				if (itemName != null)
				{
					return string.Concat(new string[]
					{
						message,
						"\n",
						string.Format(Singleton<MessageManager>.Instance.GetMessage("big_event_1101", "active_result_get"), itemName)
					});
				}
				return message;
			}, null);
			yield break;
		}

		private void InitNoTouch()
		{
			// The idle reaction is on only if the script defines a NO_TOUCH section.
			if (this.m_scheduler.IsExistSectionInMainScript("NO_TOUCH"))
			{
				this.m_noTouchTime = 0f;
			}
			else
			{
				this.m_noTouchTime = -1f;
			}
		}

		private void UpdateNoTouch()
		{
			if (this.m_noTouchTime < 0f)
			{
				return;
			}
			float deltaTime = TimeWrapper.deltaTime;
			this.m_noTouchTime += deltaTime;
			// With noTouchWait at 5, five seconds without a tap play NO_TOUCH once, and then the
			// timer turns off until the next tap resets it.
			if (this.m_noTouchTime >= this.m_setting.noTouchWait)
			{
				this.m_scheduler.ExecuteSectionInMainScript("NO_TOUCH");
				this.m_noTouchTime = -1f;
			}
		}

		private void InitTouchAction()
		{
			// Looks for a card placed for any character (-1) first, and falls back to this
			// character's card; index 0 is the left card and index 1 the right.
			this.m_cardLeft = this.m_scheduler.GetItemDictionary(130, -1, 0);
			if (this.m_cardLeft == null)
			{
				this.m_cardLeft = this.m_scheduler.GetItemDictionary(130, this.m_player.CharacterID, 0);
			}
			this.m_cardRight = this.m_scheduler.GetItemDictionary(130, -1, 1);
			if (this.m_cardRight == null)
			{
				this.m_cardRight = this.m_scheduler.GetItemDictionary(130, this.m_player.CharacterID, 1);
			}
			// Item 132 is the marker shown over the tapped card.
			this.m_cardSelect = DyScene.Instance.EventItemManager.AllocForce(132);
			this.m_cardSelect.gameObject.SetActive(false);
			this.m_cardLeft.SetEnableHit(true);
			this.m_cardRight.SetEnableHit(true);
			this.m_select = DyActiveOldMaid.Select.None;
			this.m_isDecide = false;
			this.m_isLier = this.m_setting.IsLier(this.m_player.CharacterID);
			// The integer Range excludes its upper bound, so this yields 0 or 1, a 50% chance for
			// each side.
			this.m_isRightAce = (UnityEngine.Random.Range(0, 2) == 1);
			this.SetReactionSection();
			this.m_isFirstTouch = true;
		}

		private void UpdateTouch()
		{
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.CheckTouch(ref this.m_touchInfo);
			if (this.m_touchInfo.IsHitObj && DyConst.IsTap(this.m_touchInfo.touch))
			{
				DyEventItem component = this.m_touchInfo.hitObj.GetComponent<DyEventItem>();
				if (!(component == null))
				{
					// On the first tap the guide switches from the select hint to the decide hint.
					if (this.m_isFirstTouch)
					{
						if (this.m_guide != null)
						{
							this.m_guide.SetTexture(ActiveOldMaidGuide.TexType.Decide);
							this.m_guide.Display(this.m_setting.guideDisplaySecond);
						}
						this.m_isFirstTouch = false;
					}
					if (component == this.m_cardLeft)
					{
						this.TouchCard(DyActiveOldMaid.Select.Left);
					}
					else if (component == this.m_cardRight)
					{
						this.TouchCard(DyActiveOldMaid.Select.Right);
					}
					this.m_cardSelect.gameObject.SetActive(true);
					// Parents the marker to the tapped item without keeping world position, so it
					// sits at that item's local origin.
					this.m_cardSelect.transform.SetParent(component.transform, false);
					// Each tap restarts the idle timer, if the script supports one.
					this.InitNoTouch();
				}
			}
		}

		private void TouchCard(DyActiveOldMaid.Select select)
		{
			// A second tap on the same card commits. A tap on the other card only plays a hint and
			// moves the selection.
			if (this.m_select == select)
			{
				this.m_isDecide = true;
			}
			else
			{
				bool flag = this.IsHit(select);
				if (this.m_isLier)
				{
					// Example: the ace is on the right, the player taps left, IsHit gives false,
					// and a liar turns this to true, so the ace reaction plays over the joker.
					flag = !flag;
				}
				if (flag)
				{
					this.m_scheduler.ExecuteSectionInMainScript(this.m_aceSection);
				}
				else
				{
					this.m_scheduler.ExecuteSectionInMainScript(this.m_jokerSection);
				}
				this.m_select = select;
			}
		}

		private bool IsHit(DyActiveOldMaid.Select select)
		{
			// Compares the ace side with the tapped side. Example: with m_isRightAce false and
			// Left, false == false gives true, which is a hit.
			return this.m_isRightAce == (select == DyActiveOldMaid.Select.Right);
		}

		private void SetReactionSection()
		{
			// Keeps only the indices where both the ACE and the JOKER sections exist, so the pair
			// always matches. With the default maximum of 8, it checks 00 through 07.
			List<int> list = new List<int>(this.m_setting.reactionVariationMax);
			for (int i = 0; i < this.m_setting.reactionVariationMax; i++)
			{
				this.m_str.Clear();
				// d2 pads to two digits, so index 3 gives SELECT_ACE_03.
				this.m_str.AppendFormat("SELECT_ACE_{0:d2}", i);
				if (this.m_scheduler.IsExistSectionInMainScript(this.m_str.ToString()))
				{
					this.m_str.Clear();
					this.m_str.AppendFormat("SELECT_JOKER_{0:d2}", i);
					if (this.m_scheduler.IsExistSectionInMainScript(this.m_str.ToString()))
					{
						list.Add(i);
					}
				}
			}
			// Picks one valid index at random for the whole game, or falls back to 00 if none
			// exist.
			this.m_reactionNo = (list.Count > 0) ? list[UnityEngine.Random.Range(0, list.Count)] : 0;
			this.m_str.Clear();
			this.m_str.AppendFormat("SELECT_ACE_{0:d2}", this.m_reactionNo);
			this.m_aceSection = this.m_str.ToString();
			this.m_str.Clear();
			this.m_str.AppendFormat("SELECT_JOKER_{0:d2}", this.m_reactionNo);
			this.m_jokerSection = this.m_str.ToString();
		}

		private bool OnClickCamera()
		{
			// While a script section is running, camera mode is forced off instead of toggled.
			if (!this.IsValidCameraControl())
			{
				this.m_isCameraMode = false;
			}
			else
			{
				this.m_isCameraMode = !this.m_isCameraMode;
			}
			DyCameraControl cameraControl = DyScene.Instance.CameraControl;
			if (this.m_isCameraMode)
			{
				this.m_scheduler.ImmediateExecuteInMainScript("CAMERA_ON");
			}
			else
			{
				this.m_scheduler.ImmediateExecuteInMainScript("CAMERA_OFF");
			}
			// The scene uses the returned state to show whether camera mode is on.
			return this.m_isCameraMode;
		}
	}
}
