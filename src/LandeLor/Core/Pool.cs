/*
 * Pre-instantiates capacity copies of a PoolObject prefab under a parent and hands out unused
 * ones; the pool never grows. Create builds the list, disposing any earlier one. Alloc returns the
 * first copy whose isAllocated is false. AllocForce frees and reuses the copy with the smallest
 * allocation stamp when none is free. Objects return by calling their own Free, which only clears
 * their flag; the pool keeps no other record of returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Core
{
	/// <summary>
	/// PoolObject のプール. prefab を capacity 個複製して parent の下に置き、Alloc で空きを貸し出す.
	/// 貸し出したオブジェクトは自身の Free でプールへ戻る.
	/// </summary>
	[Serializable]
	public class Pool<T> where T : PoolObject
	{
		[SerializeField]
		T m_prefab;

		[SerializeField]
		int m_capacity = 1;

		List<T> mObjects;
		/// <summary>
		/// Source of each object's mAllocStamp; it resets on Create, so stamps compare only within
		/// one Create.
		/// </summary>
		long mAllocCount;

		/// <summary>プールの名前 (識別用).</summary>
		public string name { get; set; }

		/// <summary>複製元.</summary>
		public T prefab
		{
			get { return m_prefab; }
			set { m_prefab = value; }
		}

		/// <summary>複製する数.</summary>
		public int capacity
		{
			get { return m_capacity; }
			set { m_capacity = value; }
		}

		/// <summary>Create 済みか.</summary>
		public bool IsCreated
		{
			get { return mObjects != null; }
		}

		/// <summary>prefab、capacity の設定で parent の下に生成する.</summary>
		public void Create(GameObject parent)
		{
			Create(string.Empty, parent);
		}

		/// <summary>prefab、capacity の設定で parent の下に生成する. 名前は prefix + 番号.</summary>
		public void Create(string prefix, GameObject parent)
		{
			if (IsCreated)
			{
				Dispose();
			}
			mObjects = new List<T>(m_capacity);
			mAllocCount = 0;
			if (null == m_prefab)
			{
				// With no prefab the pool counts as created but empty, so Alloc returns null.
				return;
			}
			for (int i = 0; i < m_capacity; ++i)
			{
				T obj = UnityEngine.Object.Instantiate(m_prefab, parent.transform, false);
				obj.name = prefix + i.ToString();
				obj.poolIndex = i;
				obj.poolParent = parent.transform;
				obj.Create();
				obj.gameObject.SetActive(false);
				mObjects.Add(obj);
			}
		}

		/// <summary>複製元と数を指定して parent の下に生成する.</summary>
		public void Create(string prefix, GameObject parent, T prefab, int capacity)
		{
			m_prefab = prefab;
			m_capacity = capacity;
			Create(prefix, parent);
		}

		/// <summary>空いているオブジェクトを確保する. 空きがなければ null.</summary>
		public T Alloc()
		{
			if (!IsCreated)
			{
				return null;
			}
			for (int i = 0; i < mObjects.Count; ++i)
			{
				T obj = mObjects[i];
				if (null != obj && !obj.isAllocated)
				{
					return AllocObject(obj);
				}
			}
			return null;
		}

		/// <summary>空いているオブジェクトを確保する. 空きがなければ一番古く確保されたものを返却させて使い回す.</summary>
		public T AllocForce()
		{
			T obj = Alloc();
			if (null != obj || !IsCreated)
			{
				return obj;
			}
			T oldest = null;
			for (int i = 0; i < mObjects.Count; ++i)
			{
				T o = mObjects[i];
				// Alloc found nothing free, so every non-null entry is allocated, and the smallest
				// stamp marks the one allocated longest ago; for example, stamps 3, 1, 2 pick the
				// second.
				if (null != o && (null == oldest || o.mAllocStamp < oldest.mAllocStamp))
				{
					oldest = o;
				}
			}
			if (null == oldest)
			{
				return null;
			}
			oldest.Free();
			return AllocObject(oldest);
		}

		T AllocObject(T obj)
		{
			obj.mAllocStamp = ++mAllocCount;
			obj.Alloc();
			return obj;
		}

		/// <summary>確保中のオブジェクトを全てプールへ返却する.</summary>
		public void FreeAll()
		{
			ForEach((obj) => {
				if (obj.isAllocated)
				{
					obj.Free();
				}
			});
		}

		/// <summary>全オブジェクトに対して処理する.</summary>
		public void ForEach(Action<T> action)
		{
			if (!IsCreated)
			{
				return;
			}
			// Iterating a snapshot keeps the loop unaffected if the action changes the list.
			foreach (T obj in mObjects.ToArray())
			{
				if (null != obj)
				{
					action(obj);
				}
			}
		}

		/// <summary>全オブジェクトを破棄する.</summary>
		public void Dispose()
		{
			if (!IsCreated)
			{
				return;
			}
			foreach (T obj in mObjects)
			{
				if (null != obj)
				{
					obj.Dispose();
				}
			}
			mObjects = null;
		}
	}
}
