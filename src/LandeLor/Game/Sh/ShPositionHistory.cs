/*
 * Records this object's recent positions and movement directions with a clock that only runs on
 * recorded frames, and answers queries against that trail. Update appends one entry per unpaused
 * frame (or only on moving frames unless updateInStop is set) and trims entries older than
 * historyTime behind the newest. GetDelayPosition looks back by time, picking the entry nearest to
 * "newest time minus delay". GetAwayPosition looks back by path length, interpolating along the
 * recorded polyline. The list is oldest-first, so lookups walk backward from Last.
 */
using UnityEngine;
using System.Collections.Generic;
namespace LandeLor.Game.Sh
{
    public class ShPositionHistory : MonoBehaviour
    {
        void Awake()
        {
            // Seeding the previous position with the current one makes the first frame's
            // difference zero, so that frame records the default up direction.
            this.mPrevPosition = this.transform.position;
            this.mLastDirection = Vector3.up;
        }

        void Update()
        {
            if (ShTimeBehaviour.isPaused)
                return;

            //前フレームの位置との差分から移動方向を求める
            Vector3 currPosi = this.transform.position;
            Vector3 prevPosi = this.mPrevPosition;
            Vector3 dir = currPosi - prevPosi;
            bool IsStopping = false;
            // A zero difference means the object did not move this frame; the last non-zero
            // direction is reused so every entry carries a unit direction.
            if(0.0f < dir.sqrMagnitude)
            {
                dir.Normalize();
                mLastDirection = dir;
            }
            else
            {
                dir = mLastDirection;
                IsStopping = true;
            }
            bool IsRegistry = true;
            if(IsStopping && !updateInStop)
            {
                IsRegistry = false;
            }
            if (IsRegistry)
            {
                // The clock only advances on frames that are recorded, so frames skipped while
                // standing still add no time and do not count toward delays.
                this.mTime += ShTimeBehaviour.deltaTime_PauseScale;
                PositionInfo newPosiInfNode = new PositionInfo(this.mTime, currPosi, dir);
                this.mList.AddLast(newPosiInfNode);
            }

            //古い履歴は削除する
            if (0 < this.mList.Count)//削除判定
            {
                // Example: newest time 10 with historyTime 3 gives a cutoff of 7, and every entry
                // stamped before 7 is dropped.
                float lastPositionTime = this.mList.Last.Value.time;
                float historyMinTime = lastPositionTime - this.historyTime;
                // Nodes are collected first and removed afterwards, because a LinkedList node that
                // has been removed no longer links to its neighbours, so the walk could not
                // continue from it.
                List<LinkedListNode<PositionInfo>> removeList = new List<LinkedListNode<PositionInfo>>();
                for (LinkedListNode<PositionInfo> itr = this.mList.First; itr != null; itr = itr.Next)
                {
                    if (itr.Value.time < historyMinTime)
                    {
                        //削除予約
                        removeList.Add(itr);
                    }
                }
                foreach (LinkedListNode<PositionInfo> itrRemove in removeList)
                {
                    this.mList.Remove(itrRemove);
                }
                removeList.Clear();
            }
            // Refreshed on every unpaused frame to match the list size after trimming.
            count = this.mList.Count;

            this.mPrevPosition = this.transform.position;
        }

        /// <summary>
        /// Returns true only when a real search happened; on false, retNode is null for an empty
        /// list, Last for a non-positive delay, or First when the clock has not yet run as long as
        /// the delay.
        /// </summary>
        private bool SearchNearlyPositionInfoNode(float delayTime, out LinkedListNode<PositionInfo> retNode)
        {
            if (0 == this.mList.Count)
            {
                retNode = null;
                return false;
            }

            if (0.0f >= delayTime)
            {
                retNode = this.mList.Last;
                return false;
            }

            retNode = null;
            //指定時間に近い履歴を探す
            LinkedListNode<PositionInfo> tgtNode = this.mList.Last;
            float searchTargetTime = tgtNode.Value.time - delayTime;
            // The clock starts at zero, so this holds only while the total recorded time is no
            // more than the delay.
            if (0.0f >= searchTargetTime)
            {//必要時間より履歴が足りない
                retNode = this.mList.First;
                return false;
            }

            // The first pass always takes the else branch, because the target is strictly older
            // than Last, so retNode is set before it is compared below. If the walk falls off the
            // front, retNode ends as First and true is still returned.
            while (tgtNode != null)
            {
                if (searchTargetTime >= tgtNode.Value.time)
                {
                    //探している時間の方が履歴の時間より後にあるので、探している時間は、前後の履歴の時間の間にある
                    //探している時間とどちらの履歴が近いのか判定
                    float targetTimeABS = Mathf.Abs(tgtNode.Value.time - searchTargetTime);//現状の履歴との時間差の絶対値
                    float oldTimeABS = Mathf.Abs(retNode.Value.time - searchTargetTime);//保存中の、ディレイ時間に近い時間の履歴との差の絶対値
                    // Example: entries at 4.0 and 4.2 with a target of 4.15 give differences 0.15
                    // and 0.05, so the newer entry at 4.2 is kept.
                    if (targetTimeABS < oldTimeABS)
                    {
                        retNode = tgtNode;
                    }
                    break;
                }
                else
                {
                    //探している時間の方が履歴の時間より古いので、もっと古い時間の履歴を探す
                    retNode = tgtNode;
                    tgtNode = tgtNode.Previous;
                }
            }

            return true;
        }

        public int GetHistoryCount() { return this.mList.Count; }

        /// <summary>
        /// Returns true only when the history covers the whole delay. On false, posi still holds
        /// the best available answer: the oldest entry if there is one, or else the current
        /// transform position.
        /// </summary>
        public bool GetDelayPosition(float delayTime, out Vector3 posi)
        {
            if (0 >= this.mList.Count)
            {
                posi = this.transform.position;
                return false;
            }

            if (0.0f >= delayTime)
            {
                posi = this.transform.position;
                return false;
            }
            LinkedListNode<PositionInfo> searchNode;
            if (SearchNearlyPositionInfoNode(delayTime, out searchNode))
            {
                posi = searchNode.Value.position;
                return true;
            }
            else
            {
                if (null != searchNode)
                {
                    posi = searchNode.Value.position;
                }
                else
                {
                    posi = this.transform.position;
                }
                return false;
            }
        }

        /// <summary>履歴上で一番新しい位置から履歴を遡って'dist'遠くの距離にある位置を返す</summary>
        public Vector3 GetAwayPosition(Vector3 currentPosi, float dist)
        {
            // A non-positive distance gives the object's own position, and an empty history gives
            // the caller's currentPosi unchanged.
            if (0.0f >= dist)
            {
                return this.transform.position;
            }
            if (0 >= this.mList.Count)
            {
                return currentPosi;
            }

            float cumulativeDist = 0.0f;//実際の距離の積算
            LinkedListNode<PositionInfo> oldNode = this.mList.Last;
            Vector3 retPosi = oldNode.Value.position;
            // Walks backward from the newest entry and adds up segment lengths until the running
            // total reaches dist.
            for (LinkedListNode<PositionInfo> tgtNode = oldNode.Previous; tgtNode != null; tgtNode = tgtNode.Previous)
            {
                Vector3 addVec = tgtNode.Value.position - oldNode.Value.position;
                float addDist = addVec.magnitude;
                float oldCumulativeDist = cumulativeDist;
                cumulativeDist += addDist;
                if (cumulativeDist >= dist)
                {
                    //補間位置
                    float t = (dist - oldCumulativeDist) / addDist;
                    Vector3 interVec = addVec * t;
                    retPosi = oldNode.Value.position + interVec;
                    break;
                }
                oldNode = tgtNode;
            }
            if (cumulativeDist < dist)
            {
                //履歴が足りないので、自分と指定位置を結ぶ直線上の位置を取得する
                Vector3 dirVec = currentPosi - this.transform.position;
                // If currentPosi equals the transform position, normalized gives a zero vector and
                // the result is the transform position.
                retPosi = this.transform.position + dirVec.normalized * dist;
            }

            return retPosi;
        }

        class PositionInfo
        {
            public PositionInfo(float time_, Vector3 posi_, Vector3 dir_)
            {
                this.position = posi_;
                this.direction = dir_;
                this.time = time_;
            }
            public Vector3 position = new Vector3();
            public Vector3 direction = new Vector3();
            public float time = 0.0f;
        }
        LinkedList<PositionInfo> mList = new LinkedList<PositionInfo>();
        /// <summary>
        /// When false, frames without movement are neither recorded nor timed.
        /// </summary>
        public bool updateInStop = false;

        public float historyTime = 3.0f;//この時間分を履歴位置として取りつづける
        public int count = 0;
        private Vector3 mPrevPosition;
        private Vector3 mLastDirection;
        private float mTime;
    }
}
