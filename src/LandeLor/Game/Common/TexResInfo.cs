/*
 * Holds the state of one texture resource shared by every TexHandle that points to it. That state
 * is its lookup key in TextureLoader, the load flags, the loaded textures, materials and UV data,
 * and a reference count. TextureLoader creates and fills it, and the handles drive the count.
 * Release hands it back to the loader for unloading before wiping its fields.
 */
using LanbeTix.Gfx;

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// [テクスチャ]リソース情報
    /// </summary>
    public class TexResInfo
    {
        /// <summary>
        /// Together with mainIndex and subIndex, this is the key under which TextureLoader stores
        /// the entry.
        /// </summary>
        public TextureLoader.TextureType type = TextureLoader.TextureType.Illegal;
        public int mainIndex = 0;
        public int subIndex = 0;
        /// <summary>
        /// Asset id returned by GameAssetManager.Load and later queued for GameAssetManager's
        /// Unload.
        /// </summary>
        public int hashCode = 0;
        public int refCount = 0;

        public bool isLoaded = false;
        public bool isLoading = false;

        //テクスチャ
        public Texture texture = null;
        public Texture textureAdd = null;
        public Texture textureBsse = null;
        public Texture textureMask = null;

        //マテリアル
        public Material matAdd = null;
        public Material matMul = null;

        //UV
        public TexUVListManager uvMgr = null;

        //コールバック
        public List<Func<TexHandle, IEnumerator>> onLoadedCallbackList = new List<Func<TexHandle, IEnumerator>>();

        //=================================================================================
        //! @brief 参照カウントの増加
        //=================================================================================
        public void AddRefCount()
        {
            refCount++;
        }

        //=================================================================================
        //! @brief 参照カウントの減少
        //=================================================================================
        public void SubRefCount()
        {
            // Clamped at zero, so extra decrements cannot push the count negative, and
            // IsZeroRefCount stays true afterwards.
            refCount--;

            if (refCount < 0)
            {
                refCount = 0;
            }
        }

        //=================================================================================
        //! @brief 参照カウントがゼロかのフラグゲッター
        //=================================================================================
        public bool IsZeroRefCount()
        {
            return (refCount <= 0);
        }

        //リリース
        public void Release()
        {
            if (TextureLoader.HasInstance)
            {
                // Must run before the reset below, because Unload reads type, the indices and
                // hashCode to find the map entry and queue the asset unload.
                TextureLoader.Instance.Unload(this);
            }

            type = TextureLoader.TextureType.Illegal;
            mainIndex = 0;
            subIndex = 0;
            hashCode = 0;
            refCount = 0;

            isLoaded = false;
            isLoading = false;

            texture = null;
            textureAdd = null;
            textureBsse = null;
            textureMask = null;

            matAdd = null;
            matMul = null;
        }
    }
}
