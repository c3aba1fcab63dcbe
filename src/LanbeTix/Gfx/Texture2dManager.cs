/*
 * Keeps a singleton registry of Texture2D objects by name. Add keeps the first texture registered
 * under a name and ignores later ones. Get returns null for an unknown name. Release and
 * ReleaseAllTexture destroy the Unity textures as well as removing their entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTix.Gfx
{
    public class Texture2dManager : Singleton<Texture2dManager>, System.IDisposable
    {
        private Dictionary<string, Texture2D> mDic;

		public Texture2dManager()
		{
			mDic = new Dictionary<string, Texture2D>(128);
		}

		public void Dispose()
		{
		}

        public void ReleaseAllTexture()
        {
			// Iterates over a copy of the keys, because Release removes entries and enumerating
			// mDic.Keys directly would throw InvalidOperationException.
			foreach (var key in new List<string>(mDic.Keys)) {
				Release(key);
			}
			mDic.Clear();
        }

        public bool Release(string name)
        {
			if (false == mDic.ContainsKey(name)) {
				return false;
			}

			var tex = mDic[name];
			// The texture itself is destroyed, so any references to it held elsewhere now point to
			// a destroyed object.
			Object.DestroyObject(tex);
			mDic.Remove(name);
			return true;
        }

        public void Add(string name, Texture2D texture)
        {
			// The first registration wins; the second texture is neither stored nor destroyed
			// here.
			if (mDic.ContainsKey(name)) {
				return;
			}

			mDic.Add(name, texture);
        }

        public Texture2D Get(string name)
        {
			if (false == mDic.ContainsKey(name)) {
				return null;
			}
            return mDic[name];
        }

		public void Debug()
		{
		}

		private string MakeDebugLog()
		{
			// Lists each key with its texture's own name between two dashed lines, separated by
			// CRLF.
			string str = string.Empty;
			str += "----------------------------------\r\n";
			str += "Texture2dManager.Debug : \r\n";
			foreach (var pair in mDic) {
				str += "name[" + pair.Key + "] : texture[" + pair.Value.name + "]\r\n"; 
			}
			str += "----------------------------------\r\n";
			return str;
		}
    } // class Texture2dManager
} // namespace LanbeTix.Gfx
