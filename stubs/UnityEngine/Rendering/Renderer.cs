// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, ParticleSystemRenderer and
// UnityEngine.Rendering.ShadowCastingMode / ReflectionProbeUsage (Unity engine): renderers that draw nothing but
// keep their materials (per-renderer copies made on first use of .material, as Unity does), property block,
// flags and world bounds.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	/// <summary>How a renderer casts shadows.</summary>
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3,
	}

	/// <summary>How a renderer uses reflection probes.</summary>
	public enum ReflectionProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		BlendProbesAndSkybox = 2,
		Simple = 3,
	}
}

namespace UnityEngine
{
	/// <summary>
	/// Base of the renderers: materials, the property block, enabled and draw flags, and world bounds.
	/// </summary>
	public class Renderer : Component
	{
		Material[] m_sharedMaterials = new Material[0];
		bool m_instanced;
		MaterialPropertyBlock m_block;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
		public bool useLightProbes { get; set; } = true;

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			// A copy shares the original's assets, not its per-renderer material copies.
			m_sharedMaterials = (Material[])m_sharedMaterials.Clone();
			m_instanced = false;
			if (m_block != null)
			{
				MaterialPropertyBlock block = new MaterialPropertyBlock();
				block.CopyFrom(m_block);
				m_block = block;
			}
		}

		/// <summary>The first material, shared with every renderer that uses it.</summary>
		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set
			{
				if (m_sharedMaterials.Length == 0)
				{
					m_sharedMaterials = new Material[1];
				}
				m_sharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set { m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		/// <summary>The first material; on first use each shared material is replaced by this renderer's own copy.</summary>
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_instanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				m_instanced = true;
			}
		}

		void Instance()
		{
			if (m_instanced)
			{
				return;
			}
			m_instanced = true;
			for (int i = 0; i < m_sharedMaterials.Length; i++)
			{
				Material source = m_sharedMaterials[i];
				if (source != null)
				{
					Material copy = new Material(source);
					copy.name = source.name + " (Instance)";
					m_sharedMaterials[i] = copy;
				}
			}
		}

		/// <summary>Keeps a copy of the block's values (null clears them).</summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null || properties.isEmpty)
			{
				m_block = null;
				return;
			}
			m_block = new MaterialPropertyBlock();
			m_block.CopyFrom(properties);
		}

		/// <summary>Fills the block with the values last set by SetPropertyBlock.</summary>
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (m_block != null)
			{
				dest.CopyFrom(m_block);
			}
		}

		/// <summary>The mesh drawn, in local space (null: a point at the transform).</summary>
		internal virtual Mesh DrawnMesh
		{
			get { return null; }
		}

		/// <summary>The world-space box around what the renderer draws.</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = DrawnMesh;
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				Vector3 min = local.min;
				Vector3 max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}
	}

	/// <summary>Draws the mesh of the MeshFilter beside it.</summary>
	public class MeshRenderer : Renderer
	{
		internal override Mesh DrawnMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}
	}

	/// <summary>Draws a skinned mesh.</summary>
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public bool updateWhenOffscreen { get; set; }

		internal override Mesh DrawnMesh
		{
			get { return sharedMesh; }
		}
	}

	/// <summary>Draws a line through points.</summary>
	public class LineRenderer : Renderer
	{
	}

	/// <summary>Draws the particles of the ParticleSystem beside it.</summary>
	public class ParticleSystemRenderer : Renderer
	{
	}
}
