// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): a mixer holds its groups (made by a
// host with Create, by path such as "Master/BGM") and the values of its exposed parameters, which SetFloat keeps
// and GetFloat gives back. Nothing is mixed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	/// <summary>A mixer: groups and exposed parameters.</summary>
	public class AudioMixer : Object
	{
		readonly List<AudioMixerGroup> m_groups = new List<AudioMixerGroup>();
		readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

		internal AudioMixer()
		{
		}

		/// <summary>Host: a mixer with groups at the given paths ("Master", "Master/BGM" ...); each group takes the last name of its path.</summary>
		public static AudioMixer Create(string name, params string[] groupPaths)
		{
			AudioMixer mixer = new AudioMixer();
			mixer.name = name;
			foreach (string path in groupPaths)
			{
				AudioMixerGroup group = new AudioMixerGroup(mixer, path);
				mixer.m_groups.Add(group);
			}
			return mixer;
		}

		/// <summary>The groups whose path contains subPath (all of them for an empty one).</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup group in m_groups)
			{
				if (string.IsNullOrEmpty(subPath) || group.m_path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					found.Add(group);
				}
			}
			return found.ToArray();
		}

		/// <summary>Sets an exposed parameter (e.g. a group's volume in dB).</summary>
		public bool SetFloat(string name, float value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			m_values[name] = value;
			return true;
		}

		/// <summary>The value last set for an exposed parameter; false (and 0) if it was never set.</summary>
		public bool GetFloat(string name, out float value)
		{
			if (name != null && m_values.TryGetValue(name, out value))
			{
				return true;
			}
			value = 0f;
			return false;
		}
	}

	/// <summary>A group of a mixer that sources play into.</summary>
	public class AudioMixerGroup : Object
	{
		readonly AudioMixer m_mixer;
		internal readonly string m_path;

		internal AudioMixerGroup(AudioMixer mixer, string path)
		{
			m_mixer = mixer;
			m_path = path;
			int slash = path.LastIndexOf('/');
			name = slash >= 0 ? path.Substring(slash + 1) : path;
		}

		public AudioMixer audioMixer
		{
			get { return m_mixer; }
		}
	}
}
