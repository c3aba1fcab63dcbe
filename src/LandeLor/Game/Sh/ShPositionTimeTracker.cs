/*
 * Each frame, moves this object to where trackParent was delay seconds of its recorded time ago.
 * It waits while the parent is missing or its GameObject is inactive. It only moves once the
 * parent's history covers the full delay.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
    public class ShPositionTimeTracker : MonoBehaviour
    {
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (null == this.trackParent)
                return;
            if (!this.trackParent.gameObject.activeSelf)
                return;

            Vector3 posi;
            if (this.trackParent.GetDelayPosition(this.delay, out posi))
            {
                this.transform.position = posi;
            }
        }

        public ShPositionHistory trackParent;
        public float delay = 1.0f;
    }
}
