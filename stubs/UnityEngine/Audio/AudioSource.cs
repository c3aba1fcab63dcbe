// Stand-in for UnityEngine.AudioClip, AudioBehaviour and AudioSource (Unity engine): nothing is heard, but a
// source keeps its settings and plays by the clock (Engine.onFrame, real time times pitch): isPlaying stays true
// after Play until the clip's length has run out (for ever if it loops), and one-shots likewise.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	/// <summary>A sound: here its name and length (samples / frequency).</summary>
	public sealed class AudioClip : Object
	{
		int m_samples;
		int m_channels = 1;
		int m_frequency = 44100;

		AudioClip()
		{
		}

		/// <summary>A clip of lengthSamples samples per channel at frequency Hz.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples < 0 || channels <= 0 || frequency <= 0)
			{
				throw new ArgumentException("Invalid clip: lengthSamples must be >= 0, channels and frequency > 0.");
			}
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_samples = lengthSamples;
			clip.m_channels = channels;
			clip.m_frequency = frequency;
			return clip;
		}

		/// <summary>Length in seconds.</summary>
		public float length
		{
			get { return (float)m_samples / m_frequency; }
		}
	}

	/// <summary>Base of the audio components.</summary>
	public class AudioBehaviour : Behaviour
	{
	}

	/// <summary>Plays a clip (silently) and keeps its play state and settings.</summary>
	public sealed class AudioSource : AudioBehaviour
	{
		static readonly HashSet<AudioSource> s_playing = new HashSet<AudioSource>();

		bool m_playing;
		bool m_paused;
		float m_time;
		float m_volume = 1f;
		List<float> m_oneShots = new List<float>();

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float pitch { get; set; } = 1f;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		/// <summary>Volume from 0 to 1.</summary>
		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		/// <summary>True while the clip (or a one-shot) is playing and not paused.</summary>
		public bool isPlaying
		{
			get { return !m_paused && (m_playing || m_oneShots.Count > 0); }
		}

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get { return m_time; }
			set { m_time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_playing = false;
			m_paused = false;
			m_time = 0f;
			m_oneShots = new List<float>();
		}

		/// <summary>Plays the clip from the start (a source without a clip plays nothing).</summary>
		public void Play()
		{
			m_paused = false;
			m_time = 0f;
			if (clip == null || !isActiveAndEnabled)
			{
				m_playing = false;
				return;
			}
			m_playing = true;
			Track();
		}

		/// <summary>Plays a clip once over whatever plays, without changing clip.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !isActiveAndEnabled)
			{
				return;
			}
			m_oneShots.Add(clip.length);
			Track();
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>Stops the clip and the one-shots and rewinds.</summary>
		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_time = 0f;
			m_oneShots.Clear();
		}

		public void Pause()
		{
			if (m_playing || m_oneShots.Count > 0)
			{
				m_paused = true;
			}
		}

		public void UnPause()
		{
			m_paused = false;
		}

		void Track()
		{
			Engine.onFrame -= Step;
			Engine.onFrame += Step;
			s_playing.Add(this);
		}

		/// <summary>Runs the clip and the one-shots on by dt seconds of real time.</summary>
		void Advance(float dt)
		{
			if (m_paused)
			{
				return;
			}
			float step = dt * Mathf.Abs(pitch);
			if (m_playing)
			{
				float length = clip != null ? clip.length : 0f;
				m_time += step;
				if (m_time >= length)
				{
					if (loop && length > 0f)
					{
						m_time %= length;
					}
					else
					{
						m_playing = false;
						m_time = 0f;
					}
				}
			}
			for (int i = m_oneShots.Count - 1; i >= 0; i--)
			{
				m_oneShots[i] -= step;
				if (m_oneShots[i] <= 0f)
				{
					m_oneShots.RemoveAt(i);
				}
			}
		}

		static void Step(float deltaTime)
		{
			foreach (AudioSource source in new List<AudioSource>(s_playing))
			{
				if (source == null || !(source.m_playing || source.m_oneShots.Count > 0))
				{
					s_playing.Remove(source);
					continue;
				}
				if (!source.isActiveAndEnabled)
				{
					// A disabled source (or one on an inactive object) stops, as in Unity.
					source.Stop();
					s_playing.Remove(source);
					continue;
				}
				source.Advance(Time.unscaledDeltaTime);
			}
		}
	}
}
