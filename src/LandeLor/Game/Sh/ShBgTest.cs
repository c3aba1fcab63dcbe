/*
 * Test behaviour for a scrolling background. While enabled, it moves each listed object along
 * local z at m_speed and wraps it back 24 units after it reaches z 1. UI callbacks toggle the mesh
 * root, set the speed, and cycle an index that applies one texture to every object's mesh
 * renderers.
 */
namespace LandeLor.Game.Sh
{
	public class ShBgTest : UnityEngine.MonoBehaviour
	{
		public UnityEngine.Texture[] m_texlist;
		public UnityEngine.GameObject[] m_objlist;
		public float m_speed;
		public bool m_enabled;

		public UnityEngine.GameObject m_meshroot;
		public UnityEngine.UI.Text m_text;

		int mIndex;

		// Use this for initialization
		void Start()
		{
			m_meshroot.SetActive(m_enabled);
		}

		// Update is called once per frame
		void Update()
		{
			if ( ! m_enabled)
			{
				return;
			}
			for ( int i = 0 ; i < m_objlist.Length ; i++ )
			{
				UnityEngine.Transform t = m_objlist[i].transform;
				UnityEngine.Vector3 vec = t.localPosition;
				vec.z += m_speed * ShTimeBehaviour.deltaTime;
				// For example, z 1.1 becomes -22.9.
				if ( vec.z >= 1f)
				{
					vec.z -= 24f;
				}
				t.localPosition = vec;
			}
		}

		public void OnValueChanged_Enable(UnityEngine.UI.Toggle toggle)
		{
			m_enabled = toggle.isOn;
			m_meshroot.SetActive(m_enabled);
			m_text.text = string.Format("{0}/{1}", mIndex, m_texlist.Length);
		}

		public void OnValueChanged(UnityEngine.UI.Slider slider)
		{
			m_speed = slider.value;
		}

		public void AddIndex(int delta)
		{
			mIndex += delta;
			// Wraps at both ends: stepping below 0 jumps to the last index, and reaching the
			// length jumps to 0, not the remainder.
			if ( 0 > mIndex)
			{
				mIndex = m_texlist.Length - 1;
			}
			else if (mIndex >= m_texlist.Length)
			{
				mIndex = 0;
			}
			m_text.text = string.Format("{0}/{1}", mIndex, m_texlist.Length);
			SetTexture(mIndex);
		}

		public void SetTexture(int index)
		{
			for ( int i = 0 ; i < m_objlist.Length ; i++ )
			{
				// Looks only at renderers on each object itself, not its children; material gives
				// each renderer its own instance.
				UnityEngine.MeshRenderer[] renders = m_objlist[i].GetComponents<UnityEngine.MeshRenderer>();
				foreach ( UnityEngine.MeshRenderer render in renders )
				{
					render.material.mainTexture = m_texlist[index];
				}
			}
		}
	}
}
