/*
 * Runs two per-frame features for the player team: friend combinations and the friend-down
 * sequence. A combination starts when the controllable player meets a configured danger or
 * low-life condition while another player likes them. A friend-down plays a cut scene and then a
 * timed buff after a liked teammate dies. Both features share one speech-bubble queue, and
 * PlayedInBattle limits each combination and the friend-down to one use per battle. Initialize
 * must run after the start players exist, because BeginFriendDown indexes the best-friend list it
 * builds. The stat queries (CanAttack, GetAvoidRatio and the rest) check whichever feature is
 * active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShPlayerFriendController
	{
		private class CaptionInfo
		{
			public ShPlayer player;

			public string label;
		}

		/// <summary>
		/// Combination numbers 1..3 map to indices 0..2 through a clamp, so out-of-range numbers
		/// land on the ends. For example, 5 gives Clamp(4,0,2) = 2.
		/// </summary>
		private class PlayedInBattle
		{
			public bool friendDown;

			public List<bool> combList;

			public PlayedInBattle()
			{
				// A list's Capacity is not its Count, so this loop fills in three false entries.
				// Without it, the indexers in PlayedCombination would throw.
				combList = new List<bool>(3);
				for (int i = 0; i < combList.Capacity; i++)
				{
					combList.Add(false);
				}
			}

			public void Initialize()
			{
				friendDown = false;
				for (int i = 0; i < combList.Count; i++)
				{
					combList[i] = false;
				}
			}

			public void PlayedCombination(int combNum)
			{
				int combIndex = GetCombIndex(combNum);
				combList[combIndex] = true;
			}

			public bool IsPlayedCombination(int combNum)
			{
				int combIndex = GetCombIndex(combNum);
				return combList[combIndex];
			}

			private int GetCombIndex(int combNum)
			{
				return Mathf.Clamp(combNum - 1, 0, 2);
			}

			/// <summary>
			/// Returns a zero-based index, not a combination number, and returns -1 once all three
			/// have been played.
			/// </summary>
			public int ChooseRandomInNotPlay()
			{
				List<int> list = new List<int>(combList.Count);
				for (int i = 0; i < combList.Count; i++)
				{
					if (!combList[i])
					{
						list.Add(i);
					}
				}
				if (ListExtension.IsEmpty(list))
				{
					return -1;
				}
				int index = UnityEngine.Random.Range(0, list.Count);
				return list[index];
			}
		}

		private class CombInfo
		{
			public ShPlayer supporter;

			public ShPlayer center;

			public int friendLevel;

			public int combNumber;

			public CombInfo(ShPlayer supporter_, int flv_, int cno_, ShPlayer center_)
			{
				supporter = supporter_;
				friendLevel = flv_;
				combNumber = cno_;
				center = center_;
			}
		}

		private class BestFriendInfo
		{
			public ShPlayer mine;

			public ShPlayer friend;

			public int level;

			public FriendDownData data;
		}

		public const float FUKIDASHI_TIME = 2f;

		private int mDownEventCounter;

		private Queue<CaptionInfo> mCaptionQueue;

		private ShDemoTimer mCaptionTimer;

		private ShDemoTimer mCombCheckStartTimer;

		private ShPlayerFriendController.PlayedInBattle mPlayedInBattle;

		private ShPlayerFriendController.CombInfo mActiveCombInfo;

		private ShDemoTimer mCombTimer;

		/// <summary>
		/// Holds the combination state step: Idle, Wait (cooldown), Watch (look for a trigger) or
		/// Attacking. Swapping this delegate is how states change.
		/// </summary>
		private Action mUpdateComb;

		private ShPlayerFriendController.BestFriendInfo mActiveBestFriendInfo;

		private ShPlayerFriendController.BestFriendInfo mPrevBestFriendInfo;

		private List<ShPlayerFriendController.BestFriendInfo> mBestFriendList;

		private ShDemoTimer mFriendDownTimer;

		private Action mUpdateFriendDown;

		private List<ShPlayer> mFriendDownActorList;

		public bool isRunningCombination
		{
			get
			{
				if (mActiveCombInfo == null)
				{
					return false;
				}
				return true;
			}
		}

		public bool isRunningAnything
		{
			get
			{
				if (isRunningCombination)
				{
					return true;
				}
				if (isRunningFriendDown)
				{
					return true;
				}
				return false;
			}
		}

		public int combinationNumber
		{
			get
			{
				if (mActiveCombInfo != null)
				{
					return mActiveCombInfo.combNumber;
				}
				return 0;
			}
		}

		public FriendCombinationData combinationData
		{
			get
			{
				if (isRunningCombination)
				{
					// Combination numbers are 1-based while the config array is 0-based.
					return ShPlayerConfig.Instance.friendCombData[combinationNumber - 1];
				}
				return null;
			}
		}

		public ShPlayer combinationMain
		{
			get
			{
				if (mActiveCombInfo == null)
				{
					return null;
				}
				return mActiveCombInfo.center;
			}
		}

		public ShPlayer combinationSupporter
		{
			get
			{
				if (mActiveCombInfo == null)
				{
					return null;
				}
				return mActiveCombInfo.supporter;
			}
		}

		public bool isRunningFriendDown
		{
			get
			{
				if (mActiveBestFriendInfo == null)
				{
					return false;
				}
				return true;
			}
		}

		public ShPlayer lastBestFriend
		{
			get;
			private set;
		}

		public ShPlayerFriendController()
		{
			mPlayedInBattle = new ShPlayerFriendController.PlayedInBattle();
			mCaptionQueue = new Queue<ShPlayerFriendController.CaptionInfo>();
			mCaptionTimer = new ShDemoTimer();
			mCombCheckStartTimer = new ShDemoTimer();
			mCombTimer = new ShDemoTimer();
			mFriendDownTimer = new ShDemoTimer();
			mUpdateComb = UpdateComb_Watch;
			mUpdateFriendDown = UpdateFriendDown_Idle;
			mFriendDownActorList = new List<ShPlayer>(1);
		}

		public void Initialize()
		{
			InitializeFriend();
			mPlayedInBattle.Initialize();
		}

		public void Update()
		{
			mUpdateComb();
			UpdateFriendDown();
		}

		/// <summary>
		/// Parks combinations in Idle rather than Watch, so no new combination is searched for
		/// until ResetCombinationAD or CancelCombinationAD changes the state again.
		/// </summary>
		public void Stop()
		{
			mActiveCombInfo = null;
			mUpdateComb = UpdateComb_Idle;
			ClearFriendInfo();
			mUpdateFriendDown = UpdateFriendDown_Idle;
			SingletonBehaviour<ShUIFukidashiController>.Instance.Clear();
		}

		public bool IsBerserkShot(ShPlayer player)
		{
			if (null == player)
			{
				return false;
			}
			if (!isRunningFriendDown)
			{
				return false;
			}
			if (mActiveBestFriendInfo.mine != player)
			{
				return false;
			}
			return mActiveBestFriendInfo.data.autoShot;
		}

		public bool IsInvincible(ShPlayer player)
		{
			if (!isRunningCombination)
			{
				return false;
			}
			if (mActiveCombInfo.center != player)
			{
				return false;
			}
			return combinationData.centerInvincible;
		}

		/// <summary>
		/// Friend-down is checked before the combination, so the grieving player's enableShot wins
		/// if both apply.
		/// </summary>
		public bool CanAttack(ShPlayer player)
		{
			if (isRunningFriendDown && mActiveBestFriendInfo.mine == player)
			{
				return mActiveBestFriendInfo.data.enableShot;
			}
			if (isRunningCombination && mActiveCombInfo.supporter == player)
			{
				return combinationData.supportEnableAttack;
			}
			return true;
		}

		public float GetAttackRatio(ShPlayer player, float baseRatio)
		{
			if (!isRunningCombination)
			{
				return baseRatio;
			}
			if (player != mActiveCombInfo.supporter)
			{
				return baseRatio;
			}
			// When this flag is set, the attack ratio comes from formData entry 2 and replaces
			// baseRatio instead of scaling it.
			if (combinationData.supportLookCenterAttackFormData)
			{
				FormationData formationData = ShPlayerConfig.Instance.formData[2];
				return formationData.attackRatio;
			}
			return combinationData.supportAttackRatio;
		}

		public bool CanAvoid(ShPlayer player)
		{
			if (isRunningFriendDown && mActiveBestFriendInfo.mine == player)
			{
				return 0f < mActiveBestFriendInfo.data.avoidRatio;
			}
			if (isRunningCombination && mActiveCombInfo.center == player)
			{
				return combinationData.centerEnableAvoid;
			}
			return true;
		}

		/// <summary>
		/// Starts from the player's form avoid ratio. During friend-down the grieving player's
		/// ratio is multiplied by data.avoidRatio. A combination supporter either gets formData
		/// entry 2's avoidRatio outright, or the form ratio times supportAvoidRatio.
		/// </summary>
		public float GetAvoidRatio(ShPlayer player)
		{
			float num = player.GetFormAvoidRatio();
			if (isRunningFriendDown && player == mActiveBestFriendInfo.mine)
			{
				num *= mActiveBestFriendInfo.data.avoidRatio;
				return num;
			}
			if (isRunningCombination && player == mActiveCombInfo.supporter)
			{
				if (combinationData.supportLookCenterAvoidFormData)
				{
					FormationData formationData = ShPlayerConfig.Instance.formData[2];
					return formationData.avoidRatio;
				}
				num *= combinationData.supportAvoidRatio;
			}
			return num;
		}

		public float CalcSpSkillDamageRatio(List<ShPlayer> joinList)
		{
			return CalcSpSkillScoreRatio(joinList);
		}

		/// <summary>
		/// Adds the config bonus for every unordered pair of non-supporter players, using the
		/// higher of the two directional friendly levels. The result is 1 + sum/1000. Example: pair
		/// bonuses of 50 and 100 give (1000+150)/1000 = 1.15. An empty list gives 1.
		/// </summary>
		public float CalcSpSkillScoreRatio(List<ShPlayer> joinList)
		{
			int num = 0;
			for (int i = 0; i < joinList.Count; i++)
			{
				for (int j = i + 1; j < joinList.Count; j++)
				{
					ShPlayer shPlayer = joinList[i];
					ShPlayer shPlayer2 = joinList[j];
					if (!shPlayer.status.isSupporter)
					{
						if (!shPlayer2.status.isSupporter)
						{
							int friendlyLevel = shPlayer.GetFriendlyLevel(shPlayer2);
							int friendlyLevel2 = shPlayer2.GetFriendlyLevel(shPlayer);
							int num2;
							if (friendlyLevel > friendlyLevel2)
							{
								num2 = friendlyLevel;
							}
							else
							{
								num2 = friendlyLevel2;
							}
							int spComboBonus = ShScene.battleDb.config.GetSpComboBonus(num2);
							num += spComboBonus;
						}
					}
				}
			}
			float num3 = (float)(1000 + num) / 1000f;
			return num3;
		}

		private void UpdateComb_Idle()
		{
		}

		private void UpdateComb_Wait()
		{
			if (mCombCheckStartTimer.IsElapsed())
			{
				mUpdateComb = UpdateComb_Watch;
			}
		}

		private void UpdateComb_Watch()
		{
			CheckAttackAndDefence();
		}

		/// <summary>
		/// A death cancels and returns straight to Watch. A timeout cancels and then overrides
		/// Watch with Wait and a 5 second cooldown. The order matters because CancelCombinationAD
		/// sets Watch itself.
		/// </summary>
		private void UpdateComb_Attacking()
		{
			if (mActiveCombInfo.center.IsDead() || mActiveCombInfo.supporter.IsDead())
			{
				CancelCombinationAD();
			}
			else if (mCombTimer.IsElapsed())
			{
				CancelCombinationAD();
				mUpdateComb = UpdateComb_Wait;
				mCombCheckStartTimer.Begin(5f);
			}
		}

		public void RestartCombinationAD()
		{
			if (isRunningCombination)
			{
				ShPlayerController.Instance.BeginCombination(mActiveCombInfo.combNumber, mActiveCombInfo.supporter);
			}
		}

		/// <summary>
		/// Only acts when no combination is running. It delays the next search by a random 2 to 3
		/// seconds.
		/// </summary>
		public void ResetCombinationAD()
		{
			if (!isRunningCombination)
			{
				mUpdateComb = UpdateComb_Wait;
				mCombCheckStartTimer.Begin(UnityEngine.Random.Range(2f, 3f));
			}
		}

		public Vector3 GetPostPositionInCombination(ShPlayer player)
		{
			if (!isRunningCombination)
			{
				return player.postPosition;
			}
			if (player != mActiveCombInfo.supporter)
			{
				return player.postPosition;
			}
			return ShPlayerController.Instance.GetCombinationPostPosition(combinationNumber, player, mActiveCombInfo.supporter);
		}

		public void CancelCombinationAD()
		{
			// Copies the queued captions first, then hides each speaker's bubble before emptying
			// the queue.
			List<ShPlayerFriendController.CaptionInfo> list = new List<ShPlayerFriendController.CaptionInfo>(5);
			IEnumerator<ShPlayerFriendController.CaptionInfo> enumerator = mCaptionQueue.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ShPlayerFriendController.CaptionInfo current = enumerator.Current;
					list.Add(current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				SingletonBehaviour<ShUIFukidashiController>.Instance.Hide(list[i].player);
			}
			list.Clear();
			mCaptionQueue.Clear();
			if (mActiveCombInfo != null)
			{
				ShPlayer center = mActiveCombInfo.center;
				ShPlayer supporter = mActiveCombInfo.supporter;
				supporter.status.defenceBonusRatio = 1f;
				center.status.defenceBonusRatio = 1f;
				// mActiveCombInfo is cleared before EndCombination, so anything that calls back in
				// sees no running combination.
				mActiveCombInfo = null;
				ShPlayerController.Instance.EndCombination(center, supporter);
			}
			mUpdateComb = UpdateComb_Watch;
		}

		/// <summary>
		/// Makes no search while a combination runs, when there is no controllable player, or while
		/// that player is the grieving one in a friend-down.
		/// </summary>
		private void CheckAttackAndDefence()
		{
			if (isRunningCombination)
			{
				return;
			}
			ShPlayer controlablePlayer = ShPlayerController.Instance.GetControlablePlayer();
			if (null == controlablePlayer)
			{
				return;
			}
			if (isRunningFriendDown && mActiveBestFriendInfo.mine == controlablePlayer)
			{
				return;
			}
			List<ShPlayerFriendController.CombInfo> combList = new List<ShPlayerFriendController.CombInfo>(5);
			ShPlayerController.Instance.ForEachLivingPlayer(delegate(ShPlayer p)
			{
				if (p != controlablePlayer && !p.status.isSupporter)
				{
					// The level is measured from the teammate towards the controllable player. The
					// overload below turns it into a combination number, or 0.
					int friendlyLevel = p.GetFriendlyLevel(controlablePlayer);
					int num = CheckAttackAndDefence(controlablePlayer, friendlyLevel);
					if (0 < num)
					{
						if (!mPlayedInBattle.IsPlayedCombination(num))
						{
							ShPlayerFriendController.CombInfo item = new ShPlayerFriendController.CombInfo(p, friendlyLevel, num, controlablePlayer);
							combList.Add(item);
						}
					}
				}
			});
			if (!ListExtension.IsEmpty(combList))
			{
				// Sorts candidates by friendly level, highest first, then picks at random among
				// those tied at the top. Example: levels 3, 3, 1 give a coin toss between the two
				// level-3 teammates.
				combList.Sort((ShPlayerFriendController.CombInfo a, ShPlayerFriendController.CombInfo b) => b.friendLevel - a.friendLevel);
				List<ShPlayerFriendController.CombInfo> list = new List<ShPlayerFriendController.CombInfo>(5);
				int num2 = combList[0].friendLevel;
				for (int i = 0; i < combList.Count; i++)
				{
					if (num2 == combList[i].friendLevel)
					{
						list.Add(combList[i]);
					}
				}
				int index = UnityEngine.Random.Range(0, list.Count);
				ActivateCombination(list[index]);
			}
		}

		private void ActivateCombination(ShPlayerFriendController.CombInfo ci)
		{
			// This must come first, because the combinationData property reads mActiveCombInfo to
			// find the config entry.
			mActiveCombInfo = ci;
			mPlayedInBattle.PlayedCombination(ci.combNumber);
			ci.supporter.NotifyCompletedCombination(ci.center);
			FriendCombinationData friendCombinationData = combinationData;
			ShPlayerController.Instance.BeginCombination(ci.combNumber, ci.supporter);
			AddFukidashiCaption(ci.supporter, friendCombinationData.messageSupport);
			ci.supporter.status.defenceBonusRatio = friendCombinationData.supportDefenceRatio;
			ci.center.status.defenceBonusRatio = friendCombinationData.centerDefenceRatio;
			AddFukidashiCaption(ci.center, friendCombinationData.messageResponse);
			mCombTimer.Begin(friendCombinationData.duration);
			mUpdateComb = UpdateComb_Attacking;
		}

		/// <summary>
		/// The caption is shown at once only when the queue is empty, but it is still enqueued. So
		/// the head of the queue is always the bubble on screen, and OnCompleteFukidashi removes
		/// it.
		/// </summary>
		private void AddFukidashiCaption(ShPlayer player, string label)
		{
			ShPlayerFriendController.CaptionInfo item = new ShPlayerFriendController.CaptionInfo
			{
				player = player,
				label = label
			};
			if (mCaptionQueue.Count == 0)
			{
				ShowFukidashiCaption(item);
			}
			mCaptionQueue.Enqueue(item);
		}

		private void ShowFukidashiCaption(ShPlayerFriendController.CaptionInfo ci)
		{
			MessageBank bank = Singleton<MessageManager>.Instance.GetBank("battle_chr");
			string messageByLabel = bank.GetMessageByLabel(ci.label, ci.player.characterId);
			SingletonBehaviour<ShUIFukidashiController>.Instance.Show(100, ci.player, messageByLabel, 2f, OnCompleteFukidashi, CheckCompleteFukidashi);
			ShSound.PlayVoice(ci.player, ci.label, 1f);
		}

		/// <summary>
		/// A bubble may close as soon as neither feature is running. Otherwise it stays until the
		/// speaker's voice stops.
		/// </summary>
		private bool CheckCompleteFukidashi(ShPlayer player)
		{
			if (!isRunningCombination && !isRunningFriendDown)
			{
				return true;
			}
			if (player.voice.IsPlaying())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Dequeues the finished caption and shows the next one. Peek leaves that one at the head.
		/// </summary>
		private void OnCompleteFukidashi()
		{
			ShPlayerFriendController.CaptionInfo captionInfo = mCaptionQueue.Dequeue();
			if (0 < mCaptionQueue.Count)
			{
				captionInfo = mCaptionQueue.Peek();
				ShowFukidashiCaption(captionInfo);
			}
		}

		/// <summary>
		/// Walks the combination config in order and returns the first unplayed entry whose
		/// conditions pass. If a life check is set, the center's life rate must be at or below
		/// centerLifeRate. The enemy and bullet threat levels around the center, summed, must reach
		/// threatLevel. It returns 0 when friendLv is 0 or less, or when no entry qualifies.
		/// </summary>
		private int CheckAttackAndDefence(ShPlayer center, int friendLv)
		{
			if (0 >= friendLv)
			{
				return 0;
			}
			int num = ShPlayerConfig.Instance.friendCombData.Length;
			for (int i = 0; i < num; i++)
			{
				FriendCombinationData friendCombinationData = ShPlayerConfig.Instance.friendCombData[i];
				if (mPlayedInBattle.IsPlayedCombination(friendCombinationData.combinationNumber))
				{
					continue;
				}
				if (friendCombinationData.centerLifeCheck)
				{
					if (friendCombinationData.centerLifeRate < center.status.lifeRate)
					{
						continue;
					}
				}
				int num2 = 0;
				if (friendCombinationData.searchEnemy)
				{
					num2 += ShScene.Instance.dangerAreaManager.CalcEnemyThreatLevel(center.currentPosition, friendCombinationData.searchWidth, friendCombinationData.searchDepth);
				}
				if (friendCombinationData.searchBullet)
				{
					num2 += ShScene.Instance.dangerAreaManager.CalcBulletThreatLevel(center.currentPosition, friendCombinationData.searchWidth, friendCombinationData.searchDepth);
				}
				if (friendCombinationData.threatLevel <= num2)
				{
					return friendCombinationData.combinationNumber;
				}
			}
			return 0;
		}

		/// <summary>
		/// For each start player, finds the non-supporter teammate with the highest friendly level.
		/// Ties keep the first one found because the comparison is strict. A twin ends the search
		/// at once whatever its level. With no candidate, friend is null and level is -1. Effect
		/// data is picked by the player's personality value.
		/// </summary>
		private void InitializeFriend()
		{
			mBestFriendList = new List<ShPlayerFriendController.BestFriendInfo>(5);
			ShPlayerController.Instance.ForEachStartPlayer(delegate(ShPlayer p1)
			{
				int currentLv = -1;
				ShPlayer bestFriend = null;
				bool forceEnd = false;
				ShPlayerController.Instance.ForEachStartPlayer(delegate(ShPlayer p2)
				{
					if (!(p1 == p2))
					{
						if (!forceEnd)
						{
							if (!p1.status.isSupporter && !p2.status.isSupporter)
							{
								int friendlyLevel = p1.GetFriendlyLevel(p2);
								if (p1.IsTwins(p2))
								{
									currentLv = friendlyLevel;
									bestFriend = p2;
									forceEnd = true;
								}
								else if (currentLv < friendlyLevel)
								{
									currentLv = friendlyLevel;
									bestFriend = p2;
								}
							}
						}
					}
				});
				ShPlayerFriendController.BestFriendInfo bestFriendInfo = new ShPlayerFriendController.BestFriendInfo();
				bestFriendInfo.mine = p1;
				bestFriendInfo.friend = bestFriend;
				bestFriendInfo.level = currentLv;
				int personality = p1.dbChara.personality;
				bestFriendInfo.data = ShPlayerConfig.Instance.friendDownData[personality];
				mBestFriendList.Add(bestFriendInfo);
			});
		}

		private void UpdateFriendDown()
		{
			// The death check runs before the state step, so a cancelled sequence runs Idle in the
			// same frame.
			if (mActiveBestFriendInfo != null && mActiveBestFriendInfo.mine.IsDead())
			{
				CancelFriendDown();
			}
			mUpdateFriendDown();
		}

		private void CancelFriendDown()
		{
			mActiveBestFriendInfo.mine.status.reloadBonusRatio = 1f;
			mActiveBestFriendInfo.mine.status.criticalBonusRatio = 1f;
			if (mActiveBestFriendInfo != null)
			{
				if (null != mActiveBestFriendInfo.mine)
				{
					SingletonBehaviour<ShUIFukidashiController>.Instance.Hide(mActiveBestFriendInfo.mine);
				}
			}
			ClearFriendInfo();
			mUpdateFriendDown = UpdateFriendDown_Idle;
		}

		private void ClearFriendInfo()
		{
			mPrevBestFriendInfo = mActiveBestFriendInfo;
			mActiveBestFriendInfo = null;
		}

		/// <summary>
		/// Requires a friendly level of at least 1 from the controllable player towards the dead
		/// one. The controllable player itself never counts.
		/// </summary>
		private bool IsBestFriend(ShPlayer deadPlayer)
		{
			ShPlayer controlablePlayer = ShPlayerController.Instance.GetControlablePlayer();
			if (null == controlablePlayer)
			{
				return false;
			}
			if (controlablePlayer == deadPlayer)
			{
				return false;
			}
			int friendlyLevel = controlablePlayer.GetFriendlyLevel(deadPlayer);
			if (1 > friendlyLevel)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns false if the friend-down was already used this battle, or if either player is
		/// missing or not liked enough. On success it ends any combination and overwrites the
		/// stored friend with the actual dead player. It applies the reload and critical bonuses,
		/// then hands the cut scene its actor list and end callback.
		/// </summary>
		public bool BeginFriendDown(ShPlayer friend)
		{
			if (mPlayedInBattle.friendDown)
			{
				return false;
			}
			ShPlayer controlablePlayer = ShPlayerController.Instance.GetControlablePlayer();
			if (null == controlablePlayer)
			{
				return false;
			}
			if (null == friend)
			{
				return false;
			}
			if (!IsBestFriend(friend))
			{
				return false;
			}
			CancelCombinationAD();
			// This assumes each player's index equals its position in mBestFriendList.
			mActiveBestFriendInfo = mBestFriendList[controlablePlayer.index];
			mActiveBestFriendInfo.mine.ResetFireAction();
			ShPlayerStatus status = mActiveBestFriendInfo.mine.status;
			status.reloadBonusRatio = mActiveBestFriendInfo.data.reloadRatio;
			status.criticalBonusRatio = mActiveBestFriendInfo.data.criticalRatio;
			mActiveBestFriendInfo.friend = friend;
			mDownEventCounter = 0;
			mFriendDownActorList.Clear();
			mFriendDownActorList.Add(mActiveBestFriendInfo.friend);
			SingletonBehaviour<ShCutSceneController>.Instance.getActorPlayerList = GetFriendDownActorList;
			SingletonBehaviour<ShCutSceneController>.Instance.endEventCallback = FriendDownEndEvent;
			SingletonBehaviour<ShCutSceneController>.Instance.PlayFriendDown();
			mPlayedInBattle.friendDown = true;
			return true;
		}

		/// <summary>
		/// Counts cut scene end events. Only the first one switches the actor to the grieving
		/// player, sets a random caption and registers the played callback. Later events do
		/// nothing.
		/// </summary>
		private void FriendDownEndEvent()
		{
			mDownEventCounter++;
			switch (mDownEventCounter)
			{
			case 1:
			{
				ShPlayer mine = mActiveBestFriendInfo.mine;
				int index = UnityEngine.Random.Range(0, ShPlayerConfig.Instance.friendDownDemoMessageLabels.Length);
				string message = ShPlayerConfig.Instance.friendDownDemoMessageLabels[index];
				SingletonBehaviour<ShCutSceneController>.Instance.SetUserCaption(mine, message);
				mFriendDownActorList.Clear();
				mFriendDownActorList.Add(mActiveBestFriendInfo.mine);
				SingletonBehaviour<ShCutSceneController>.Instance.playedCallback = FriendDownEndCallback;
				break;
			}
			}
		}

		private List<ShPlayer> GetFriendDownActorList()
		{
			return mFriendDownActorList;
		}

		private void FriendDownEndCallback()
		{
			// If the sequence was cancelled during the cut scene, the dead friend still plays its
			// death action. It is found through mPrevBestFriendInfo, which ClearFriendInfo keeps.
			if (mActiveBestFriendInfo == null)
			{
				if (mPrevBestFriendInfo != null && null != mPrevBestFriendInfo.friend)
				{
					mPrevBestFriendInfo.friend.StartDeadAction();
				}
				mUpdateFriendDown = UpdateFriendDown_Idle;
			}
			else
			{
				mActiveBestFriendInfo.friend.StartDeadAction();
				mFriendDownTimer.Begin(ShPlayerConfig.Instance.friendDownEffectTime);
				mUpdateFriendDown = UpdateFriendDown_1stHalf;
				AddFukidashiCaption(mActiveBestFriendInfo.mine, ShPlayerConfig.Instance.friendDownStartMessageLabel);
			}
		}

		private void UpdateFriendDown_Idle()
		{
		}

		private void UpdateFriendDown_1stHalf()
		{
			// At half the effect time, one random living player other than the pair says the
			// personality's line, and the state moves on. It says nothing if no such player
			// exists.
			if (0.5f <= mFriendDownTimer.ElapsedRate01())
			{
				List<ShPlayer> list = new List<ShPlayer>();
				ShPlayerController.Instance.ForEachLivingPlayer(delegate(ShPlayer p)
				{
					if (!(p == mActiveBestFriendInfo.mine))
					{
						if (!(p == mActiveBestFriendInfo.friend))
						{
							list.Add(p);
						}
					}
				});
				if (!ListExtension.IsEmpty(list))
				{
					int index = UnityEngine.Random.Range(0, list.Count);
					ShPlayer player = list[index];
					AddFukidashiCaption(player, mActiveBestFriendInfo.data.otherMessageLabel);
				}
				mUpdateFriendDown = UpdateFriendDown_2ndHalf;
			}
		}

		private void UpdateFriendDown_2ndHalf()
		{
			// When the effect time ends, it queues the closing caption and then cancels.
			// Cancelling resets the reload and critical ratios to 1 and returns to Idle.
			if (mFriendDownTimer.IsElapsed())
			{
				AddFukidashiCaption(mActiveBestFriendInfo.mine, ShPlayerConfig.Instance.friendDownEndMessageLabel);
				CancelFriendDown();
			}
		}
	}
}
