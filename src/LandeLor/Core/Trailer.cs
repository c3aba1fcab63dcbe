/*
 * Draws a fading ribbon behind the object: each frame, while enableUpdate is set, Update records
 * the world positions of two side points at the head of a linked list, drops the oldest point once
 * it is older than length seconds, and rebuilds the mesh. MakeMesh converts the recorded world
 * points back into the object's local space, so the ribbon stays where it was left as the object
 * moves, and fades the alpha over the last part of each point's life. Each rebuild writes into the
 * other mesh of a DoubleBufferMesh.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix.Gfx;

namespace LandeLor.Core
{
	[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
	public class Trailer : MonoBehaviour
	{
		public bool enableUpdate { get; set; }
		public float updateTime			= 1.0f / 30.0f;
		/// <summary>
		/// Lifetime in seconds of a recorded point, measured against Time.time.
		/// </summary>
		public float length				= 2.0f;
		public Vector3 leftOffset		= Vector3.left;
		public Vector3 rightOffset		= Vector3.right;
		/// <summary>
		/// Fraction of length before fading starts; length 2 and rate 0.5 start the fade when a
		/// point is 1 s old.
		/// </summary>
		public float decayStartingRate	= 0.5f;
		public float scale				= 1.0f;

		public Vector3 forward;
		
		private LinkedList<VertexInfo> mVertexList;
		private DoubleBufferMesh mMeshes;
		private MeshFilter mMeshFilter;
		private float mDecayStartingTime;
		
		void Awake()
		{
			mMeshes			= new DoubleBufferMesh();
			mVertexList		= new LinkedList<VertexInfo>();
			mMeshFilter		= GetComponent<MeshFilter>();

			ResetTrailer();
		}

		void Update()
		{
			mDecayStartingTime		= length * decayStartingRate;

			// At most one point is removed per frame, and at least one is always kept.
			RemoveOldVertex();
			if (enableUpdate)
			{
				Vector3 left, right;
				Color color = Color.white;

				left		= transform.rotation * (leftOffset * scale);
				right		= transform.rotation * (rightOffset * scale);
				left		+= transform.position;
				right		+= transform.position;
				VertexInfo vertexInfo = new VertexInfo(left, right, color, Time.time);
				mVertexList.AddFirst(vertexInfo);
			}
			
			MakeMesh();
		}


		void OnDestroy()
		{
			if (mMeshes != null)
			{
				mMeshes.Destroy();
				mMeshes = null;
			}
		}

		private void RemoveOldVertex()
		{
			if (mVertexList.Count <= 1)
			{
				return;
			}

			VertexInfo last				= mVertexList.Last.Value;
			float deleteTime			= Time.time - length;
			if( last.time <= deleteTime )
			{
				mVertexList.RemoveLast();
			}
		}

		private void MakeMesh()
		{
			if (mVertexList.Count <= 1)
			{
				return;
			}

			mMeshes.Swap();
			Mesh mesh						= mMeshes.GetActiveMesh();
			List<Vector3> vcList			= new List<Vector3>();
			List<Vector2> uvList			= new List<Vector2>();
			List<Color> colList				= new List<Color>();
			List<int> indexList				= new List<int>();

			// alphaは消え始める長さからの割合で算出により事前計算しておく
			float alphaRate				= 1.0f / (length - mDecayStartingTime);
			
			// 揺れに影響されないよう回転を考慮して逆行列にしておく
			Quaternion rotation			= transform.rotation;
			// Undoing position, rotation and lossyScale here means that when the renderer applies
			// the object's transform again, each vertex lands back on its recorded world position.
			Quaternion inversedRate		= Quaternion.Inverse(rotation);
			Vector3 scale				= transform.lossyScale;
			scale.x						= 1.0f / scale.x;
			scale.y						= 1.0f / scale.y;
			scale.z						= 1.0f / scale.z;
			
			// UVは固定なのでここで作ってしまう
			Vector2 uv0					= new Vector2( 0.0f, 0.0f );
			Vector2 uv1					= new Vector2( 1.0f, 0.0f );
			foreach( VertexInfo v in mVertexList )
			{
				float remainTime			= Time.time - v.time;
				float timeRate				= remainTime / this.length;
				float alpha					= 1.0f;
				if (remainTime >= mDecayStartingTime)
				{
					remainTime			-= mDecayStartingTime;
					alpha				= 1.0f - remainTime * alphaRate;
				}

				Vector3 l						= v.left - transform.position;
				l								= inversedRate * l;
				l.Scale( scale );
				vcList.Add(l);
				Vector3 r						= v.right - transform.position;
				r								= inversedRate * r;
				r.Scale( scale );
				vcList.Add(r);
				// V runs from near 0 at the newest point to 1 at a point length seconds old; U is
				// 0 on the left edge and 1 on the right.
				uv0.y							= timeRate;
				uv1.y							= timeRate;
				uvList.Add( uv0 );
				uvList.Add( uv1 );

				Color col						= Color.white;
				col.a							= alpha;
				colList.Add( col );
				colList.Add( col );
			}

			int vertexCount				= 0;
			// n recorded points give 2n vertices and n-1 quads of two triangles; for 3 points the
			// indices are (0,1,2),(2,1,3),(2,3,4),(4,3,5).
			int meshVertexCount			= vcList.Count/2 - 1;
			for( int i0=0; i0<meshVertexCount; i0++ )
			{
				indexList.Add(vertexCount + 0);
				indexList.Add(vertexCount + 1);
				indexList.Add(vertexCount + 2);
				indexList.Add(vertexCount + 2);
				indexList.Add(vertexCount + 1);
				indexList.Add(vertexCount + 3);
				vertexCount						+= 2;
			}

			mesh.vertices							= vcList.ToArray();
			mesh.uv									= uvList.ToArray();
			mesh.colors								= colList.ToArray();
			mesh.triangles							= indexList.ToArray();
			mMeshFilter.mesh						= mesh;
		}
		
		/// <summary>
		/// Clears the recorded points and turns recording back on.
		/// </summary>
		public void ResetTrailer()
		{
			mVertexList.Clear();
			enableUpdate							= true;
		}
		
		private class VertexInfo
		{
			public VertexInfo(Vector3 left_, Vector3 right_, Color color_, float time_)
			{
				left							= left_;
				right							= right_;
				color							= color_;
				time							= time_;
			}
			
			public Vector3 left { get; set; }
			public Vector3 right { get; set; }
			public Color color { get; set; }
			public float time { get; set; }
		}
	}
}
