/*
 * Base for pooled game objects. It caches the BoxCollider on awake, then hands subclass setup to
 * DoObjectAwake, which runs with the collider already cached.
 */
using UnityEngine;
using LandeLor.Core;

namespace LandeLor.Game.Sh
{
public abstract class ShObject : PoolObject
{
	public Vector3 prevPosition { get; protected set; }
	public BoxCollider mainBoxcollider {get; protected set;}

	protected sealed override void PausableAwake()
	{
		base.PausableAwake();
		mainBoxcollider = GetComponent<BoxCollider>();
		DoObjectAwake();
	}

	abstract protected void DoObjectAwake();
}
}
