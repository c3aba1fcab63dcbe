/*
 * Builds a single mesh of quads from XeSprites, using two data slots. AddSprite appends vertices
 * to the current slot. Update uploads that slot into its Mesh, assigns the Mesh to the MeshFilter,
 * then switches to the other slot and clears it. Materials are per-instance copies of the prefab
 * materials, indexed by XeSpriteRenderType and chosen by SetRenderType. Texture and render queue
 * are set on whichever material is current.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// XeSpriteからメッシュを作成するためのスクリプト
	/// Materialが変更された(=Mesh,Material,Rendererを新しくした)ときに設定する
	/// </summary>
	[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
	public class XeMeshSpriteObject : MonoBehaviour
	{
		/// <summary>
		/// メッシュのバッファを何個用意するか
		/// 予め用意しておくMeshクラスのインスタンスの数はここで決まる
		/// 複数用意しておくのはゲーム中にメッシュの内容を変更するため
		/// MeshFilterはMeshが変更されただけでは再割り当てしないので、必要になります
		/// 1じゃダメ 3以上でも多分無駄
		/// </summary>
		private const int BUFFER_COUNT = 2;

		/// <summary>
		/// 予め用意しておく頂点数
		/// VBが頂点数で確保されているので使い回しを考えるとやはり多めにしておくのがいいと思います
		/// </summary>
		private const int RESERVE_VERTEX_SIZE = (256);

		#region メッシュ情報
		/// <summary>
		/// メッシュ情報一式
		/// </summary>
		private class MeshData {
			private Mesh mMesh;												//!< メッシュ
			private List<Vector3> mVertices;								//!< 頂点情報
			private List<Vector2> mUvs;										//!< UV
			private List<Color> mColors;									//!< 色
			private List<int> mTriangles;									//!< 板ポリの頂点インデックス配列
			/// <summary>
			/// Index of the first vertex of the next quad; it grows by 4 per quad, so the third
			/// quad uses vertices 8 to 11.
			/// </summary>
			private int mTriangleIndex;										//!< 板ポリの頂点インデックス値(ベースとなる値、4の倍数)

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public MeshData() {
				mMesh = new Mesh();
				mVertices = new List<Vector3>(RESERVE_VERTEX_SIZE);
				mUvs = new List<Vector2>(RESERVE_VERTEX_SIZE);
				mColors = new List<Color>(RESERVE_VERTEX_SIZE);
				mTriangles = new List<int>(RESERVE_VERTEX_SIZE);
				mTriangleIndex = 0;
			}

			/// <summary>
			/// プロパティ
			/// </summary>
			public Mesh mesh { get { return mMesh; } }
			public List<Vector3> vertices { get { return mVertices; } }
			public List<Vector2> uvs { get { return mUvs; } }
			public List<Color> colors { get { return mColors; } }
			public List<int> tris { get { return mTriangles; } }
			public int triIndex { get { return mTriangleIndex; } }

			/// <summary>
			/// クリア
			/// </summary>
			public void Clear() {
				// Resetting to 0 makes the next quad's triangles start at vertex 0 again.
				mTriangleIndex = 0;

				mVertices.Clear();
				mUvs.Clear();
				mColors.Clear();
				mTriangles.Clear();
			}

			/// <summary>
			/// 次へ進める
			/// </summary>
			public void Next() {
				mTriangleIndex += 4;
			}
		}

		/// <summary>
		/// メッシュ情報
		/// </summary>
		private MeshData[] mMeshData;
		#endregion
		#region マテリアル
		/// <summary>
		/// Entry i is the template for render type (int)i; SetRenderType indexes the copies the
		/// same way.
		/// </summary>
		[SerializeField]
		private Material[] materialPrefab;

		private Material[] mMaterials;
		#endregion

		#region 表示に必要な情報
		/// <summary>
		/// Either 0 or 1: the slot that AddSprite is currently filling.
		/// </summary>
		private int mBufferId;
		private MeshFilter mMeshFilter;									//!< 本オブジェクトに含まれるメッシュフィルタ
		private MeshRenderer mMeshRenderer;								//!< 本オブジェクトに含まれるメッシュレンダラー
		#endregion

		private XeSpriteRenderType mSpriteRenderType;					//!< 本オブジェクトに設定されている描画設定

		private void Awake () {
			// キャッシュ
			mMeshFilter = GetComponent<MeshFilter>();
			mMeshRenderer = GetComponent<MeshRenderer>();

			// 影はいらないね
			mMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			mMeshRenderer.receiveShadows = false;
			
			// マテリアル生成、描画設定
			CreateMaterial();

			// メッシュ情報生成
			mMeshData = new MeshData[BUFFER_COUNT];
			for(int i=0; i<mMeshData.Length; ++i) {
				mMeshData[i] = new MeshData();
			}

			mBufferId = 0;

			// Overrides the Default set during CreateMaterial, so the next SetRenderType call
			// always assigns a material, even for Default.
			mSpriteRenderType = XeSpriteRenderType.Unknown;
		}

		/// <summary>
		/// 現在処理中のメッシュを変更
		/// 一旦後描画情報をクリアして、頂点情報などを設定する
		/// </summary>
		private void Update () {
			// 先に現在処理しているメッシュのデータをクリア
			var md = mMeshData[mBufferId];
			// The mesh is cleared first, so a slot with no triangles uploads an empty mesh rather
			// than last frame's data.
			md.mesh.Clear();

			if(0 < md.tris.Count) {
				md.mesh.vertices = md.vertices.ToArray();
				md.mesh.colors = md.colors.ToArray();
				md.mesh.uv = md.uvs.ToArray();
				md.mesh.triangles = md.tris.ToArray();
				md.mesh.RecalculateBounds();
			}
			
			mMeshFilter.mesh = md.mesh;

			// 使用するメッシュを変更
			mBufferId = 1 - mBufferId;
			mMeshData[mBufferId].Clear();	// 情報クリア
		}

		/// <summary>
		/// 未使用指示で表示させない(クリア)
		/// </summary>
		public void Clear() {
			if(mMeshRenderer.material == null) return;
			var mat = mMeshRenderer.material;
			// If the destroyed material was one of this object's copies, that slot gets a fresh
			// copy; the render type resets to Unknown so the next SetRenderType assigns a material
			// again.
			int idx = mMaterials != null ? System.Array.IndexOf(mMaterials, mat) : -1;
			Destroy(mat);
			if(idx >= 0) mMaterials[idx] = Object.Instantiate(materialPrefab[idx]);
			mSpriteRenderType = XeSpriteRenderType.Unknown;
		}

		/// <summary>
		/// 描画設定を変更
		/// </summary>
		public void SetRenderType(XeSpriteRenderType rt) {
			if(rt != mSpriteRenderType) {
				mSpriteRenderType = rt;
				// (int)rt must be a valid index into mMaterials.
				mMeshRenderer.material = mMaterials[(int)rt];
			}
		}

		/// <summary>
		/// 描画順
		/// </summary>
		public void SetRenderQueue(int renderQueue) {
			// Changes only the current material, so callers set the render type before the queue.
			mMeshRenderer.material.renderQueue = renderQueue;
		}

		/// <summary>
		/// テクスチャ割り当て
		/// </summary>
		public void SetTexture(Texture tex) {
			mMeshRenderer.material.mainTexture = tex;
		}

		/// <summary>
		/// スプライトを追加
		/// </summary>
		public void AddSprite(XeSprite spr) {
			var md = mMeshData[mBufferId];
			#region 行列計算
			// Maps the corners of a unit square through the matrix: translation (_02, _12) plus
			// the columns. With _00 = 100, _11 = 50, translation (10, 20) and the rest 0, p2 is
			// (110, 70).
			var p0 = new Vector3(spr.matrix._02 + spr.matrix._00 * 0 + spr.matrix._01 * 0, spr.matrix._12 + spr.matrix._10 * 0 + spr.matrix._11 * 0, 0);
			var p1 = new Vector3(spr.matrix._02 + spr.matrix._00 * 1 + spr.matrix._01 * 0, spr.matrix._12 + spr.matrix._10 * 1 + spr.matrix._11 * 0, 0);
			var p2 = new Vector3(spr.matrix._02 + spr.matrix._00 * 1 + spr.matrix._01 * 1, spr.matrix._12 + spr.matrix._10 * 1 + spr.matrix._11 * 1, 0);
			var p3 = new Vector3(spr.matrix._02 + spr.matrix._00 * 0 + spr.matrix._01 * 1, spr.matrix._12 + spr.matrix._10 * 0 + spr.matrix._11 * 1, 0);
			#endregion
			#region 画面中心を(0,0,0)に補正
			// Converts y-down pixel coordinates to a centred, y-up space. With a half size of
			// (640, 360), the point (0, 0) becomes (-640, 360).
			p0.x -= SystemManager.BaseScreenHalfSize.x;
			p0.y = SystemManager.BaseScreenHalfSize.y - p0.y;
			p1.x -= SystemManager.BaseScreenHalfSize.x;
			p1.y = SystemManager.BaseScreenHalfSize.y - p1.y;
			p2.x -= SystemManager.BaseScreenHalfSize.x;
			p2.y = SystemManager.BaseScreenHalfSize.y - p2.y;
			p3.x -= SystemManager.BaseScreenHalfSize.x;
			p3.y = SystemManager.BaseScreenHalfSize.y - p3.y;
			#endregion

			// Vertices are stored in the order p0, p1, p3, p2, so the triangles (0,1,2) and
			// (1,3,2) below are (p0,p1,p3) and (p1,p2,p3), which together cover the quad.
			md.vertices.Add(p0);
			md.vertices.Add(p1);
			md.vertices.Add(p3);
			md.vertices.Add(p2);

			var cl = spr.baseColor;
			md.colors.Add(cl);
			md.colors.Add(cl);
			md.colors.Add(cl);
			md.colors.Add(cl);

			var uv = spr.GetUVPos();
			var cursize = spr.GetUVSize();
			var uv0 = uv;
			var uv1 = uv;
			var uv2 = uv;
			var uv3 = uv;
			// With UV origin (u, v) and size (w, h), the vertices get p0 (u, v+h), p1 (u+w, v+h),
			// p3 (u, v) and p2 (u+w, v).
			uv0.y += cursize.y;
			uv1.x += cursize.x;
			uv1.y += cursize.y;
			uv3.x += cursize.x;
			md.uvs.Add(uv0);
			md.uvs.Add(uv1);
			md.uvs.Add(uv2);
			md.uvs.Add(uv3);

			// Offsets by triIndex so the indices refer to this quad's four vertices.
			md.tris.Add(0 + md.triIndex);
			md.tris.Add(1 + md.triIndex);
			md.tris.Add(2 + md.triIndex);
			md.tris.Add(1 + md.triIndex);
			md.tris.Add(3 + md.triIndex);
			md.tris.Add(2 + md.triIndex);
			
			md.Next();
		}

		/// <summary>
		/// プレハブ設定されているマテリアルで複製、描画設定に応じて使い分ける(matsplay参照)
		/// </summary>
		void CreateMaterial () {
			// With no prefabs, mMaterials stays null and no material is assigned here.
			if(materialPrefab.Length == 0) return;

			mMaterials = new Material[materialPrefab.Length];
			for(int i = 0; i < materialPrefab.Length; i++) {
				mMaterials[i] = Object.Instantiate(materialPrefab[i]);
			}
			
			SetRenderType(XeSpriteRenderType.Default);	// 通常描画のマテリアルで初期化
		}

		/// <summary>
		/// メッシュに含まれる頂点数の取得(調査用？)
		/// </summary>
		public int GetVertexCount() {
			// Counts vertices in the slot being filled, 4 per sprite added since the last Update.
			var md = mMeshData[mBufferId];
			return md.vertices.Count;
		}

		/// <summary>
		/// 描画設定を取得
		/// </summary>
		public Material GetMaterial() {
			return mMeshRenderer.material;
		}
	}
}
