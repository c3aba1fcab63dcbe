/*
 * Special shot that plays waves of explosion cores level by level, one wave every m_waveEmitSpan,
 * up to the shot's level. At initialization the children named wave_1, wave_2 and so on under each
 * level object are found and their child cores set up as trigger colliders with kinematic rigid
 * bodies, recorded as BombWaveInfo entries; everything is then hidden and its collision killed.
 * UpdateInner shows a wave, emits an effect and opens a collision at each core, then advances the
 * wave or moves on to the next level, calling the base Stop after the last wave of the final
 * level.
 */
namespace LandeLor.Game.Sh
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using LanbeTix;

    public class ShPlayerSpShot_Bomb : ShPlayerSpShot
    {
        [SerializeField]
        private ShFxObject m_emitFxPrefab;
        [SerializeField]
        private float m_waveEmitSpan = 0.2f;
        [SerializeField]
        private List<BombWaveInfo> m_lv1_wave;
        [SerializeField]
        private List<BombWaveInfo> m_lv2_wave;
        [SerializeField]
        private List<BombWaveInfo> m_lv3_wave;
        private ShDemoTimer mTimer;
        /// <summary>
        /// Zero-based index into mWaveList, while level objects are numbered from 1, hence
        /// GetLevelObject(mCurrentLevel + 1); set to -1 once the sequence is done.
        /// </summary>
        private int mCurrentLevel;
        private int mCurrentWaveIndex;
        /// <summary>
        /// Holds the three serialized lists themselves, so the entries filled by MakeEmitter are
        /// the serialized objects.
        /// </summary>
        private List<List<BombWaveInfo>> mWaveList;

        protected override void InitializeInner()
        {
            this.mTimer = new ShDemoTimer();
            this.mCurrentWaveIndex = -1;
            this.InitializeWave();
            return;
        }

        /// <summary>
        /// Emitter and collision arrays are built with the same length in MakeEmitter, so index i
        /// pairs each core's effect with its collider.
        /// </summary>
        private void EmitFx()
        {
            BombWaveInfo currentWaveInfo = this.GetCurrentWaveInfo();
            for (int i = 0; i < currentWaveInfo.emitter.Length; i++) {
                ShFxObject obj2 = SingletonBehaviour<ShFxController>.Instance.Emit(this.m_emitFxPrefab, currentWaveInfo.emitter[i].transform.position, 0f, false, false);
                // Scales the effect by the core's local scale so each core's size carries over to
                // its effect.
                obj2.MultiplyStartScale(currentWaveInfo.emitter[i].transform.localScale);
                // The no-argument overload keeps the collider active for 100 seconds unless
                // StopInner kills it first.
                currentWaveInfo.collision[i].EmitCollision();
            }
            return;
        }

        private BombWaveInfo GetCurrentWaveInfo()
        {
            List<BombWaveInfo> list = this.mWaveList[this.mCurrentLevel];
            return list[this.mCurrentWaveIndex];
        }

        private int GetCurrentLevelWaveCount()
        {
            List<BombWaveInfo> list = this.mWaveList[this.mCurrentLevel];
            return list.Count;
        }

        private void InitializeWave()
        {
            this.mWaveList = new List<List<BombWaveInfo>>();
            this.mWaveList.Add(this.m_lv1_wave);
            this.mWaveList.Add(this.m_lv2_wave);
            this.mWaveList.Add(this.m_lv3_wave);
            this.MakeEmitter(1, this.m_lv1_wave);
            this.MakeEmitter(2, this.m_lv2_wave);
            this.MakeEmitter(3, this.m_lv3_wave);
            // Hides every wave and switches off its colliders so nothing is live before the first
            // play.
            this.StopInner();
            return;
        }

        /// <summary>
        /// Wave i is found by the name wave_(i+1) searched under the level object; each core needs
        /// a Rigidbody and a Collider, which are forced to kinematic, no gravity and trigger.
        /// </summary>
        private void MakeEmitter(int lv, List<BombWaveInfo> list)
        {
            GameObject obj2 = base.GetLevelObject(lv);
            for (int i = 0; i < list.Count; i++) {
                string name = "wave_" + (i + 1);
                Transform transform = Utility.SearchComponentRecursively<Transform>(name, obj2.transform);
                list[i].root = transform;
                int childCount = list[i].root.transform.childCount;
                list[i].emitter = new Transform[childCount];
                list[i].collision = new ShPlayerSpShotCollision[childCount];
                for (int j = 0; j < childCount; j++) {
                    Transform item = list[i].root.transform.GetChild(j);
                    list[i].emitter[j] = item;
                    list[i].collision[j] = item.GetComponent<ShPlayerSpShotCollision>();
                    Rigidbody component = item.GetComponent<Rigidbody>();
                    component.useGravity = false;
                    component.isKinematic = true;
                    Collider collider = item.GetComponent<Collider>();
                    collider.isTrigger = true;
                    // Renames the core with its level, wave and core numbers.
                    item.gameObject.name = string.Concat(new object[] { "core lv[", lv, "] wave[", (i + 1).ToString(), "] core[", j.ToString(), "]" });
                }
            }
            return;
        }

        private void Next()
        {
            this.mTimer.Begin(this.m_waveEmitSpan);
            return;
        }

        protected override void PlayInner()
        {
            // Play always begins with level 1's first wave, whatever base.level is.
            this.mCurrentWaveIndex = 0;
            this.mCurrentLevel = 0;
            base.GetLevelObject(1).SetActive(false);
            base.GetLevelObject(2).SetActive(false);
            base.GetLevelObject(3).SetActive(false);
            GameObject obj2 = base.GetLevelObject(1);
            obj2.SetActive(true);
            // The first wave appears after one span, not at once.
            this.mTimer.Begin(this.m_waveEmitSpan);
            return;
        }

        protected override void StopInner()
        {
            base.GetLevelObject(1).SetActive(false);
            base.GetLevelObject(2).SetActive(false);
            base.GetLevelObject(3).SetActive(false);
            for (int i = 0; i < this.mWaveList.Count; i++) {
                List<BombWaveInfo> list = this.mWaveList[i];
                for (int j = 0; j < list.Count; j++) {
                    BombWaveInfo info = list[j];
                    info.root.gameObject.SetActive(false);
                    for (int k = 0; k < info.collision.Length; k++) {
                        info.collision[k].KillCollision();
                    }
                }
            }
            this.mCurrentWaveIndex = -1;
            return;
        }

        protected override void UpdateInner()
        {
            // Example with level 2, two waves at level 1, three at level 2 and a span of 0.2:
            // waves appear at 0.2 and 0.4, level 1's object is hidden and level 2's shown, its
            // waves appear at 0.6, 0.8 and 1.0, then Stop runs.
            if ((this.mCurrentLevel >= 0) && this.mTimer.IsElapsed()) {
                BombWaveInfo currentWaveInfo = this.GetCurrentWaveInfo();
                // Shown waves stay active; only the level object is switched off once its waves
                // run out.
                currentWaveInfo.root.gameObject.SetActive(true);
                this.EmitFx();
                this.mCurrentWaveIndex++;
                if (this.mCurrentWaveIndex >= this.GetCurrentLevelWaveCount()) {
                    GameObject obj3 = base.GetLevelObject(this.mCurrentLevel + 1);
                    obj3.SetActive(false);
                    this.mCurrentLevel++;
                    // base.level is the number of levels to play, so level 1 stops after the first
                    // level's waves.
                    if (this.mCurrentLevel >= base.level) {
                        this.mCurrentWaveIndex = -1;
                        this.mCurrentLevel = -1;
                        base.Stop();
                    } else {
                        obj3 = base.GetLevelObject(this.mCurrentLevel + 1);
                        obj3.SetActive(true);
                        this.mCurrentWaveIndex = 0;
                        this.Next();
                    }
                } else {
                    this.Next();
                }
            }
            return;
        }

        /// <summary>
        /// One wave: its root under the level object plus, for each child core, its transform and
        /// collision component, filled by MakeEmitter.
        /// </summary>
        [Serializable]
        public class BombWaveInfo
        {
            public Transform root;
            public Transform[] emitter;
            public ShPlayerSpShotCollision[] collision;
        }
    }
}
