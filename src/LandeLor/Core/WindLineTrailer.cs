/*
 * Draws a tapering, colour-fading ribbon that trails the object and drifts with a wind velocity,
 * and rebuilds its mesh every frame. Each Update first moves the stored points by the wind and
 * against the object's own movement. It then pushes a fresh point at the local origin onto the
 * list head, every frame or once per span seconds. Next it drops points older than time, and
 * finally it joins the newest-to-oldest points into quads. Points are kept as offsets from the
 * object, so only its translation is compensated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Core
{
    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class WindLineTrailer : MonoBehaviour
    {
        /// <summary>
        /// Lifetime in seconds: points stamped at or before now minus this are removed, so 0
        /// removes each new point in the frame it is added.
        /// </summary>
        public float time;
        /// <summary>
        /// Full width at the newest end; each point extends half of it on either side of its
        /// position along local x.
        /// </summary>
        public float startWidth;
        public float endWidth;
        public Color startColor;
        public Color endColor;
        /// <summary>
        /// Seconds between new points; zero or less adds one every frame.
        /// </summary>
        public float span;
        public Vector3 wind;

        /// <summary>
        /// Vertex.
        /// </summary>
        private class Vertex
        {
            /// <summary>
            /// Gets or sets the position.
            /// </summary>
            /// <value>The position.</value>
            public Vector3 position { get; set; }

            /// <summary>
            /// Gets or sets the p0.
            /// </summary>
            /// <value>The p0.</value>
            public Vector3 p0 { get; set; }

            /// <summary>
            /// Gets or sets the p1.
            /// </summary>
            /// <value>The p1.</value>
            public Vector3 p1 { get; set; }

            /// <summary>
            /// Gets or sets the time.
            /// </summary>
            /// <value>The time.</value>
            public float time { get; set; }
        }

        /// <summary>
        /// The list.
        /// </summary>
        private LinkedList<Vertex> mList;

        /// <summary>
        /// The time.
        /// </summary>
        private float mTime;

        /// <summary>
        /// The now.
        /// </summary>
        private bool mNow;

        /// <summary>
        /// The position of the m previous.
        /// </summary>
        private Vector3 mPrevPosition;

        private DoubleBufferMesh mMesh;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            mList = new LinkedList<Vertex>();
            mTime = 0.0f;
            mPrevPosition = Vector3.zero;
            mMesh = new DoubleBufferMesh();
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        private void Update()
        {
            // Points are moved before the new one is added, so a point made this frame stays
            // exactly at the origin.
            mMesh.Swap();

            UpdatePosition();
            AddNewInfo();
            RemoveOldInfo();

            MakeTriangleStripMesh();
        }

        void OnDestroy()
        {
            if(mMesh != null)
            {
                mMesh.Destroy();
                mMesh = null;
            }
        }

        /// <summary>
        /// Makes the triangle strip mesh.
        /// </summary>
        private void MakeTriangleStripMesh()
        {
            // Fewer than two points leave no quad to build, so the mesh is left untouched.
            if (1 >= mList.Count)
            {
                //	生きてる頂点が足りない
                return;
            }
            MeshFilter mesh_filter = GetComponent<MeshFilter>();

            Mesh mesh = mMesh.GetActiveMesh();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> indices = new List<int>();

            float t = 0.0f;
            // Colour step per pair: with a point added this frame and 4 points, add is 0.2, so
            // colours run from 0 to 0.6 and endColor is not reached.
            float add = 1.0f / (mList.Count + 1);

            // With no point added this frame, a cap pair at the origin joins the ribbon to the
            // object; with 4 points, add becomes 0.25, the cap takes 0 and the last point 1.0.
            if (!mNow)
            {
                //	今
                add = 1.0f / mList.Count;
                Vector3 a = Vector3.right * startWidth * 0.5f;
                Vector3 b = Vector3.left * startWidth * 0.5f;
                vertices.Add(a);
                vertices.Add(b);
                uvs.Add(Vector2.zero);
                uvs.Add(Vector2.zero);
                colors.Add(startColor);
                colors.Add(startColor);
                t += add;
            }

            foreach (Vertex vertex in mList)
            {
                Color c = Color.Lerp(startColor, endColor, t);
                vertices.Add(vertex.p0);
                vertices.Add(vertex.p1);
                uvs.Add(Vector2.zero);
                uvs.Add(Vector2.zero);
                colors.Add(c);
                colors.Add(c);
                t += add;
            }

            int pos = 0;
            // Consecutive edge pairs form one quad each, as two triangles sharing the pos+1/pos+2
            // diagonal; 10 vertices give 4 quads and 24 indices.
            int num = vertices.Count / 2 - 1;
            for (int i = 0; i < num; i++)
            {
                indices.Add(pos + 0);
                indices.Add(pos + 1);
                indices.Add(pos + 2);
                indices.Add(pos + 2);
                indices.Add(pos + 1);
                indices.Add(pos + 3);
                pos += 2;
            }

            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.colors = colors.ToArray();
            mesh.triangles = indices.ToArray();

            mesh_filter.mesh = mesh;
        }

        /// <summary>
        /// Makes the mesh.
        /// </summary>
        private void MakeLineMesh()
        {
            MeshFilter mesh_filter = GetComponent<MeshFilter>();

            Mesh mesh = mMesh.GetActiveMesh();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> indices = new List<int>();

            int index = 0;
            float alpha = 1.0f;
            float add = 1.0f / (mList.Count + 1);
            Color color = Color.white;
            foreach (var vertex in mList)
            {
                color.a = alpha;
                alpha -= add;

                vertices.Add(vertex.position);
                uvs.Add(Vector2.zero);
                colors.Add(color);
                indices.Add(index);
                index++;
            }

            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.colors = colors.ToArray();

            mesh.SetIndices(indices.ToArray(), MeshTopology.LineStrip, 0);
            mesh.RecalculateBounds();
            mesh_filter.mesh = mesh;
        }

        /// <summary>
        /// Updates the position.
        /// </summary>
        private void UpdatePosition()
        {
            // On the first Update this is the full position measured from the origin, but the list
            // is still empty then, so nothing shifts.
            Vector3 move = transform.position - mPrevPosition;
            mPrevPosition = transform.position;

            Vector3 wind_per_frame = this.wind * TimeWrapper.deltaTime;
            // Subtracting the movement holds points still in world space while the object
            // translates.
            wind_per_frame -= move;

            // Half-width lost per point: with startWidth 1, endWidth 0 and 4 points, the
            // half-widths are 0.375, 0.25, 0.125 and 0. An empty list skips the loop, so the
            // quotient goes unused.
            float width = (startWidth - endWidth) / mList.Count;
            width *= 0.5f;
            float offset_width = startWidth * 0.5f;

            foreach (var vertex in mList)
            {
                offset_width -= width;
                vertex.position += wind_per_frame;

                Vector3 offset = Vector3.right * offset_width;
                vertex.p0 = vertex.position + offset;
                vertex.p1 = vertex.position - offset;
            }
        }

        /// <summary>
        /// Removes the old info.
        /// </summary>
        private void RemoveOldInfo()
        {
            float t = TimeWrapper.time - time;
            for (var node = mList.First; node != null;)
            {
                // Next is read before Remove so the walk carries on past a removed node.
                LinkedListNode<Vertex> next = node.Next;

                if (node.Value.time <= t)
                {
                    //	過去の点
                    mList.Remove(node);
                }
                node = next;
            }
        }

        /// <summary>
        /// Adds the new info.
        /// </summary>
        private void AddNewInfo()
        {
            //	新しい情報を追加する
            mNow = false;
            if (0.0f < span)
            {
                //	間の見えない時間がある
                mTime += TimeWrapper.deltaTime;
                // Under span nothing is added and mNow stays false, so the mesh draws its origin
                // cap.
                if(mTime < span)
                {
                    return;
                }
                // Keeping the remainder holds the average at one point per span: with span 0.1 and
                // 0.03 s frames, points come at 0.12 and 0.21 s.
                mTime -= span;
            }

            mNow = true;
            Vertex vertex = new Vertex();
            vertex.position = Vector3.zero;
            vertex.time = TimeWrapper.time;
            vertex.p0 = vertex.position + (Vector3.right * startWidth * 0.5f);
            vertex.p1 = vertex.position + (Vector3.left * startWidth * 0.5f);
            // Newest first, which the colour and taper passes rely on.
            mList.AddFirst(vertex);
        }

    }
}
