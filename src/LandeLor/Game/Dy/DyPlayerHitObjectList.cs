/*
 * Asset of template hit objects: InstantiateHitObj clones each template under the joint named in
 * its name inside the player's hierarchy and gives the list to DyPlayerHit, once per player until
 * DestroyHitObj clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public class DyPlayerHitObjectList : ScriptableObject
    {
        [SerializeField] GameObject[] m_originHitObj;

        #region Public method.

        /// <summary>
        /// Instantiate hit obj
        /// </summary>
        public void InstantiateHitObj(DyPlayerHit playerHit)
        {
            // A list already present means the clones exist, so a second call creates no
            // duplicates.
            if (playerHit.ObjList != null)
            {
                return;
            }

            var tempHitObj = new List<GameObject>(m_originHitObj.Length);
            for (int i = 0; i < m_originHitObj.Length; i++)
            {
                var origin = m_originHitObj[i];
                // A template name holds the clone name and the joint: "hit_arm_JNT_ArmL" gives
                // joint "JNT_ArmL" and name "hit_arm", since nameIndex - 1 drops the separator
                // before "JNT". The name must contain "JNT" after at least one character.
                var nameIndex = origin.name.IndexOf("JNT");
                var joint = origin.name.Substring(nameIndex);
                var name = origin.name.Substring(0, nameIndex - 1);

                var obj = Instantiate<GameObject>(origin);
                obj.name = name;

                var root = Utility.SearchGameObjectRecursively(joint, playerHit.transform);
                // Passing false keeps the template's local position and rotation relative to the
                // joint.
                obj.transform.SetParent(root.transform, false);
                tempHitObj.Add(obj);
            }

            playerHit.ObjList = tempHitObj;
        }

        /// <summary>
        /// Destroy hit obj
        /// </summary>
        public  void DestroyHitObj(DyPlayerHit playerHit)
        {
            playerHit.DestroyHitObj();
        }
            
        #endregion // Public method.
    }
}
