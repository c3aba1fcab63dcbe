/*
 * Singleton front for a serialized pool of lock-on markers. Awake builds the pool under this
 * GameObject, and Alloc hands out one marker, which the caller then binds to a target with Play.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix;


namespace LandeLor.Game.Sh
{
    public class ShUILockOnController : SingletonBehaviour<ShUILockOnController>
    {
        [SerializeField] ShUILockOnObjectPool m_pool = null;

        [System.SerializableAttribute]
        public class ShUILockOnObjectPool : Pool<ShUILockOn>
        {
        }

        protected override void Awake()
        {
            base.Awake();
            m_pool.Create(gameObject);
        }

        /// <summary>
        /// LｏｃｋＯｎを一つ確保する.
        /// </summary>
        /// <returns></returns>
        public ShUILockOn Alloc()
        {
            var lockOn = m_pool.Alloc();
            return lockOn;
        }

    }
}
