/*
 * Runs special shots one player after another: players are queued with Request, and Play takes
 * each in turn, moves it to the front-center formation slot, plays its shot at that player's
 * equipped weapon level, and goes on once the shot reports it has finished. Shots are created once
 * per player by Register and parented under this controller. Formation posts held before Play are
 * memorized and written back by Stop, which also clears the queue and returns the per-frame
 * delegate to idle. The start and end callbacks given to Play are called around each shot.
 */
namespace LandeLor.Game.Sh
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using LandeLor.Game.Common;
    using LanbeTix;

    public class ShPlayerSpShotController : SingletonBehaviour<ShPlayerSpShotController>
    {
        /// <summary>
        /// Read by player.index in PlayCurrentSpShot, so registration order must line up with
        /// player indexes.
        /// </summary>
        private List<ShPlayerSpShot> mList;
        private System.Action mUpdater;
        private ShPlayerSpShot mCurrentPlaySpShot;
        private List<ShPlayer> mRequestPlayerList;
        private int mCurrentPlayerIndex;
        /// <summary>
        /// Post of each living player in ForEachLivingPlayer order, captured at Play and restored
        /// by Stop in that same order.
        /// </summary>
        private List<PlayerFormId> mPrevPostList;
        private ShDemoTimer mTimer;
        private OnStartShot mOnStartShot;
        private OnEndShot mOnEndShot;

        protected override void Awake()
        {
            base.Awake();
            this.mList = new List<ShPlayerSpShot>(5);
            this.mRequestPlayerList = new List<ShPlayer>(5);
            this.mTimer = new ShDemoTimer();
            this.mUpdater = new System.Action(this.Update_Idle);
            this.mCurrentPlaySpShot = null;
            this.mPrevPostList = new List<PlayerFormId>(5);
            return;
        }

        private void MemoryPreviousPostPosition()
        {
            this.mPrevPostList.Clear();
            ShPlayerController.Instance.ForEachLivingPlayer(member => this.mPrevPostList.Add(member.postFormId));
            return;
        }

        /// <summary>
        /// Completion callback of the move to front center; the shot starts only here, so a player
        /// does not fire while still moving.
        /// </summary>
        private void OnMoved(ShPlayer player)
        {
            int equipWeaponLv = player.charaStatus.equipWeaponLv;
            this.mCurrentPlaySpShot.Play(equipWeaponLv);
            this.mUpdater = new System.Action(this.Update_Play);
            return;
        }

        private void PlayCurrentSpShot()
        {
            // Update_MoveCharacter does nothing; progress resumes only from the OnMoved callback.
            this.mUpdater = new System.Action(this.Update_MoveCharacter);
            ShPlayer currentPlayer = this.mRequestPlayerList[this.mCurrentPlayerIndex];
            this.mCurrentPlaySpShot = this.mList[currentPlayer.index];
            if (this.mOnStartShot != null) {
                this.mOnStartShot(this.mCurrentPlaySpShot);
            }
            Transform formationTransform = ShPlayerController.Instance.GetFormationTransform(PlayerFormId.Front_Center);
            // A shooter already on the center line just moves to the front-center slot.
            if (currentPlayer.isCenterFormLine) {
                currentPlayer.SetPostPosition(PlayerFormId.Front_Center);
                currentPlayer.MoveRequestBySpeed(10f, LanbeTix.Math.Tween.EasingFunc.OutQuad, formationTransform.position, new System.Action<ShPlayer>(this.OnMoved));
            } else {
                // Otherwise the last other living player found on the center line, if any, is sent
                // to the shooter's old post so the two swap places; that move has no callback.
                ShPlayer centerPlayer = null;
                ShPlayerController.Instance.ForEachLivingPlayer(delegate (ShPlayer member) {
                    if (member != currentPlayer) {
                        if (member.isCenterFormLine) {
                            centerPlayer = member;
                        }
                    }
                    return;
                });
                // With no one else on the center line there is nobody to swap.
                if (null == centerPlayer) {
                    currentPlayer.SetPostPosition(PlayerFormId.Front_Center);
                    currentPlayer.MoveRequestBySpeed(10f, LanbeTix.Math.Tween.EasingFunc.OutQuad, formationTransform.position, new System.Action<ShPlayer>(this.OnMoved));
                } else {
                    centerPlayer.SetPostPosition(currentPlayer.postFormId);
                    Transform transform = ShPlayerController.Instance.GetFormationTransform(currentPlayer.postFormId);
                    centerPlayer.MoveRequestBySpeed(10f, LanbeTix.Math.Tween.EasingFunc.OutQuad, transform.position, null);
                    currentPlayer.SetPostPosition(PlayerFormId.Front_Center);
                    currentPlayer.MoveRequestBySpeed(10f, LanbeTix.Math.Tween.EasingFunc.OutQuad, formationTransform.position, new System.Action<ShPlayer>(this.OnMoved));
                }
            }
            return;
        }

        public bool CanKillEnemy()
        {
            // Enemies are not to be killed while a shot sequence plays.
            if (this.isPlaying) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs at least one Request beforehand, since the first queued player is read
        /// immediately.
        /// </summary>
        public void Play(OnStartShot start, OnEndShot end)
        {
            this.isPlaying = true;
            this.MemoryPreviousPostPosition();
            this.mOnStartShot = start;
            this.mOnEndShot = end;
            this.mCurrentPlayerIndex = 0;
            this.PlayCurrentSpShot();
            return;
        }

        public void Register(ShPlayer player)
        {
            // Falls back to the lookup with the second argument true when the first returns null.
            ShPlayerSpShot spShotPrefab = SingletonBehaviour<ShBulletManager>.Instance.GetSpShotPrefab(player, false);
            if (null == spShotPrefab) {
                spShotPrefab = SingletonBehaviour<ShBulletManager>.Instance.GetSpShotPrefab(player, true);
            }
            ShPlayerSpShot item = UnityEngine.Object.Instantiate<ShPlayerSpShot>(spShotPrefab);
            item.Initialize(player);
            item.transform.SetParent(base.transform);
            item.enabled = false;
            this.mList.Add(item);
            return;
        }

        /// <summary>
        /// Requests accumulate until Stop clears them, and the list accepts the same player more
        /// than once.
        /// </summary>
        public void Request(ShPlayer player)
        {
            this.mRequestPlayerList.Add(player);
            this.lastRequestPlayer = player;
            return;
        }

        /// <summary>
        /// When not playing, this only clears the lists and resets the state.
        /// </summary>
        public void Stop()
        {
            if (this.isPlaying) {
                if (null != this.mCurrentPlaySpShot) {
                    this.mCurrentPlaySpShot.Stop();
                    // Advances mCurrentPlayerIndex to the end of the queue, calling Stop on the
                    // current shot at each step.
                    for (int i = this.mCurrentPlayerIndex; i < this.mRequestPlayerList.Count; i++) {
                        this.mCurrentPlayerIndex++;
                        this.mCurrentPlaySpShot.Stop();
                    }
                }
                int index = 0;
                // Matches each living player to the memorized post at the same position, so the
                // set and order of living players must be unchanged since Play; only posts are
                // set, no move is requested.
                ShPlayerController.Instance.ForEachLivingPlayer(delegate (ShPlayer member) {
                    member.SetPostPosition(this.mPrevPostList[index]);
                    index++;
                });
            }
            this.mPrevPostList.Clear();
            this.mRequestPlayerList.Clear();
            this.isPlaying = false;
            this.mUpdater = new System.Action(this.Update_Idle);
            return;
        }

        /// <summary>
        /// Destroys each registered shot object and empties the list, so Register must run again
        /// before another Play.
        /// </summary>
        public void UnregisterAll()
        {
            if (this.mList != null) {
                if (!this.mList.IsEmpty<ShPlayerSpShot>()) {
                    for (int i = 0; i < this.mList.Count; i++) {
                        if (null != this.mList[i]) {
                            if (null != this.mList[i].gameObject) {
                                UnityEngine.Object.Destroy(this.mList[i].gameObject);
                            }
                        }
                    }
                    this.mList.Clear();
                }
            }
            return;
        }

        private void Update()
        {
            this.mUpdater();
            return;
        }

        private void Update_Idle()
        {
            return;
        }

        private void Update_MoveCharacter()
        {
            return;
        }

        private void Update_Play()
        {
            // Polls the current shot; when it stops, the end callback fires before the next queued
            // player starts or, after the last one, Stop restores the posts. With two requests,
            // index 0 plays, then 1, then index 2 reaches the count and Stop runs.
            if (!this.mCurrentPlaySpShot.isPlaying) {
                if (this.mOnEndShot != null) {
                    this.mOnEndShot(this.mCurrentPlaySpShot);
                }
                this.mCurrentPlayerIndex++;
                if (this.mCurrentPlayerIndex >= this.mRequestPlayerList.Count) {
                    this.Stop();
                } else {
                    this.PlayCurrentSpShot();
                }
            }
            return;
        }

        /// <summary>
        /// Last player passed to Request; Stop does not clear it.
        /// </summary>
        public ShPlayer lastRequestPlayer { get; private set; }

        public bool isPlaying { get; private set; }

        public delegate void OnEndShot(ShPlayerSpShot spShot);

        public delegate void OnStartShot(ShPlayerSpShot spShot);
    }
}
