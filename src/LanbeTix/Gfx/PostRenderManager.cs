/*
 * Collects sprites submitted during a frame and hands them to XeMeshSpriteManager at LateUpdate.
 * They are sorted by layer, then priority, then submission order. Instance creates the singleton
 * on first access. The first AddElement creates a GameObject kept across scene loads, and its
 * Runner calls Flush every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 後描画マネージャ
	/// フレーム中に登録されたスプライトを、フレームの最後 (LateUpdate) にレイヤー・優先度順で
	/// XeMeshSpriteManager へ渡す。
	/// </summary>
	public class PostRenderManager
	{
		private struct Element
		{
			public XeSprite sprite;
			public int priority;
			public int layer;
			/// <summary>
			/// Index at submission. List.Sort is not stable, so this tie-breaker keeps equal layer
			/// and priority in the order they were added.
			/// </summary>
			public int order;
		}

		/// <summary>
		/// フレームの最後に登録分を流すための MonoBehaviour
		/// </summary>
		private class Runner : MonoBehaviour
		{
			private void LateUpdate()
			{
				Instance.Flush();
			}
		}

		private static PostRenderManager sInstance;

		private readonly List<Element> mElements = new List<Element>(256);
		private Runner mRunner;

		/// <summary>
		/// インスタンス
		/// </summary>
		public static PostRenderManager Instance
		{
			get
			{
				if (sInstance == null) {
					sInstance = new PostRenderManager();
				}
				return sInstance;
			}
		}

		/// <summary>
		/// 描画要素の登録 (このフレームだけ描画される)
		/// </summary>
		/// <param name="sprite">スプライト</param>
		/// <param name="priority">優先度 (小さいものから描く)</param>
		/// <param name="layer">レイヤー (小さいものから描く)</param>
		public void AddElement(XeSprite sprite, int priority, int layer)
		{
			if (mRunner == null) {
				var go = new GameObject("PostRenderManager");
				Object.DontDestroyOnLoad(go);
				mRunner = go.AddComponent<Runner>();
				// When the runner object has been destroyed, Unity's null check makes this run
				// again, and elements left unflushed since then are dropped.
				mElements.Clear();
			}

			var e = new Element();
			e.sprite = sprite;
			e.priority = priority;
			e.layer = layer;
			e.order = mElements.Count;
			mElements.Add(e);
		}

		/// <summary>
		/// 登録分をレイヤー・優先度・登録順で XeMeshSpriteManager へ渡して空にする
		/// </summary>
		private void Flush()
		{
			mElements.Sort((a, b) => {
				if (a.layer != b.layer) {
					return a.layer.CompareTo(b.layer);
				}
				if (a.priority != b.priority) {
					return a.priority.CompareTo(b.priority);
				}
				return a.order.CompareTo(b.order);
			});

			var manager = XeMeshSpriteManager.instance;
			// Without a sprite manager the list is still cleared, so that frame's submissions are
			// dropped rather than carried into the next frame.
			if (manager != null) {
				foreach (var e in mElements) {
					manager.AddSprite(e.sprite);
				}
			}
			mElements.Clear();
		}
	}
}
