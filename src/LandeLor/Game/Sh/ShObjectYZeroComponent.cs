/*
 * Keeps the object on its parent's x and z while pinning its world y to 0. The position is
 * recomputed every Update from the parent cached in Setup.
 */
using UnityEngine;
using LandeLor.Game;

namespace LandeLor.Game.Sh
{
	//!エフェクトのレイヤーをシャドウをベースに作成したのでY=0にするようにしました・・・エフェクトを修正するべきかと
	public class ShObjectYZeroComponent : MonoBehaviour
	{
		//! 親transform
		public Transform parentTform { get; protected set; }

		/// Awake
		protected virtual void Awake()
		{
			Setup();
		}

		public virtual void Setup()
		{
			if( null != this.transform.parent)
			{
				this.parentTform = this.transform.parent;
			}
		}

		protected virtual void Update()
		{
			// parentTform is only set when a parent existed at Setup.
			var position = parentTform.position;
			position.y = 0f;
			transform.position = position;
		}
	}
} //namespace
