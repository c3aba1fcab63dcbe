/*
 * Emits something repeatedly on a timer until a set count is reached or a stop condition holds,
 * with one subclass for a whole wave group and one for single enemies. The generator calls Update
 * each frame; it returns true when the emitter is finished and can be dropped from the linked list
 * it sits in through node. Subclasses supply what an emission does and the group-based skip and
 * stop tests, which ask the generator whether a referenced group still exists.
 */
using System.Collections.Generic;

namespace LandeLor.Game.Sh
{
	// 発生器.
	public abstract class ShMissionEmitter
	{
		public LinkedListNode<ShMissionEmitter> node { get; set; }
		public int totalCount { get; private set; }
		public int emittedCount { get; private set; }
		public ShDemoTimer timer { get; private set; }
		protected ShMissionEventGenerator generator { get; private set; }
		private bool mSkipped;

		/// <summary>
		/// Parameter time_ is the interval before each emission, and total_ is the emission count,
		/// with a negative value meaning unlimited.
		/// </summary>
		public ShMissionEmitter(ShMissionEventGenerator gene, float time_, int total_ = 1)
		{
			generator = gene;
			timer = new ShDemoTimer(time_);
			totalCount = total_;
			mSkipped = false;
		}

		public virtual void Begin()
		{
			timer.Begin(timer.targetTime);
			emittedCount = 0;
			mSkipped = false;
		}

		public void Pause(bool paused)
		{
			timer.Pause(paused);
		}

		// 更新.
		public virtual bool Update()
		{
			// A stop condition ends the emitter at once, even with emissions left.
			if (IsStop())
			{
				return true;
			}
			// Skipping happens once at most: the timer is cut to 0.5 seconds so the next emission
			// comes soon, rather than emitting on the spot.
			if (!mSkipped && IsSkip())
			{
				mSkipped = true;
				timer.Begin(0.5f);
			}

			// A timer marked infinite never elapses on its own, so such an emitter waits until
			// stopped.
			if (!timer.isInfinity && timer.IsElapsed())
			{
				return Emit();
			}
			return false;
		}

		// 終了判定.
		// 終了していたらtrueを返す.
		public bool Emit()
		{
			// With a negative total it emits on every interval and never reports finished.
			if (0 > totalCount)
			{
				EmitInner();
			}
			else
			{
				if (emittedCount < totalCount)
				{
					EmitInner();
					++emittedCount;
				}
				// With a total of 3, the third call emits and returns true without restarting the
				// timer.
				if (emittedCount >= totalCount)
				{
					return true;
				}
			}
			timer.Begin(timer.targetTime);
			return false;
		}

		protected abstract void EmitInner();
		protected abstract bool IsSkip();
		protected abstract bool IsStop();
	}

	// リスト中のグループそのもの.
	public class ShMissionEmitterGroup : ShMissionEmitter
	{
		/// <summary>
		/// A group always emits exactly once, after its group time.
		/// </summary>
		public ShMissionEmitterGroup(ShMissionEventGenerator gene, ShMissionWaveGroupData data) : base(gene, data.groupTime, 1)
		{
			groupData = data;
		}

		public ShMissionWaveGroupData groupData { get; private set; }

		protected override void EmitInner()
		{
			groupData.EmissionCallback();
		}

		/// <summary>
		/// Skips the wait once the group named by startGroupId no longer exists; a negative id
		/// disables this.
		/// </summary>
		protected override bool IsSkip()
		{
			if (0 > groupData.startGroupId)
			{
				return false;
			}
			bool ret = generator.IsExsitingTargetGroupSomething(groupData.startGroupId);
			if (ret)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Stops when the group named by stopGroupId no longer exists; a negative id disables this.
		/// </summary>
		protected override bool IsStop()
		{
			if (0 > groupData.stopGroupId)
			{
				return false;
			}
			bool ret = generator.IsExsitingTargetGroupSomething(groupData.stopGroupId);
			if (ret)
			{
				return false;
			}
			return true;
		}

		public override string ToString()
		{
			// Shows the group id and timer progress as a two-decimal rate, or dashes when the
			// target time is negative.
			string str = "gid[" + groupData.id + "] time[";
			if (0f <= timer.targetTime)
			{
				str += timer.ElapsedRate01().ToString("F2") + "]";
			}
			else
			{
				str += "--]";
			}
			return str;
		}
	}

	// リスト中のグループに所属する敵.
	public class ShMissionEmitterPersonal : ShMissionEmitter
	{
		/// <summary>
		/// An enemy emitter waits data.next between spawns and spawns data.count times.
		/// </summary>
		public ShMissionEmitterPersonal(ShMissionEventGenerator gene, ShMissionWaveEnemyData data) : base(gene, data.next, data.count)
		{
			enemyData = data;
		}

		public ShMissionWaveEnemyData enemyData { get; private set; }

		protected override void EmitInner()
		{
			enemyData.EmissionCallback();
		}

		protected override bool IsSkip()
		{
			return false;
		}

		protected override bool IsStop()
		{
			if (0 > enemyData.stopGroupId)
			{
				return false;
			}
			bool ret = generator.IsExsitingTargetGroupSomething(enemyData.stopGroupId);
			if (ret)
			{
				return false;
			}
			return true;
		}
	}
}
