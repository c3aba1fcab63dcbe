// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader (Unity engine): shader properties kept by
// property id (Shader.PropertyToID gives each name one id, as Unity does); a host makes materials with
// new Material(Shader.Find(name)). Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader: a name, and the table that gives each property name its id.</summary>
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		Shader()
		{
		}

		/// <summary>The shader of that name (one object per name; there is no shader code here).</summary>
		public static Shader Find(string name)
		{
			lock (s_shaders)
			{
				Shader shader;
				if (!s_shaders.TryGetValue(name, out shader) || shader == null)
				{
					shader = new Shader();
					shader.name = name;
					s_shaders[name] = shader;
				}
				return shader;
			}
		}

		/// <summary>The id of a property name; the same name always gives the same id.</summary>
		public static int PropertyToID(string name)
		{
			lock (s_ids)
			{
				int id;
				if (!s_ids.TryGetValue(name, out id))
				{
					id = s_ids.Count + 1;
					s_ids.Add(name, id);
				}
				return id;
			}
		}
	}

	/// <summary>Named shader values (floats, vectors and colors, textures) kept by property id.</summary>
	internal sealed class ShaderProperties
	{
		internal readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
		internal readonly Dictionary<int, Vector4> m_vectors = new Dictionary<int, Vector4>();
		internal readonly Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();

		internal void CopyFrom(ShaderProperties other)
		{
			foreach (KeyValuePair<int, float> p in other.m_floats)
			{
				m_floats[p.Key] = p.Value;
			}
			foreach (KeyValuePair<int, Vector4> p in other.m_vectors)
			{
				m_vectors[p.Key] = p.Value;
			}
			foreach (KeyValuePair<int, Texture> p in other.m_textures)
			{
				m_textures[p.Key] = p.Value;
			}
		}

		internal void Clear()
		{
			m_floats.Clear();
			m_vectors.Clear();
			m_textures.Clear();
		}

		internal bool isEmpty
		{
			get { return m_floats.Count == 0 && m_vectors.Count == 0 && m_textures.Count == 0; }
		}

		internal float GetFloat(int id)
		{
			float v;
			return m_floats.TryGetValue(id, out v) ? v : 0f;
		}

		internal Vector4 GetVector(int id, Vector4 fallback)
		{
			Vector4 v;
			return m_vectors.TryGetValue(id, out v) ? v : fallback;
		}

		internal Texture GetTexture(int id)
		{
			Texture t;
			return m_textures.TryGetValue(id, out t) ? t : null;
		}
	}

	/// <summary>A material: its shader values, render queue and the main texture's offset and scale.</summary>
	public class Material : Object
	{
		static readonly int s_color = Shader.PropertyToID("_Color");
		static readonly int s_mainTex = Shader.PropertyToID("_MainTex");
		static readonly int s_mainTexST = Shader.PropertyToID("_MainTex_ST");

		ShaderProperties m_values = new ShaderProperties();
		Material m_valuesOwner;

		/// <summary>A material of the shader, with no values set.</summary>
		public Material(Shader shader)
		{
			m_valuesOwner = this;
			this.shader = shader;
		}

		/// <summary>A copy of another material with all its values.</summary>
		public Material(Material source)
		{
			m_valuesOwner = this;
			name = source.name;
			shader = source.shader;
			m_values.CopyFrom(source.m_props);
			renderQueue = source.renderQueue;
		}

		internal Material()
		{
			m_valuesOwner = this;
		}

		/// <summary>This material's values; a copy made by Instantiate takes its own on first use.</summary>
		ShaderProperties m_props
		{
			get
			{
				if (!ReferenceEquals(m_valuesOwner, this))
				{
					ShaderProperties own = new ShaderProperties();
					own.CopyFrom(m_values);
					m_values = own;
					m_valuesOwner = this;
				}
				return m_values;
			}
		}

		public Shader shader { get; set; }

		/// <summary>The draw order (2000: opaque geometry).</summary>
		public int renderQueue { get; set; } = 2000;

		/// <summary>The "_Color" property (white if not set).</summary>
		public Color color
		{
			get { return GetColor(s_color); }
			set { SetColor(s_color, value); }
		}

		/// <summary>The "_MainTex" property.</summary>
		public Texture mainTexture
		{
			get { return m_props.GetTexture(s_mainTex); }
			set { m_props.m_textures[s_mainTex] = value; }
		}

		/// <summary>The offset of "_MainTex" (the zw of "_MainTex_ST").</summary>
		public Vector2 mainTextureOffset
		{
			get
			{
				Vector4 st = m_props.GetVector(s_mainTexST, new Vector4(1f, 1f, 0f, 0f));
				return new Vector2(st.z, st.w);
			}
			set
			{
				Vector4 st = m_props.GetVector(s_mainTexST, new Vector4(1f, 1f, 0f, 0f));
				m_props.m_vectors[s_mainTexST] = new Vector4(st.x, st.y, value.x, value.y);
			}
		}

		/// <summary>The scale of "_MainTex" (the xy of "_MainTex_ST").</summary>
		public Vector2 mainTextureScale
		{
			get
			{
				Vector4 st = m_props.GetVector(s_mainTexST, new Vector4(1f, 1f, 0f, 0f));
				return new Vector2(st.x, st.y);
			}
			set
			{
				Vector4 st = m_props.GetVector(s_mainTexST, new Vector4(1f, 1f, 0f, 0f));
				m_props.m_vectors[s_mainTexST] = new Vector4(value.x, value.y, st.z, st.w);
			}
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			m_props.m_floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return m_props.GetFloat(nameID);
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			m_props.m_vectors[nameID] = new Vector4(value.r, value.g, value.b, value.a);
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			Vector4 v = m_props.GetVector(nameID, new Vector4(1f, 1f, 1f, 1f));
			return new Color(v.x, v.y, v.z, v.w);
		}
	}

	/// <summary>Values that a renderer uses over those of its materials.</summary>
	public sealed class MaterialPropertyBlock
	{
		readonly ShaderProperties m_props = new ShaderProperties();

		public bool isEmpty
		{
			get { return m_props.isEmpty; }
		}

		public void Clear()
		{
			m_props.Clear();
		}

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			m_props.CopyFrom(other.m_props);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			m_props.m_floats[nameID] = value;
		}

		public float GetFloat(int nameID)
		{
			return m_props.GetFloat(nameID);
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			m_props.m_vectors[nameID] = value;
		}

		public Vector4 GetVector(int nameID)
		{
			return m_props.GetVector(nameID, Vector4.zero);
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			m_props.m_vectors[nameID] = new Vector4(value.r, value.g, value.b, value.a);
		}

		public Color GetColor(int nameID)
		{
			Vector4 v = m_props.GetVector(nameID, Vector4.zero);
			return new Color(v.x, v.y, v.z, v.w);
		}
	}
}
