using UnityEngine;

namespace LandeLor.Core
{
	/// <summary>
	/// Pool で使い回すオブジェクト.
	/// Create(生成時に一度) → Alloc(確保) → Free(返却) … → Dispose(破棄).
	/// 表示の切り替え(SetActive)は各派生クラスで行う.
	/// </summary>
	public class PoolObject : PausableBehaviour
	{
		/// <summary>確保された順番(AllocForce で一番古いものを選ぶ).</summary>
		internal long mAllocStamp;

		/// <summary>確保中か.</summary>
		public bool isAllocated { get; private set; }

		/// <summary>使用中か (isAllocated と同じ. false でプールへ戻った扱いになる).</summary>
		public bool use
		{
			get { return isAllocated; }
			set { isAllocated = value; }
		}

		/// <summary>プール内での番号 (生成順).</summary>
		public int poolIndex { get; internal set; }

		/// <summary>プールが生成した時の親 (カットシーン等から戻す先).</summary>
		public Transform poolParent { get; internal set; }

		/// <summary>プールに生成された時に一度だけ呼ばれる.</summary>
		public virtual void Create()
		{
			isAllocated = false;
		}

		/// <summary>プールから確保された時に呼ばれる.</summary>
		public virtual void Alloc()
		{
			isAllocated = true;
		}

		/// <summary>プールへ返却する.</summary>
		public virtual void Free()
		{
			isAllocated = false;
		}

		/// <summary>破棄する.</summary>
		public virtual void Dispose()
		{
			isAllocated = false;
			Destroy(gameObject);
		}
	}
}
