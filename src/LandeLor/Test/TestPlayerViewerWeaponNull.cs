/*
 * Each frame, copies the world position and rotation of a node, found by name inside the viewer's
 * main object, onto this object, so anything parented here follows that node.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Test
{
    /// <summary>
    /// 武器３Ｄモデルビューワーの補助クラス.
    /// </summary>
    /// <remarks>武器同士をくっつける為のNULL用</remarks>
    public class TestPlayerViewerWeaponNull : MonoBehaviour
    {
        /// <summary> ビューワーの参照.</summary>
        public TestPlayerViewer viewer;
        public string targetName;

        private Transform   mTarget = null;
        /// <summary>
        /// 初期化.
        /// </summary>
        private void Awake()
        {
            // The node is looked up only once; if no node has that name, mTarget stays null and
            // Update does nothing.
            GameObject g = Utility.SearchGameObjectRecursively(targetName, viewer.mainObject.transform);
            if(null != g)
            {
                mTarget = g.transform;
            }
        }

        private void Update()
        {
            if(null == mTarget)
            {
                return;
            }

            // 位置合わせ.
            transform.rotation = mTarget.rotation;
            transform.position = mTarget.position;
        }
    }
}
