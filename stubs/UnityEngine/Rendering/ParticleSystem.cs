// Stand-in for UnityEngine.ParticleSystem and Projector (Unity engine): a particle system keeps its start values
// and its play state as time runs (Engine.onFrame): it emits for `duration` (for ever if it loops) and is still
// playing after emission stops until its last particles have lived `startLifetime`. No particle is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A particle effect's settings and play state.</summary>
	public sealed class ParticleSystem : Component
	{
		static readonly HashSet<ParticleSystem> s_running = new HashSet<ParticleSystem>();

		bool m_playing;
		bool m_emitting;
		bool m_paused;
		float m_time;
		float m_emitEnd;

		/// <summary>Seconds one loop of emission lasts.</summary>
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		/// <summary>Seconds a particle lives.</summary>
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		/// <summary>Start rotation in radians.</summary>
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		/// <summary>How fast the system's time runs.</summary>
		public float playbackSpeed { get; set; } = 1f;

		/// <summary>True while emitting or while particles emitted are still alive (and not paused).</summary>
		public bool isPlaying
		{
			get { return m_playing && !m_paused; }
		}

		public bool isPaused
		{
			get { return m_paused; }
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_playing = false;
			m_emitting = false;
			m_paused = false;
			m_time = 0f;
		}

		/// <summary>Starts (or resumes) emitting, with the particle systems under it.</summary>
		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.PlaySelf();
			}
		}

		/// <summary>Stops emitting; the system plays on until the particles already out have died.</summary>
		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.StopEmitting();
				ps.m_paused = false;
			}
		}

		/// <summary>Freezes the system where it is; Play resumes it.</summary>
		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				if (ps.m_playing)
				{
					ps.m_paused = true;
				}
			}
		}

		/// <summary>Removes the particles out; a system that no longer emits is then stopped.</summary>
		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.m_emitEnd = ps.m_time - ps.startLifetime;
				ps.Advance(0f);
			}
		}

		List<ParticleSystem> Targets(bool withChildren)
		{
			List<ParticleSystem> list = new List<ParticleSystem>();
			list.Add(this);
			if (withChildren && gameObject != null)
			{
				foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true))
				{
					if (!ReferenceEquals(ps, this))
					{
						list.Add(ps);
					}
				}
			}
			return list;
		}

		void PlaySelf()
		{
			if (m_paused)
			{
				m_paused = false;
				return;
			}
			if (!m_playing)
			{
				m_playing = true;
				m_time = 0f;
			}
			m_emitting = true;
			Engine.onFrame -= Step;
			Engine.onFrame += Step;
			s_running.Add(this);
		}

		void StopEmitting()
		{
			if (m_emitting)
			{
				m_emitting = false;
				m_emitEnd = m_time;
			}
			Advance(0f);
		}

		/// <summary>Runs the system's clock by dt seconds (already scaled by playbackSpeed).</summary>
		void Advance(float dt)
		{
			if (!m_playing || m_paused)
			{
				return;
			}
			m_time += dt;
			if (m_emitting && !loop && m_time >= duration)
			{
				m_emitting = false;
				m_emitEnd = duration;
			}
			if (!m_emitting && m_time >= m_emitEnd + startLifetime)
			{
				m_playing = false;
			}
		}

		static void Step(float deltaTime)
		{
			foreach (ParticleSystem ps in new List<ParticleSystem>(s_running))
			{
				if (ps == null || !ps.m_playing)
				{
					s_running.Remove(ps);
					continue;
				}
				if (ps.gameObject.activeInHierarchy)
				{
					ps.Advance(deltaTime * ps.playbackSpeed);
				}
			}
		}
	}

	/// <summary>Projects a material onto what is under it (here: only enabled).</summary>
	public sealed class Projector : Behaviour
	{
	}
}
