/*
 * Holds two sets of hit objects for a player: serialized whole-body objects attached to joints
 * found by name, and a runtime list set through ObjList. Setup moves each whole-body object under
 * its joint and PreloadRecovery moves them back under this object. DestroyHitObj destroys the
 * runtime list and sets it to null, which lets DyPlayerHitObjectList fill it again.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public class DyPlayerHit : MonoBehaviour
    {
        [SerializeField] GameObject[] m_wholeHitObjs;

        List<GameObject> m_hitObj;

        public List<GameObject> ObjList
        {
            get { return m_hitObj; }
            set { m_hitObj = value; }
        }

        #region Public method.

        /// <summary>
        /// Setup
        /// </summary>
        public void Setup()
        {
            for (int i = 0; i < m_wholeHitObjs.Length; i++)
            {
                var hitObj = m_wholeHitObjs[i];
                // The joint name comes from the object's own name: "whole_hit_Head" gives
                // "JNT_Head". Every name must begin with "whole_hit_", or Substring cuts the wrong
                // part or throws.
                var name = "JNT_" + hitObj.name.Substring("whole_hit_".Length);
                var root = Utility.SearchGameObjectRecursively(name, transform);
                hitObj.SetParent(root, false);
            }
        }

        /// <summary>
        /// Preload recovery
        /// </summary>
        public void PreloadRecovery()
        {
            for (int i = 0; i < m_wholeHitObjs.Length; i++)
            {
                var hitObj = m_wholeHitObjs[i];
                hitObj.SetParent(gameObject, false);
            }
        }
        
        /// <summary>
        /// set active whole collider
        /// </summary>
        public void SetActiveWholeCollider(bool active)
        {
            for (int i = 0; i < m_wholeHitObjs.Length; i++)
            {
                var hitObj = m_wholeHitObjs[i];
                // Switches only the serialized whole-body objects, not the runtime list.
                hitObj.SetActive(active);
            }
        }

        /// <summary>
        /// Set active hit obj
        /// </summary>
        public void SetActiveHitObj(bool active)
        {
            // Switches only the runtime list, which must have been assigned through ObjList first.
            for (int i = 0; i < m_hitObj.Count; i++)
            {
                m_hitObj[i].SetActive(active);
            }
        }

        /// <summary>
        /// Destroy hit obj
        /// </summary>
        public void DestroyHitObj()
        {
            if (m_hitObj == null)
            {
                return;
            }

            for (int i = 0; i < m_hitObj.Count; i++)
            {
                Destroy(m_hitObj[i]);
            }

            m_hitObj.Clear();
            // Null marks the list as absent, so DyPlayerHitObjectList.InstantiateHitObj will build
            // it again.
            m_hitObj = null;
        }
            
        #endregion // Public method.
    }
}
