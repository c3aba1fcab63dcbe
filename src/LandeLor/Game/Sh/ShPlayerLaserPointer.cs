/*
 * Draws a laser line from start to end as a flat ribbon mesh and moves a screen-space touch marker
 * to the end point. Show and Hide swap two update delegates between run and idle methods, and
 * Update calls them each frame. While running, the ribbon material and marker sprite switch when
 * the controllable player's weapon is reloading, and the mesh is rebuilt from the current
 * endpoints.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;

namespace LandeLor.Game.Sh
{
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ShPlayerLaserPointer : MonoBehaviour
{
	//! 射程をどこから始めから終わりまで実線で引くか（分割数）
	const int SEGMENT = 15;
	enum PointerType{
		Normal,
		Reload
	}


	Mesh mMesh;
	/// <summary>
	/// Point to the Run or Idle methods; Show and Hide switch them.
	/// </summary>
	System.Action mUpdatePointer;
	System.Action mUpdateMarker;
	MeshRenderer mMeshRenderer;
	Animator mMarkerAnimator;
	int mMarkerAnimHash_Start;

	[SerializeField] Image m_touchMarker;
	/// <summary>
	/// Index 0 is the normal sprite; index 1 is the reloading sprite.
	/// </summary>
	[SerializeField] Sprite[] m_touchSprites;
	/// <summary>
	/// Indexed by PointerType: Normal first, then Reload.
	/// </summary>
	[SerializeField] Material[] m_pointerMaterials;
	/// <summary>
	/// Ribbon width in world units.
	/// </summary>
	[SerializeField] float m_width = 0.5f;

	public Vector3 start { get; set; }
	//!< 終わり
	public Vector3 end { get; set; }

	//! 初期化
	void Awake()
	{
		// 初期値
		this.start = Vector3.zero;	// ワールド座標
		this.end = Vector3.back * 10f;

		// 頂点数
		// ラインの頂点（＝ラインに沿うための中間点）数
		var len = SEGMENT - 1;
		// ラインの両端座標
		var verCount = (len + 1) * 2;

		// 描く線の大元となるメッシュを生成しておく
		this.mMesh = new Mesh();
		this.mMesh.Clear();
		// Sized once to 30 vertices; RenderPointer overwrites them in place.
		this.mMesh.vertices = new Vector3[verCount];
		this.mMesh.colors = new Color[verCount];

		// UV座標はheightの方が唯一１．０を超えるのでそちらを１．０で正規化する
		var uv = new Vector2[verCount];
		for (var i = 0; i < verCount; i++)
		{
			// Even vertices get u = 0 and odd ones get u = 1; v is the pair index.
			uv[i] = new Vector2(i % 2, i / 2);
		}
		this.mMesh.uv = uv;

		// 三角面を構築するインデックスを用意する
		var triangles = new int[len * 2 * 3];
		var triPos = 0;
		var verPo = 0;
		// Each pass joins pair i to pair i + 1 with two triangles, giving 14 quads and 84 indices
		// in all.
		for (var i = 0; i < len; i++)
		{
			// 三角面１
			triangles[triPos] = verPo;
			triangles[triPos + 1] = verPo + 1;
			triangles[triPos + 2] = verPo + 2;
			triPos += 3;

			// 三角面２
			triangles[triPos] = verPo + 2;
			triangles[triPos + 1] = verPo + 1;
			triangles[triPos + 2] = verPo + 3;
			triPos += 3;
			verPo += 2;
		}
		this.mMesh.triangles = triangles;

		this.mMeshRenderer = GetComponent<MeshRenderer>();
		var filter = GetComponent<MeshFilter>();
		filter.sharedMesh = mMesh;

		mMarkerAnimator = m_touchMarker.GetComponent<Animator>();
		mMarkerAnimHash_Start = Animator.StringToHash("start");
		// Hide sets the idle update delegates and hides the renderer and marker.
		this.Hide();
	}

	void Update()
	{
		this.mUpdatePointer();
		this.mUpdateMarker();
	}

	void UpdateMarker_Idle()
	{
	}

	void UpdateMarker_Run()
	{
		UpdateMarkerSprite();
		UpdateMarkerPosition();
	}

	void UpdateMarkerSprite()
	{
		var control = ShPlayerController.Instance.GetControlablePlayer();
		if(null == control)
		{
			m_touchMarker.sprite = m_touchSprites[0];
			return;
		}
		if(control.weapon.isReloading)
		{
			m_touchMarker.sprite = m_touchSprites[1];
		}else{
			m_touchMarker.sprite = m_touchSprites[0];
		}
	}

	void UpdateMarkerPosition()
	{
		var screenCamera = LanbeTix.SingletonBehaviour<ShCameraManager>.Instance.characterCamara;
		// The marker follows end, projected to screen space by the character camera.
		var uipos = screenCamera.WorldToScreenPoint(end);
		m_touchMarker.transform.position = uipos;
	}

	void UpdatePointerMaterial()
	{
		var control = ShPlayerController.Instance.GetControlablePlayer();
		if(null == control)
		{
			mMeshRenderer.material = m_pointerMaterials[(int)PointerType.Normal];
			return;
		}
		if(control.weapon.isReloading)
		{
			mMeshRenderer.material = m_pointerMaterials[(int)PointerType.Reload];
		}else{
			mMeshRenderer.material = m_pointerMaterials[(int)PointerType.Normal];
		}
	}

	void UpdatePointer_Idle()
	{
	}

	void UpdatePointer_Run()
	{
		UpdatePointerMaterial();
		RenderPointer();
	}

	void RenderPointer()
	{
		var total = this.end - this.start;	// 始点〜終点
		var totalDistance = total.magnitude;
		// Lines of one unit or less leave the previous frame's mesh untouched.
		if(1f >= totalDistance)
			return;
		var straight = total.normalized;	// 単位化、レイヤーの方向を求める

		var back = straight * 1f;			// ライン１セクションの長さ方向のベクトル
		// Side vector in the horizontal plane; the two edges sit half the width on either side of
		// the line.
		var crossXZ = Vector3.Cross(straight, Vector3.up).normalized;
		var upperL = this.start - crossXZ * m_width * 0.5f;
		var upperR = this.start + crossXZ * m_width * 0.5f;
		var vertices = this.mMesh.vertices;
		var colors = this.mMesh.colors;
		var uv = this.mMesh.uv;
		// 始点は完全な透明
		var invisible = new Color(1f, 1f, 1f, 0f);

		vertices[0] = upperL;
		vertices[1] = upperR;
		colors[0] = invisible;
		colors[1] = invisible;
		uv[0] = Vector2.zero;
		uv[1] = Vector2.right;	// 少しでも大きくして歪んで見えないように

		var idx = 2;
		var length = 0f;
		var uvLen = totalDistance;

		// Adds one full-unit pair per step while at least two units remain, leaving room for the
		// fractional step and the one-unit invisible end. Tracing a distance of 3.4: two full
		// steps leave 1.4, the partial step adds 0.4, and the end step reaches 3.4, using 5 pairs.
		while(uvLen >= 2f)
		{
			length ++;
			//前ベクトルを足して・・・
			upperL = upperL + back;
			upperR = upperR + back;
			vertices[idx] = upperL;
			vertices[idx+1] = upperR;
			colors[idx] = Color.white;
			colors[idx+1] = Color.white;
			uv[idx] = new Vector2(0f, length);
			uv[idx+1] = new Vector2(1f, length);

			uvLen--;
			idx += 2;
		}
		// Skipped when the distance is a whole number, since exactly one unit is left.
		if(1f < uvLen)
		{
			var resize = uvLen -1f;
			length += resize;
			uvLen -= resize;

			upperL = upperL + back * resize;
			upperR = upperR + back * resize;

			vertices[idx] = upperL;
			vertices[idx+1] = upperR;
			uv[idx] = new Vector2(0f, length);
			uv[idx+1] = new Vector2(1f, length);
			colors[idx] = Color.white;
			colors[idx+1] = Color.white;

			idx += 2;
		}

		// 終点も透明
		length++;
		// The final step is always one unit long, so the last pair lands on end.
		upperL = upperL + back;
		upperR = upperR + back;

		vertices[idx] = upperL;
		vertices[idx+1] = upperR;
		uv[idx] = new Vector2(0f, length);
		uv[idx+1] = new Vector2(1f, length);
		colors[idx] = invisible;
		colors[idx+1] = invisible;
		idx += 2;

		// 残りの頂点は終点と同じ位置に透明で置いて隠す
		for (; idx < vertices.Length; idx+=2)
		{
			vertices[idx] = upperL;
			vertices[idx+1] = upperR;
			colors[idx] = invisible;
			colors[idx+1] = invisible;
		}

		// Assigning the arrays back is what updates the mesh, because the arrays read from the
		// Mesh properties are copies.
		this.mMesh.vertices = vertices;
		this.mMesh.uv = uv;
		this.mMesh.colors = colors;
	}

	public void Show(Vector3 s, Vector3 e)
	{
		start = s;
		end = e;
		mUpdatePointer = UpdatePointer_Run;
		// Delegates compare by target and method, so this is true only while the marker is idle,
		// that is, on the first Show after Hide. Later calls only move the endpoints.
		if(mUpdateMarker == (System.Action)UpdateMarker_Idle)
		{
			mMeshRenderer.enabled = true;
			m_touchMarker.gameObject.SetActive(true);
			UpdatePointerMaterial();
			UpdateMarkerSprite();
			// Restarts the marker's start animation from time 0.
			mMarkerAnimator.Play(mMarkerAnimHash_Start, 0, 0f);
			mUpdateMarker = UpdateMarker_Run;
		}
	}

	public void Hide()
	{
		// Does nothing when the pointer is already hidden.
		if(!mMeshRenderer.enabled) return;
		mUpdatePointer = UpdatePointer_Idle;
		mUpdateMarker = UpdateMarker_Idle;
		mMeshRenderer.enabled = false;
		m_touchMarker.gameObject.SetActive(false);
	}
}
}
