/*
 * Abstract base for a special-shot component with levels numbered from 1, each backed by one
 * GameObject in a serialized table. Initialize must run before Play: it stores the player, hides
 * every level object, collects and initializes each level's collision children, and then calls
 * InitializeInner. Play shows the chosen level's object, enables the component so Unity's Update
 * drives UpdateInner, and emits a centre effect; Stop undoes this and sets the level back to 0.
 * Derived classes fill in the four Inner methods and use the protected helpers to reach level
 * objects and collisions.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor
{
    namespace Game
    {
        namespace Sh
        {
            public abstract class ShPlayerSpShot : MonoBehaviour
            {
                /// <summary>
                /// Used only as the initial list capacity; the actual number of levels follows the
                /// table length.
                /// </summary>
                public const int MAX_LEVEL = 3;

                /// <summary>
                /// FormerlySerializedAs lets values serialized under the given name load into this
                /// field.
                /// </summary>
                [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("m_levelTable")]
                private GameObject[] m_levelObjectTable;
                [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("m_preshotFxPrefab")]
                private ShFxObject m_centerFxPrefab;

                /// <summary>
                /// Entry i holds the collisions for level i + 1, or null where the table slot is
                /// null.
                /// </summary>
                private List<List<ShPlayerSpShotCollision>> mCollisionList;

                // 攻撃のセンターエフェクト
                private ShFxObject mCenterFx;

                public int level
                {
                    get; private set;
                }
                public ShPlayer player
                {
                    get; private set;
                }
                public bool isPlaying
                {
                    get; private set;
                }

                /// <summary>
                /// Unity calls Update only while the component is enabled; Play and Stop toggle
                /// both enabled and isPlaying.
                /// </summary>
                void Update()
                {
                    if (isPlaying) UpdateInner();
                }

                public void Initialize(ShPlayer player_)
                {
                    level = 0;
                    player = player_;
                    InitializeLevelObject();
                    InitializeCollisionInfo();
                    InitializeInner();
                }

                /// <summary>
                /// play_level must be between 0 and the table length; 0 activates no object, and a
                /// larger value makes the table index throw.
                /// </summary>
                public void Play(int play_level)
                {
                    isPlaying = true;
                    level = play_level;
                    enabled = true;
                    SetActiveLevel(level, true);
                    PlayInner();

                    // センターエフェクトを出す
                    if (null != m_centerFxPrefab)
                    {
                        // Emitted at a fixed world position; the handle is kept so that Stop can
                        // kill it.
                        mCenterFx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(
                            m_centerFxPrefab, new Vector3(0, -3, -5), 0, false, false);
                    }
                }

                public void Stop()
                {
                    // Returns early, so Stop does nothing when it is called again or before Play.
                    if (!isPlaying) return;
                    isPlaying = false;

                    StopInner();
                    // Deactivation has to happen before level is reset to 0, because
                    // SetActiveLevel reads the level it is given.
                    SetActiveLevel(level, false);
                    enabled = false;
                    level = 0;

                    // センターエフェクトを消す
                    if (null != mCenterFx && !mCenterFx.isEnd)
                    {
                        mCenterFx.Kill();
                    }
                }

                /// <summary>
                /// Level 1 maps to index 0; levels of 0 or below are ignored here.
                /// </summary>
                protected void SetActiveLevel(int active_level, bool actived)
                {
                    if (active_level <= 0) return;
                    m_levelObjectTable[active_level - 1].SetActive(actived);
                }
                /// <summary>
                /// Has no guard, so level 0 gives index -1 and throws.
                /// </summary>
                protected GameObject GetLevelObject(int level)
                {
                    return m_levelObjectTable[level - 1];
                }
                protected GameObject GetCurrentLevelObject()
                {
                    return GetLevelObject(level);
                }
                /// <summary>
                /// Passes every table entry as it is, null entries included.
                /// </summary>
                protected void ForEachLevelObject(System.Action<GameObject> action)
                {
                    for (int i = 0; i < m_levelObjectTable.Length; ++i)
                    {
                        action(m_levelObjectTable[i]);
                    }
                }
                private void InitializeLevelObject()
                {
                    for (int i = 0; i < m_levelObjectTable.Length; ++i)
                    {
                        if (null == m_levelObjectTable[i]) continue;
                        m_levelObjectTable[i].SetActive(false);
                    }
                }

                protected void InitializeCollisionInfo()
                {
                    // Capacity is MAX_LEVEL, but the list grows to one entry per table slot.
                    mCollisionList = new List<List<ShPlayerSpShotCollision>>(MAX_LEVEL);
                    for (int i = 0; i < m_levelObjectTable.Length; ++i)
                    {
                        var go = m_levelObjectTable[i];
                        if (null == go)
                        {
                            mCollisionList.Add(null);
                            continue;
                        }
                        // includeInactive is needed because InitializeLevelObject has just
                        // deactivated every level object.
                        ShPlayerSpShotCollision[] inArray = go.transform.GetComponentsInChildren<ShPlayerSpShotCollision>(includeInactive: true);
                        List<ShPlayerSpShotCollision> list = new List<ShPlayerSpShotCollision>(inArray);


                        // Each collision receives the player stored by Initialize, which is why
                        // Initialize sets the player before calling this.
                        for (int j = 0; j < inArray.Length; j++)
                        {
                            inArray[j].Initialize(player);
                        }

                        mCollisionList.Add(list);
                    }
                }
                /// <summary>
                /// Returns null for a level whose table slot is null, and the Count helpers then
                /// throw on it.
                /// </summary>
                protected List<ShPlayerSpShotCollision> GetLevelCollisionList(int level)
                {
                    return mCollisionList[level - 1];
                }
                protected int GetLevelCollisionCount(int lv)
                {
                    return GetLevelCollisionList(lv).Count;
                }
                protected int GetCurrentLevelCollisionCount()
                {
                    return GetLevelCollisionCount(level);
                }
                protected void ForEachLevelCollision(int lv, System.Action<ShPlayerSpShotCollision, int> action)
                {
                    var list = GetLevelCollisionList(lv);
                    for (int j = 0; j < list.Count; ++j)
                    {
                        action(list[j], j);
                    }
                }
                protected void ForEachCurrentLeveltCollision(System.Action<ShPlayerSpShotCollision, int> action)
                {
                    ForEachLevelCollision(level, action);
                }
                protected List<ShPlayerSpShotCollision> GetCurrentLevelCollisionList()
                {
                    return GetLevelCollisionList(level);
                }

                /// ここから下は派生クラスに実装を委ねる規則:
                /// 先頭にInnerがついてるヤツは派生クラスで実装しなければならない

                // 初期化処理
                protected abstract void InitializeInner();
                // 発射時の処理
                protected abstract void PlayInner();
                // 停止時の処理
                protected abstract void StopInner();
                // Update相当
                protected abstract void UpdateInner();
            }
        }
    }
}
