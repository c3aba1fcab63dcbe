/*
 * Batches XeSprites into pooled XeMeshSpriteObject instances, one per combination of texture,
 * render type and render queue. Awake stores the static instance, sizes the orthographic camera,
 * limits culling to layer 0 and creates the initial pool under a root GameObject. Each Update
 * clears every pooled object's grouping key, so AddSprite calls made afterwards regroup sprites
 * from scratch. AddSprite first looks for an object with a matching key, then for a free object,
 * and otherwise creates a new one. The pool never shrinks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// メッシュスプライトマネージャクラス
	/// XeMeshSpriteObjectクラスを各種パラメータ別に保持、管理
	/// </summary>
	public class XeMeshSpriteManager : MonoBehaviour
	{
		/// <summary>
		/// Number of pooled mesh objects created in Awake.
		/// </summary>
		public const int RESERVE_OBJECT_GROUP_COUNT = 16;

		/// <summary>
		/// Holds the grouping key (texture, render type, render queue) for one pooled mesh object;
		/// a null texture marks the object as free.
		/// </summary>
		private class ObjectInfo {
			public ObjectInfo(XeMeshSpriteObject prefab) {
				meshSprite = Object.Instantiate(prefab);
				SetLayer(0);
				Reset();
			}

			public Texture texture { get; set; }							//!! テクスチャ
			public XeSpriteRenderType renderType { get; set; }				//!! 加算式か等の描画設定
			public XeMeshSpriteObject meshSprite { get; set; }				//!! 描画用メッシュ
			public int layer { get; private set; }
			public int renderQueue { get; set; }

			/// <summary>
			/// A sprite joins this mesh only when all three values match.
			/// </summary>
			public bool Equals(XeSprite spr) {
				if(spr.texture != texture) return false;		// テクスチャが違うので別物
				if(spr.renderType != renderType) return false;	// 描画設定が違うので別物
				if(spr.renderQueue != renderQueue) return false;	// 描画queueが違うので別物
				return true;
			}

			/// <summary>
			/// The texture is cleared so AddSprite's second pass can treat the object as free;
			/// renderQueue is left as it was.
			/// </summary>
			public void Reset() {
				texture = null;
				renderType = XeSpriteRenderType.Default;
			}

			public void SetLayer(int layer_) {
				layer = layer_;
				meshSprite.gameObject.layer = layer_;
			}
		}

		[SerializeField]
		private XeMeshSpriteObject meshSpritePrefab;

		private List<ObjectInfo> mObjList;			//!< 含んでいるXeMeshSpriteObjectのリスト
		private Camera mCamera;						//!< カメラ
		private int mLayerNumber;					//!< マネージャ及び所有したオブジェクトのレイヤー番号

		/// <summary>
		/// XeMeshSpriteObject保持用のGameObjectのルート
		/// </summary>
		private GameObject mObjectRoot;

		/// <summary>
		/// XeMeshSpriteObject参照用プロパティ
		/// </summary>
		public static XeMeshSpriteManager instance { get; private set; }

		/// <summary>
		/// mCamera must be fetched before UpdateCameraSize and SetGameObjectLayerNumber, because
		/// both of them use it.
		/// </summary>
		private void Awake() {
			// インスタンス保存
			instance = this;

			// カメラ初期化
			mCamera = GetComponent<Camera>();
			if(mCamera == null)	{
				new System.Exception("Camera component isn't exist");
			}
			UpdateCameraSize();
			// Sets mLayerNumber before the pool below is created, so CreateSpriteObject gives new
			// objects this layer.
			SetGameObjectLayerNumber(0);

			// XeMeshSpriteObject保持用のGameObject、リスト作成
			mObjectRoot = new GameObject("XeMeshSpriteObject(Root)");
			SystemManager.Instance.AddToSystemGroup(mObjectRoot);
			mObjList = new List<ObjectInfo>();
			for(int i = 0; i < RESERVE_OBJECT_GROUP_COUNT; i++) {
				CreateSpriteObject();
			}
		}

		private void Start() {
			SystemManager.Instance.AddToSystemGroup(gameObject);
		}
		
		private void Update() {
			UpdateCameraSize();
			// XeMeshSpriteObject情報リセット
			foreach(var vo in mObjList) {
				// Only the grouping keys are reset; the mesh objects keep their materials.
				vo.Reset();
			}
		}

		private void UpdateCameraSize() {
			// orthographicSize is half the view height. On a screen narrower than the base aspect
			// it is derived from the base width, so the full width stays visible. For example,
			// base width 1280 at aspect 0.5 gives 1280, and the visible width is 2 * 1280 * 0.5 =
			// 1280.
			if(SystemManager.ScreenAspect < SystemManager.BaseAspect) {
				mCamera.orthographicSize = (SystemManager.BaseScreenSize.x / SystemManager.ScreenAspect) * 0.5f;
			} else {
				mCamera.orthographicSize = SystemManager.BaseScreenHalfSize.y;
			}
		}

		/// <summary>
		/// 負荷を下げるときの調査用
		/// XeMeshSpriteObjectの総数、個々が含んでいる頂点数、使用しているテクスチャIDを調べる
		/// </summary>
		/// <param name="x">表示させたい位置X</param>
		/// <param name="y">表示させたい位置Y</param>
		public void DebugDisplay(float x, float y) {
			// リスト上から現在頂点をセットしているメッシュを数える
			int active_count = 0;
			foreach(var vo in mObjList) {
				int id = -1;
				if(0 < vo.meshSprite.GetVertexCount()) {
					id = vo.meshSprite.GetMaterial().GetInstanceID();
				}
				active_count++;
			};
		}

		/// <summary>
		/// スプライトを管理している全てのメッシュに対して、一旦クリア
		/// </summary>
		public void Clear() {
			// Calls Clear on every pooled mesh object.
			foreach(var vo in mObjList) {
				vo.meshSprite.Clear();
			}
		}

		/// <summary>
		/// XeMeshSpritObject情報作成
		/// </summary>
		private ObjectInfo CreateSpriteObject() {
			// Each new object goes under the shared root and gets the current layer.
			var oi = new ObjectInfo(meshSpritePrefab);
			oi.meshSprite.transform.parent = mObjectRoot.transform;
			oi.meshSprite.gameObject.layer = mLayerNumber;
			mObjList.Add(oi);
			return oi;
		}

		/// <summary>
		/// XeMeshSpritManagerに渡されたスプライトを、XeMeshSpriteObjectの一つにセットする
		/// </summary>
		/// <param name="oi">XeMeshSpriteObject情報</param>
		/// <param name="spr">スプライト</param>
		private void EnqueueSprite(ObjectInfo oi, XeSprite spr) {
			// Storing the key lets later sprites with the same texture, type and queue match this
			// object.
			oi.texture = spr.texture;
			oi.renderType = spr.renderType;
			oi.renderQueue = spr.renderQueue;
			// Also brings objects created before a layer change onto the current layer.
			oi.meshSprite.gameObject.layer = mLayerNumber;
			oi.meshSprite.AddSprite(spr);
		}

		/// <summary>
		/// スプライトを登録する
		/// isNewGroup == true の場合は、登録されたスプライトのっ比較を行わずに、新規XeMeshSpriteObjectを作成して使用
		/// </summary>
		/// <param name="spr">スプライト</param>
		/// <param name="isNewGroup">true の場合、新規XeMeshSpriteObjectを作成、使用</param>
		public void AddSprite(XeSprite spr, bool isNewGroup) {
			if(true == isNewGroup) {
				AddSpriteNewGroup(spr);
				return;
			}
			AddSprite(spr);
		}

		/// <summary>
		/// Always creates a new pooled object, which stays in the pool afterwards.
		/// </summary>
		public void AddSpriteNewGroup(XeSprite spr) {
			// 新規XeMeshに
			var oi = CreateSpriteObject();
			oi.meshSprite.SetRenderType(spr.renderType);
			oi.meshSprite.SetTexture(spr.texture);
			oi.meshSprite.SetRenderQueue(spr.renderQueue);
			EnqueueSprite(oi, spr);
		}

		public void AddSprite(XeSprite spr) {
			// テクスチャ、描画設定を照合、比較して適応
			foreach(var oi in mObjList) {
				if(oi.Equals(spr) == true) {
					EnqueueSprite(oi, spr);
					return;
				}
			}

			// 未サ使用のXeMeshSpriteObjectを使いまわす
			foreach(var oi in mObjList) {
				if(oi.texture == null) {
					// テクスチャ設定
					oi.meshSprite.SetRenderType(spr.renderType);
					oi.meshSprite.SetTexture(spr.texture);
					oi.meshSprite.SetRenderQueue(spr.renderQueue);
					// スプライトを追加
					EnqueueSprite(oi, spr);
					return;
				} else {
					continue;
				}
			}

			// 新規XeMeshSpriteObject作成
			AddSpriteNewGroup(spr);
		}

		public void SetGameObjectLayerNumber(int layerNumber) {
			// Shows only that one layer; for example, layer 5 gives mask 32.
			mCamera.cullingMask = 1 << layerNumber;
			mLayerNumber = layerNumber;
		}
	} // class XeMeshSpriteManager
} // namespace LanbeTix.Gfx
