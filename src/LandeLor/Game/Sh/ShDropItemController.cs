/*
 * Plans reward-item drops for each wave of a sortie and spawns pooled drop objects, including
 * energy drops taken from enemies. Standby builds one WaveDropInfo per wave from the sortie's
 * scheduled groups. DropItem and DropAllRewardItemsInWave then take items from the current wave's
 * plan. Drop allocates from the pool and links the object into mActiveList, and Update unlinks
 * objects whose use flag has gone false. Absorb callbacks either count items for the UI or share
 * energy among living players. Until Standby fills the wave list, CanDrop rejects every reward
 * drop.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	[System.Serializable]
	public class ShDropItemPool : Pool<ShDropItemObject>
	{
	}

	public class ShDropItemController : SingletonBehaviour<ShDropItemController>
	{
		public ShDropItemPool pool;

		/// <summary>
		/// Objects currently out in the field. Each object keeps its own node, so Update can unlink
		/// it without a search.
		/// </summary>
		private LinkedList<ShDropItemObject> mActiveList;
		/// <summary>
		/// Scratch list reused every frame, because the linked list cannot be changed while foreach
		/// enumerates it.
		/// </summary>
		private List<ShDropItemObject> mRemoveList;

		/// <summary>
		/// One entry per wave, indexed by the 1-based wave number minus one.
		/// </summary>
		private List<WaveDropInfo> mWaveDropList;

		/// <summary>
		/// Reward items absorbed since the last Standby; the value is pushed to the UI on each
		/// absorb.
		/// </summary>
		private int mDroppedCount;

		/// <summary>
		/// One planned item and whether it has already been released.
		/// </summary>
		private class OneDropInfo
		{
			public DropItemType itemType;
			public bool dropped;

			public OneDropInfo(DropItemType itype)
			{
				itemType = itype;
			}
		}

		private class WaveDropInfo
		{
			private List<OneDropInfo> mList;
			public WaveDropInfo()
			{
				mList = new List<OneDropInfo>(8);
			}

			public void Add(DropItemType itype)
			{
				mList.Add(new OneDropInfo(itype));
			}

			/// <summary>
			/// Returns the first undropped item in the order items were added and marks it dropped.
			/// Returns Invalid once every item is used.
			/// </summary>
			public DropItemType Drop()
			{
				for (int i = 0; i < mList.Count; i++)
				{
					if (!mList[i].dropped)
					{
						mList[i].dropped = true;
						return mList[i].itemType;
					}
				}

				return DropItemType.Invalid;
			}
			/**
			 * ドロップさせていない全てのアイテムを
			 */
			public void DropAll(System.Action<DropItemType> action)
			{
				for (int i = 0; i < mList.Count; i++)
				{
					if (mList[i].dropped)
					{
						continue;
					}
					action(mList[i].itemType);
					mList[i].dropped = true;
				}
			}

			/// <summary>
			/// Resets only the dropped flags, so the same planned items can be handed out again.
			/// </summary>
			public void Clear()
			{
				for (int i = 0; i < mList.Count; i++)
				{
					mList[i].dropped = false;
				}
			}

			public override string ToString()
			{
				int count = 0;
				for (int index = 0; index < mList.Count; index++)
				{
					if (mList[index].dropped)
					{
						count += 1;
					}
				}

				// For example, two of five items released gives "dropped=2/5".
				var text = "dropped="+ count + "/" + mList.Count;
				return text;
			}
		}


		protected override void Awake()
		{
			base.Awake();
			if (null != pool)
			{
				pool.Create(this.gameObject);
			}
			mActiveList = new LinkedList<ShDropItemObject>();
			mRemoveList = new List<ShDropItemObject>(32);

			mWaveDropList = new List<WaveDropInfo>(32);
		}

		private void Update()
		{
			mRemoveList.Clear();
			foreach (var item in mActiveList)
			{
				if (!item.use)
				{
					mRemoveList.Add(item);
				}
			}
			// Second pass unlinks through the nodes stored by Drop.
			for (int index = 0; index < mRemoveList.Count; index++)
			{
				mActiveList.Remove(mRemoveList[index].node);
			}
		}


		private void OnDestroy()
		{
		}

		public void Standby()
		{
			var sortieData = SingletonBehaviour<Database>.Instance.school.sortieData;
			int waveNum = ShMissionEventController.Instance.totalWaves;
			mWaveDropList.Clear();
			for (int i = 0; i < waveNum; i++)
			{
				mWaveDropList.Add(new WaveDropInfo());
			}

			// Indexed by DropRarity. A later group with the same rarity overwrites the earlier
			// quantity instead of adding to it.
			int[] itemCounts = new int[(int)DropRarity.Max];
			for (int i = 0; i < sortieData.scheduledDropItemGroup.Count; i++)
			{
				var group = sortieData.scheduledDropItemGroup[i];
				itemCounts[(int)group.dropRarity] = group.quantity;
			}

			int totalItemCount = 0;
			// Slots below Common are left out of the total.
			for (int i = (int)DropRarity.Common; i < itemCounts.Length; i++)
			{
				totalItemCount += itemCounts[i];
			}


			// Items are dealt one per step from the last wave backward, wrapping around, and all
			// Common go before High, then Ultra. With 3 waves, Common 2, High 1 and Ultra 1, wave
			// 3 gets Blue, wave 2 Blue, wave 1 Silver, then wave 3 Gold.
			int nextWaveIndex = waveNum - 1;
			while (0 < totalItemCount)
			{
				var wi = mWaveDropList[nextWaveIndex];
				if (0 < itemCounts[(int)DropRarity.Common])
				{
					wi.Add(DropItemType.Item_Blue);
					--itemCounts[(int)DropRarity.Common];		// ノーマルはdropRarityEnumの0なのでとばす
					--totalItemCount;
				}
				else if (0 < itemCounts[(int)DropRarity.High])
				{
					wi.Add(DropItemType.Item_Silver);
					--itemCounts[(int)DropRarity.High];
					--totalItemCount;
				}
				else if (0 < itemCounts[(int)DropRarity.Ultra])
				{
					wi.Add(DropItemType.Item_Gold);
					--itemCounts[(int)DropRarity.Ultra];
					--totalItemCount;
				}

				--nextWaveIndex;
				// Past wave index 0 the deal wraps back to the last wave.
				if (0 > nextWaveIndex)
				{
					nextWaveIndex = waveNum - 1;
				}
			}

			mDroppedCount = 0;
		}

		/**
		 * 放出中のドロップアイテムのアクティブ状態を切り替える
		 */
		public void SetActive(bool actived)
		{
			foreach (var item in mActiveList)
			{
				item.gameObject.SetActive(actived);
			}
		}


		/**
		 * ドロップアイテムを放出する
		 */
		private ShDropItemObject Drop(DropItemType itemType, ShEnemyObject enemy, ShPlayer targetPlayer, Vector3 startPosition, bool waveEnd = false)
		{
			// Returns null when the pool is exhausted; callers then leave the callback unset.
			var item = pool.Alloc();
			if (null == item)
			{
				return null;
			}
			var startAngleY = 0f;
			var lifeMilliSec = 0f;
			// Wave-end items leave at 135–225 degrees; ordinary drops leave at either 105 or -75
			// degrees.
			if( waveEnd )
			{
				lifeMilliSec = 1.0f;
				startAngleY = 180f - UnityEngine.Random.Range(-45f, 45f);
			}
			else
			{
				lifeMilliSec = 1.0f;
				startAngleY = (LanbeTix.RandomUtil.RandomBool() ? 90f : -90f) + 15f;
			}
			item.Begin(itemType, startPosition, targetPlayer, startAngleY, lifeMilliSec );
			item.node = mActiveList.AddLast(item);
			item.enemy = enemy;
			// Clears any callback left from the pooled object's previous use; callers assign one
			// only after a successful Drop.
			item.onAbsorb = null;

			return item;
		}
		/**
		 * アイテムをドロップさせる
		 */
		public void DropItem(ShEnemyObject enemy, ShPlayer targetPlayer, Vector3 startPosition)
		{
			if( !CanDrop() )
			{
				return;
			}

			// 半分の確率でアイテムを放出しない
			if (LanbeTix.RandomUtil.Range100(50))
			{
				return;
			}

			// CanDrop has already checked that this index lies inside the wave list.
			var waveDropInfo = mWaveDropList[ShMissionEventController.Instance.waveNumber - 1];

			var dropType = waveDropInfo.Drop();
			// The wave's plan is used up, so further kills in this wave drop nothing.
			if( dropType == DropItemType.Invalid )
			{
				return;
			}

			var item = Drop(dropType, enemy, targetPlayer, startPosition);
			if( null == item )
			{
				return;
			}
			item.onAbsorb = OnAbsorbItem;
		}

		private void OnAbsorbItem(ShDropItemObject item)
		{
			mDroppedCount++;
			ShUIController.Instance.SetItem(mDroppedCount);
		}

		/**
		 * 有効なウェーブ中か
		 */
		private bool CanDrop()
		{
			// A wave number of 0, before the first wave, gives -1 here and rejects the drop.
			int nowWave = ShMissionEventController.Instance.waveNumber - 1;
			if (0 > nowWave)
			{
				return false;
			}
			if (mWaveDropList.Count <= nowWave)
			{
				return false;
			}
			return true;
		}

        /**
		 * 現在のウェーブで残存してるドロップアイテムを全部ドロップさせる
		 */
		public void DropAllRewardItemsInWave(Vector3 startPosition)
		{
			if (!CanDrop())
			{
				return;
			}

			// Falls back to a random member when no player is controllable. With neither, the
			// wave's remaining items stay undropped.
			var player = ShPlayerController.Instance.GetControlablePlayer();
			if (null == player)
			{
				player = ShPlayerController.Instance.ChooseRandomAllMember();
			}
			if (null == player)
			{
				return;
			}


			var waveDropInfo = mWaveDropList[ShMissionEventController.Instance.waveNumber - 1];
			// DropAll marks each item dropped even when the pool returns no object for it.
			waveDropInfo.DropAll(delegate (DropItemType itemType)
			{
				if (itemType == DropItemType.Invalid)
				{
					return;
				}
				// No enemy is attached; OnAbsorbItem does not read item.enemy.
				var item = Drop(itemType, null, player, startPosition, true);
				if (null == item)
				{
					return;
				}
				item.onAbsorb = OnAbsorbItem;
			});
		}

		/**
		 * エナジーアイテムをドロップさせる
		 */
		public void DropEnergy(ShEnemyObject enemy, ShPlayer targetPlayer, Vector3 startPosition)
		{
			// Energy drops skip both CanDrop and the wave plan.
			var item = Drop(DropItemType.Energy, enemy, targetPlayer, startPosition);
			if (null == item)
			{
				return;
			}
			item.onAbsorb = OnAbsorbEnergy;
		}

		/// <summary>
		/// Example with energyAllocRate 600 and spSkill 10: centre gets 6, spare 4 split over 2
		/// wings gives 2 each. With no controllable player the wings split the full 10 (5 each)
		/// while centre still gets 6. With no living wings, centre gets 10.
		/// </summary>
		private void OnAbsorbEnergy(ShDropItemObject item)
		{
			// The config rate is in thousandths.
			float allocateRate = SingletonBehaviour<Database>.Instance.battle.config.energyAllocRate / 1000f;
			int energyGet = item.enemy.enemyDB.spSkill;
			float centerGet = energyGet * allocateRate;

			
			float spareGet;
			if (null != ShPlayerController.Instance.GetControlablePlayer())
			{
				spareGet = ((float)energyGet) - centerGet;
			}
			else
			{
				// プレイヤーがコントロールされていないと全部ウイング側が取得する
				spareGet = ((float)energyGet);
			}
			int wingCount = 0;
			ShPlayerController.Instance.ForEachLivingPlayer(delegate (ShPlayer p)
			{
				if (p.isCenterFormLine)
				{
					return;
				}
				wingCount += 1;
			});

			float wingGet = 0f;
			if (0 >= wingCount)
			{
				centerGet = energyGet;
			}
			else
			{
				wingGet = spareGet / wingCount;
			}
			// Adding 0.5 before truncating rounds non-negative shares to the nearest integer.
			int i_center = (int)(centerGet + 0.5f);
			int i_wing = (int)(wingGet + 0.5f);

			ShPlayerController.Instance.ForEachLivingPlayer(delegate (ShPlayer p)
			{
				if (p.isCenterFormLine)
				{
					p.AddSpSkill(i_center);
				}
				else
				{
					p.AddSpSkill(i_wing);
				}
			});
		}


		/**
		 * ウェーブごとのドロップ済み状態をリセットする
		 */
		public void Clear()
		{
			for (int i = 0; i < mWaveDropList.Count; i++)
			{
				mWaveDropList[i].Clear();
			}
		}
	}
}
