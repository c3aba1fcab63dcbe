/*
 * Keeps sound clip banks, loaded from resources and keyed by Bank, and forwards sound effect
 * playback to GameSound under each bank's enum name. LoadBank only starts a load. When it
 * completes, the clips are registered and stored, and IsLoading reflects the resource manager
 * meanwhile. Index lookups and playback depend on the bank having finished loading. UnloadBank
 * unregisters the clips and waits until unused assets are freed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DySoundManager : MonoBehaviour
	{
		public enum Bank
		{
			Training = 0,
			Princess,
			Gacha,
			Friend,
			LoginBonus,
			Entrance,
			CommuSingle,
			ActiveSuika,
			Beach,
			BigEvent1001,
			Num,
			None = -1,
		}

		public bool IsLoading
		{
			get
			{
				bool result = ResourcesManager.Instance.isLoading;
				return result;
			}
		}

		/// <summary>
		/// Equals the ten real Bank values before Num and only sets the dictionary's initial
		/// capacity.
		/// </summary>
		private const int BANK_NUM = 10;

		Dictionary<Bank, SoundClipList> m_dicBank = new Dictionary<Bank, SoundClipList>(BANK_NUM);

		private const string PATH_BASE = "Day/SoundClipList/SoundClipList";

		private void Start()
		{
			if (DyScene.Instance != null)
			{
				DyScene.Instance.SoundManager = this;
			}
		}

		public void LoadBank(Bank bank)
		{
			// The path is the base plus the enum name, e.g.
			// "Day/SoundClipList/SoundClipListGacha". Loading a bank again before unloading it
			// makes Dictionary.Add throw.
			ResourcesManager.Instance.Load(PATH_BASE + bank.ToString(), fro => {
				GameObject banksy = fro.unityObject as GameObject;
				SoundClipList list = banksy.GetComponent<SoundClipList>();
				list.MakeNameDictionary();
				GameSound.RegisterExtraSeClips(bank.ToString(), list.GetClips());
				m_dicBank.Add(bank, list);
				return true; });
		}

		public IEnumerator UnloadBank(Bank bank)
		{
			// A bank that was never loaded finishes immediately.
			if (!m_dicBank.ContainsKey(bank))
			{
				yield break;
			}

			GameSound.UnregisterExtraSeClips(bank.ToString());
			m_dicBank.Remove(bank);
			ResourcesManager.Instance.UnloadUnusedAssets();
			while (!ResourcesManager.Instance.isUnloaded)
			{
				yield return null;
			}
		}

		public int GetSeIndex(Bank bank, string clipName)
		{
			SoundClipList banksy;
			if (m_dicBank.TryGetValue(bank, out banksy))
			{
				int index = banksy.FindClipIndex(clipName);
				return index;
			}

			// A bank that is not loaded yields -1, which PlayExtraSE passes on unchanged.
			return -1;
		}
		
		public void PlayExtraSE(Bank bank, string seID, int channel = -1)
		{
			int idx = GetSeIndex(bank, seID);
			GameSound.PlayExtraSE(bank.ToString(), idx, channel);
		}

		/// <summary>
		/// Takes a clip index rather than a name, so callers resolve it with GetSeIndex first.
		/// </summary>
		public void PlayExtraLoopSE(Bank bank, int index, int channel = -1)
		{
			GameSound.PlayExtraLoopSE(bank.ToString(), index, channel);
		}

		public void StopExtraLoopSE(int channel)
		{
			GameSound.StopExtraLoopSE(channel);
		}
	}
}
