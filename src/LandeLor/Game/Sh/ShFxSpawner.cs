/*
 * Throttles effects. FxSpan reports true at most once per span seconds of unpaused time. FxLimiter
 * caps the live instances of one effect by requesting a kill on the oldest when an add reaches
 * count. Serializable data classes configure both from the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    [System.Serializable]
    public class FxSpanData
    {
        public ShFxObject prefab;
        public float span;
    }

    public class FxSpan
    {
        public FxSpanData data { get; private set; }
        public float prevTime { get; private set; }

        public FxSpan(FxSpanData data_)
        {            
            data = data_;
            // Starting at 0 makes the first Update return true once unpaused time reaches span.
            prevTime = 0f;
        }

        public bool Update()
        {
            if(null == data)
            {
                return false;
            }            
            // With span 0.5 and prevTime 1.0, a time of 1.4 returns false; at 1.6 it returns true
            // and prevTime becomes 1.6.
            var span = ShTimeBehaviour.timeNonPaused - prevTime;
            if(span < data.span)
            {
                return false;
            }
            prevTime = ShTimeBehaviour.timeNonPaused;
            return true;
        }
    }

    [System.Serializable]
    public class FxLimitData
    {
        public ShFxObject prefab;
        public int count;
    }

    public class FxLimiter
    {
        public string name { get; private set; }
        public int count { get; private set; }

        private LinkedList<ShFxObject> mList;

        private FxLimiter()
        {
            mList = new LinkedList<ShFxObject>();
        }

        public FxLimiter(FxLimitData data_) : this()
        {
            count = data_.count;
            name = data_.prefab.name;
        }
        
        public FxLimiter(string name_, int count_) : this()
        {
            count = count_;
            name = name_;
        }

        public LinkedListNode<ShFxObject> Add(ShFxObject newObj)
        {
            if(mList.Count >= count)
            {
                // Kill only requests teardown, so the oldest node stays listed until its kill
                // removes it. Several adds in one frame therefore target the same first node.
                var node = mList.First;                
                node.Value.Kill();
            }
            // Callers hand this node back to Remove, as ShFxObject's teardown does through
            // nodeForLimit.
            return mList.AddLast(newObj);
        }

        public void Remove(LinkedListNode<ShFxObject> node)
        {
            if(null == node)
            {
                return;
            }

            // A node already removed or belonging to another list throws
            // InvalidOperationException, which is ignored here.
            try
            {
                mList.Remove(node);
            }
            catch (System.InvalidOperationException)
            {
            }     
        }        
    }
}
