/*
 * Builds pools of empty child transforms that an animation can drive, and reads them back every
 * frame. Each null node ch_N under the "ch" child copies its pose onto the destination transform
 * registered at the same index. Each play/pos node pair under the "effect" child spawns a particle
 * effect when the play node's X distance from the origin grows. Initialize must run before the Add
 * methods, the setters and Unity's Update, because it creates every list they index.
 */
namespace LandeLor.Game.Dy
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using LanbeTix;

    /// <summary>
    ///     カメラノードコピー.
    /// </summary>
    public class DyCameraNullCopy : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Used only as the starting list capacity; the Add methods never stop at it, so the lists
        /// can grow past 32.
        /// </summary>
        private const int MAX_NODES = 32;

        #endregion Constants

        #region Fields

        private List<Transform> m_nullNodes;
        private List<Transform> m_effectPlayNodes;
        private List<Transform> m_effectPosNodes;
        private List<Transform> m_destTransforms;
        private Transform m_transform;
        private Transform m_nullParent;
        private Transform m_effectParent;
        private List<EffectData> m_effectData;
        private StringBuilder m_str = new StringBuilder(16);

        #endregion Fields

        #region Methods

        /// <summary>
        ///     初期化処理.
        /// </summary>
        public void Initialize()
        {
            // A non-null destination list marks an instance that is already set up, so repeated
            // calls keep the existing lists and nodes.
            if (this.m_destTransforms != null)
            {
                return;
            }

            this.m_transform = this.transform;
            this.m_nullParent = this.transform.Find("ch");
            this.m_effectParent = this.transform.Find("effect");

            this.m_nullNodes = new List<Transform>(MAX_NODES);
            this.m_effectPlayNodes = new List<Transform>(MAX_NODES);
            this.m_effectPosNodes = new List<Transform>(MAX_NODES);
            this.m_destTransforms = new List<Transform>(MAX_NODES);
            this.m_effectData = new List<EffectData>(MAX_NODES);
        }

        /// <summary>
        ///     ヌルノードの作成.
        /// </summary>
        /// <param name="count">ノード数.</param>
        public void AddNullNode(int count)
        {
            // The loop starts at the current count, so count is the wanted total rather than the
            // number to add. AddNullNode(3) on an empty pool makes ch_0, ch_1 and ch_2, and a
            // second AddNullNode(3) makes none. Each name uses the count before the add, so it
            // matches the node's list index.
            for (int i = this.m_nullNodes.Count; i < count; i++)
            {
                this.m_str.Clear();
                this.m_str.AppendFormat("ch_{0}", this.m_nullNodes.Count);
                GameObject obj = new GameObject(this.m_str.ToString());
                // Passing false keeps the new node's local pose as created, so it starts at the
                // parent's origin.
                obj.transform.SetParent(this.m_nullParent, false);
                this.m_nullNodes.Add(obj.transform);
            }
        }

        /// <summary>
        ///     エフェクトノードの作成.
        /// </summary>
        /// <param name="count">ノード数.</param>
        public void AddEffectNode(int count)
        {
            // Uses the same target-total rule as AddNullNode. Each pass adds one play node, one
            // pos node and one EffectData, so the three lists stay equal in length. D2 pads the
            // number, so index 7 gives ef_07_play and ef_07_pos.
            for (int i = this.m_effectPlayNodes.Count; i < count; i++)
            {
                this.m_str.Clear();
                this.m_str.AppendFormat("ef_{0:D2}_play", this.m_effectPlayNodes.Count);
                GameObject obj = new GameObject(this.m_str.ToString());
                obj.transform.SetParent(this.m_effectParent, false);
                this.m_effectPlayNodes.Add(obj.transform);

                this.m_str.Clear();
                this.m_str.AppendFormat("ef_{0:D2}_pos", this.m_effectPosNodes.Count);
                obj = new GameObject(this.m_str.ToString());
                obj.transform.SetParent(this.m_effectParent, false);
                this.m_effectPosNodes.Add(obj.transform);

                this.m_effectData.Add(new EffectData());
            }
        }

        /// <summary>
        ///     コールバック：アップデート.
        /// </summary>
        private void Update()
        {
            this.UpdateNullNodes();
            this.UpdateEffectNodes();
        }

        /// <summary>
        ///     カメラアニメトランスフォーム指定.
        /// </summary>
        /// <param name="index">指定インデックス.</param>
        /// <param name="dest">カメラアニメトランスフォーム.</param>
        public void SetDestTransform(int index, Transform dest)
        {
            // Pads the list with null slots up to index: with an empty list, SetDestTransform(2,
            // t) adds three nulls and stores t at slot 2. Slot i is fed from null node i, so at
            // least index + 1 null nodes must exist by the next Update.
            for (int i = this.m_destTransforms.Count; i < index + 1; i++)
            {
                this.m_destTransforms.Add(null);
            }

            this.m_destTransforms[index] = dest;
        }

        /// <summary>
        ///     カメラアニメトランスフォーム解除.
        /// </summary>
        /// <param name="index">解除インデックス.</param>
        public void ClearDestTransform(int index)
        {
            // There is no padding here, so index must be below the current slot count or the List
            // indexer throws.
            this.m_destTransforms[index] = null;
        }

        /// <summary>
        ///     カメラアニメトランスフォーム解除.
        /// </summary>
        /// <param name="dest">解除トランスフォーム.</param>
        public void ClearDestTransform(Transform dest)
        {
            // ResetLocal is called on every null node, whether or not any slot matches dest.
            for (int i = 0; i < this.m_nullNodes.Count; i++)
            {
                this.m_nullNodes[i].ResetLocal();
            }

            if (this.m_destTransforms == null)
            {
                return;
            }

            for (int i = 0; i < this.m_destTransforms.Count; i++)
            {
                // Clears every slot holding dest, duplicates included, and keeps the list length
                // so the remaining indices stay stable.
                if (this.m_destTransforms[i] == dest)
                {
                    this.m_destTransforms[i] = null;
                }
            }
        }

        /// <summary>
        ///     カメラアニメトランスフォーム解除.
        /// </summary>
        public void ClearDestTransform()
        {
            for (int i = 0; i < this.m_nullNodes.Count; i++)
            {
                this.m_nullNodes[i].ResetLocal();
            }

            if (this.m_destTransforms == null)
            {
                return;
            }

            for (int i = 0; i < this.m_destTransforms.Count; i++)
            {
                this.m_destTransforms[i] = null;
            }
        }

        /// <summary>
        ///     ヌルノード更新.
        /// </summary>
        private void UpdateNullNodes()
        {
            // Each filled slot i reads null node i, so the null pool must be longer than the
            // highest filled slot.
            for (int i = 0; i < this.m_destTransforms.Count; i++)
            {
                if (this.m_destTransforms[i] == null)
                {
                    continue;
                }

                // ヌルノードの値を反映
                this.m_destTransforms[i].position = this.m_nullNodes[i].position;
                this.m_destTransforms[i].rotation = this.m_nullNodes[i].rotation;
                // Position and rotation are copied in world space but scale is copied as local
                // scale, so scale matches only relative to each transform's own parent.
                this.m_destTransforms[i].localScale = this.m_nullNodes[i].localScale;
            }
        }

        /// <summary>
        ///     エフェクトノードの設定.
        /// </summary>
        /// <param name="index">指定インデックス.</param>
        /// <param name="effType">エフェクト種別.</param>
        /// <param name="trans">親にするトランスフォーム.</param>
        /// <param name="isFollow">追従有無.</param>
        public void SetEffectNode(int index, int effType, Transform trans = null, bool isFollow = false)
        {
            EffectData node = this.m_effectData[index];
            node.m_effectType = effType;
            if (trans != null)
            {
                node.m_setTransform = trans;
            }
            else
            {
                // Without a given transform, the effect is placed at the pos node with the same
                // index.
                node.m_setTransform = this.GetEffectPosNode(index);
            }

            node.m_isFollow = isFollow;
            // Init resets the last fired value to 0, so the first frame whose play-node value is
            // at least 1 spawns an effect. A negative effType leaves the entry idle.
            node.Init();
        }

        /// <summary>
        ///     エフェクトノードの解除.
        /// </summary>
        /// <param name="index">解除インデックス.</param>
        public void ClearEffectNode(int index)
        {
            EffectData node = this.m_effectData[index];
            // Free only marks the entry idle; its transform, callback and last fired value stay
            // until the next SetEffectNode.
            node.Free();
        }

        /// <summary>
        ///     エフェクトノードの解除.
        /// </summary>
        public void ClearEffectNode()
        {
            for (int i = 0; i < this.m_effectPlayNodes.Count; i++)
            {
                this.m_effectPlayNodes[i].ResetLocal();
                this.m_effectPosNodes[i].ResetLocal();
            }

            if (this.m_effectData == null)
            {
                return;
            }

            for (int i = 0; i < this.m_effectData.Count; i++)
            {
                // エフェクトノード解除
                this.ClearEffectNode(i);
            }
        }

        /// <summary>
        ///     エフェクトコールバック設定.
        /// </summary>
        /// <param name="index">指定インデックス.</param>
        /// <param name="callback">コールバック.</param>
        public void SetEffectNodeCallback(int index, Action callback)
        {
            EffectData node = this.m_effectData[index];
            // The callback is stored whether or not the entry is in use, and it runs only when
            // UpdateEffectNodes spawns an effect.
            node.m_callback = callback;
        }

        /// <summary>
        ///     エフェクトコールバック解除.
        /// </summary>
        public void ClearEffectNodeCallback()
        {
            if (this.m_effectData == null)
            {
                return;
            }

            for (int i = 0; i < this.m_effectData.Count; i++)
            {
                // コールバック解除
                this.SetEffectNodeCallback(i, null);
            }
        }

        /// <summary>
        ///     エフェクトプレイノード取得.
        /// </summary>
        /// <param name="index">指定インデックス.</param>
        /// <returns>エフェクトプレイノードの返却.</returns>
        private Transform GetEffectPlayNode(int index)
        {
            return this.m_effectPlayNodes[index];
        }

        /// <summary>
        ///     エフェクトポジノード取得.
        /// </summary>
        /// <param name="index">指定インデックス.</param>
        /// <returns>エフェクトポジノードの返却.</returns>
        private Transform GetEffectPosNode(int index)
        {
            return this.m_effectPosNodes[index];
        }

        /// <summary>
        ///     エフェクトノード更新.
        /// </summary>
        private void UpdateEffectNodes()
        {
            // Idle entries are skipped. For each used entry, the play node's X position acts as a
            // counter that fires an effect on any frame where it exceeds the last fired value.
            for (int i = 0; i < this.m_effectData.Count; i++)
            {
                EffectData node = this.m_effectData[i];
                if (!node.IsUse)
                {
                    continue;
                }

                // X値を取得
                Transform playTrans = this.GetEffectPlayNode(i);
                // Absolute X in hundredths, rounded half up: x = 0.014 gives 1.4 + 0.5 = 1.9,
                // truncated to 1, and x = -0.026 gives 3.
                int value = (int)((Mathf.Abs(playTrans.position.x) * 100.0f) + 0.5f);
                // At most one effect spawns per frame, and only on a rise. A jump from 1 to 5
                // fires once, and later values at or below 5 fire nothing.
                if (node.m_prevValue < value)
                {
                    DyFxParticleObject eff = DyScene.Instance.FxManager.AllocForce(node.m_effectType);
                    if (node.m_isFollow)
                    {
                        // A following effect gets UpdateEffect as its update callback, so it
                        // copies the set transform's world pose.
                        eff.updateCallback = node.UpdateEffect;
                    }

                    // The effect is placed once before Play, so it starts at the target pose even
                    // when it does not follow.
                    node.UpdateEffect(eff);
                    eff.isFreeInKill = true;
                    eff.Play();

                    node.m_prevValue = value;
                    if (node.m_callback != null)
                    {
                        node.m_callback();
                    }
                }
            }
        }

        #endregion Methods

        #region Inner classes

        /// <summary>
        ///     エフェクトデータ.
        /// </summary>
        private class EffectData
        {
            #region Fields

            public Transform m_setTransform;
            public int m_prevValue;
            public bool m_isFollow;
            /// <summary>
            /// -1 marks the entry unused; IsUse treats any non-negative type as in use.
            /// </summary>
            public int m_effectType = -1;
            public Action m_callback;

            #endregion Fields

            #region Properties

            /// <summary>
            ///     使用状態.
            /// </summary>
            public bool IsUse
            {
                get
                {
                    return this.m_effectType >= 0;
                }
            }

            #endregion Properties

            #region Methods

            /// <summary>
            ///     解除処理.
            /// </summary>
            public void Free()
            {
                this.m_effectType = -1;
            }

            /// <summary>
            ///     初期化処理.
            /// </summary>
            public void Init()
            {
                this.m_prevValue = 0;
            }

            /// <summary>
            ///     アップデートコールバック.
            /// </summary>
            /// <param name="eff">エフェクト.</param>
            public void UpdateEffect(DyFxParticleObject eff)
            {
                // Copies world position and rotation only; the effect keeps its own scale.
                eff.transform.position = this.m_setTransform.position;
                eff.transform.rotation = this.m_setTransform.rotation;
            }

            #endregion Methods
        }

        #endregion Inner classes
    }
}
