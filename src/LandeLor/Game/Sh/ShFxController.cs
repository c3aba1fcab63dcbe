/*
 * Singleton that instantiates effect prefabs under its own transform and keeps them in an active
 * list. Pause, playback speed, display and kill-all are applied through that list. Emit first
 * enforces a minimum interval per prefab from the span table. It can then register the instance
 * with a per-name FxLimiter, whose limit comes from m_limitTable or is 3 when the prefab has no
 * entry. Each Update advances every span timer and drops list entries that were destroyed or
 * report isEnd. Prefab getters index the serialized tables by enum value, so table order must
 * match those enums.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public partial class ShFxController : SingletonBehaviour<ShFxController>
	{
		[SerializeField]
		private ShFxObject[] prefabs;
		
		[SerializeField]
		private ShFxObject[] m_hitCommonFxPrefabTable;
		
		[SerializeField]
		private ShFxObject[] m_invalidHitFxPrefabTable;
		
		[SerializeField]
		private ShFxObject[] m_playerDamagedFxPrefabTable;
		
		/// <summary>
		/// Inspector entry giving the minimum number of seconds between emits of one prefab.
		/// </summary>
		[Serializable]
		struct FxSpanData
		{
			public ShFxObject prefab;
			public float span;
		}
		[SerializeField]
		private FxSpanData[] m_spanDataTable;
		class FxSpan
		{
			public FxSpan( FxSpanData data )
			{
				this.data = data;
				// Starting elapsed at 1 lets the first emit through when span is 1 second or less.
				this.elapsed = 1.0f;
			}

			/// <summary>
			/// Called only on an emit attempt. A refused attempt leaves elapsed running, and an
			/// accepted one restarts it at zero.
			/// </summary>
			public bool Update()
			{
				bool success = (elapsed >= data.span);
				if (success)
				{
					elapsed = 0.0f;
				}
				return success;
			}

			public void Tick()
			{
				elapsed += ShTimeBehaviour.deltaTime_PauseScale;
			}

			public FxSpanData data;

			float elapsed;
		}
		/// <summary>
		/// Keyed by prefab name; Add in MakeSpanInfo throws if two entries share a name.
		/// </summary>
		private Dictionary< string, FxSpan > mSpanDic;

		[Serializable]
		struct FxLimitData
		{
			public ShFxObject prefab;
			public int limit;
			public int type;
		}
		[SerializeField]
		[UnityEngine.Serialization.FormerlySerializedAs("limitTable")]
		private FxLimitData[] m_limitTable;
        private Dictionary< string, FxLimiter > mLimiterDic;

        private LinkedList<ShFxObject> mActiveList = new LinkedList<ShFxObject>();

		private List< FxLimiter > mLimiterList;

		public ShFxObject GetPrefab( FxID fxid )
		{
			// The integer value of fxid indexes prefabs directly.
			return prefabs[ ( int )fxid ];
		}
		
		public ShFxObject GetHitCommonFxPrefab( DamageEfficiency dmgEff )
		{
			return m_hitCommonFxPrefabTable[ ( int )dmgEff ];
		}
		
		public ShFxObject GetInvalidFxPrefab( int index )
		{
			return m_invalidHitFxPrefabTable[ index ];
		}
		
		public ShFxObject GetPlayerDamagedFxPrefab( EnemyBulletEffect ebe )
		{
			// Off gives null; every other value indexes the table directly.
			if ( ebe == EnemyBulletEffect.Off ) {
				return null;
			}
			return m_playerDamagedFxPrefabTable[ ( int )ebe ];
		}

		public float playbackSpeed { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			playbackSpeed = 1f;

			MakeSpanInfo();

			MakeLimitInfo();
		}

		private void MakeLimitInfo()
		{
			mLimiterDic = new Dictionary< string, FxLimiter >();
			for (int i = 0; i < m_limitTable.Length; ++i)
			{
				var data = m_limitTable[i];
                // Keyed by prefab name, which matches the lookup in SetupLimit.
                FxLimiter limiter = new FxLimiter(data.prefab.name, data.limit);
				mLimiterDic.Add(limiter.name, limiter);
			}
		}

		private void MakeSpanInfo()
		{
			mSpanDic = new Dictionary< string, FxSpan >();
			for (int i = 0; i < m_spanDataTable.Length; ++i)
			{
                var info = new FxSpan( m_spanDataTable[i] );
				mSpanDic.Add(info.data.prefab.name, info);
			}
		}

        private void Update()
		{
			foreach (var span in mSpanDic.Values)
			{
				span.Tick();
			}

			var node = mActiveList.First;
			// Caps the walk at 10000 nodes per frame; nodes beyond that are checked on later
			// frames.
			int safeIndex = 0;
			while (node != null)
			{
				// Next is read before Remove, so removing the current node does not break the
				// walk.
				var nextNode = node.Next;

				// Unity's overloaded null check is also true for destroyed objects.
				if (node.Value == null)
				{
					// 自分から消されてたら
					mActiveList.Remove(node);
				}
				else if (node.Value.isEnd)
				{
					// 再生終わったら
					mActiveList.Remove(node);
				}

				node = nextNode;

				// 無限ループ回避
				++safeIndex;
				if (safeIndex > 10000)
				{
					break;
				}
			}
		}

		// Prefab情報の初期化があるので staticではない
		public ShFxObject Emit(ShFxObject prefab, Vector3 position, float zDegree, bool useZdegree, bool isLimit)
		{
			if (null == prefab)
			{
				return null;
			}
			// A refused emit returns null, so callers receive null when the interval has not
			// passed.
			if (!CheckEmitSpan(prefab))
			{
				return null;
			}

			ShFxObject obj = (ShFxObject)Instantiate(prefab);
			obj.transform.localPosition = position;
			// With worldPositionStays false, the value set above becomes the local position under
			// this controller.
			obj.transform.SetParent(transform, false);
			if (useZdegree)
			{
				obj.SetStartRotation(zDegree);
			}
			obj.SetPlaybackSpeed(playbackSpeed);
			// Reset here so that limiter hooks are attached only by SetupLimit.
			obj.onRemoveFromList = null;
			obj.nodeForLimit = null;

			if (isLimit)
			{
                SetupLimit(prefab, obj);
			}

			mActiveList.AddLast(obj);

			return obj;
		}

        private void SetupLimit(ShFxObject prefab, ShFxObject obj)
		{
            FxLimiter limiter;
            if ( !mLimiterDic.ContainsKey(prefab.name) ) {
                // A prefab without a table entry gets a limiter of 3, created on its first limited
                // emit.
                limiter = new FxLimiter( prefab.name, 3 );
                mLimiterDic.Add(prefab.name, limiter);
            }
            else
            {
                limiter = mLimiterDic[ prefab.name];
            }
            obj.onRemoveFromList = limiter.Remove;
            obj.nodeForLimit = limiter.Add(obj);
        }

		public ShFxObject Emit( FxID fxID , Vector3 position , bool isLimit ) {
			if ( fxID == FxID.Off )
			{
				return null;
			}
			ShFxObject prefab = prefabs[ ( int )fxID ];
			return Emit( prefab , position , 0.0f , true , isLimit );
		}

		public ShFxParticleObject EmitParticle( FxID fxID , Vector3 position , float zDegree , bool isLimit ) {
			if ( fxID == FxID.Off )
			{
				return null;
			}
			ShFxObject prefab = prefabs[ ( int )fxID ];
			// The explicit cast throws if the prefab is not a ShFxParticleObject; a null result
			// passes through.
			ShFxParticleObject obj = ( ShFxParticleObject )Emit( prefab , position , zDegree , true , isLimit );
			return obj;
		}
		
		private bool CheckEmitSpan(ShFxObject prefab)
		{
            // A prefab without a span entry can always be emitted.
            if (!mSpanDic.ContainsKey(prefab.name))
			{
				return true;
			}

			var info = mSpanDic[prefab.name];
			if (info.Update())
			{
				return true;
			}
			return false;
		}

		public void KillAll()
		{
			// Objects flagged disableAllKill survive and stay in the list; every other object is
			// killed and removed.
			ForEachAction((obj) =>
			{
				if (null != obj)
				{
					if (obj.disableAllKill)
					{
						return;
					}
					obj.Kill();
				}
			});
			var node = mActiveList.First;
			while (node != null)
			{
				var nextNode = node.Next;
				if (node.Value == null || !node.Value.disableAllKill)
				{
					mActiveList.Remove(node);
				}
				node = nextNode;
			}
		}
		
		public void SetPlaybackSpeed(float speed)
		{
			playbackSpeed = speed;
			ForEachAction((obj) =>
			{
				if (null != obj)
				{
					obj.SetPlaybackSpeed(speed);
				}
			});
		}
		
		public void ForEachAction(Action<ShFxObject> action)
		{
			if (null == action)
			{
				return;
			}
			foreach (var obj in mActiveList)
			{
				if (null != obj)
				{
					action(obj);
				}
			}
		}

		public void Pause(bool paused)
		{
			if ( paused )
			{
				// Emit passes playbackSpeed to new objects, so effects emitted while paused start
				// at speed 0. Unpausing sets the speed to 1, not to any earlier SetPlaybackSpeed
				// value.
				playbackSpeed = 0.0f;
				ForEachAction( ( fx ) =>
				{
					fx.PauseStart();
				});
			}
			else
			{
				playbackSpeed = 1.0f;
				ForEachAction( ( fx ) =>
				{
					fx.PauseEnd();
				});
			}
		}

        public void SetActive(bool actived)
        {
            // Only affects effects already in the list; later emits are not hidden by this call.
            ForEachAction((fx) =>
            {
                fx.SetDisplay(actived);
            });
        }
    }
}
