/*
 * Loads per-event setting assets through GameAssetManager and caches them by event ID. Each entry
 * holds the loaded objects and the hash needed to unload them. LoadStart runs a coroutine that
 * waits until GameAssetManager and this manager are idle, loads once, and passes the entry or null
 * to an optional callback. GetOpenEventSettings and GetAsset look entries up, and Release unloads
 * and forgets every entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LanbeTix;


namespace LandeLor.Game.Common
{
	public class OpenEventSettingAssetManager : LanbeTix.SingletonBehaviour<OpenEventSettingAssetManager>
	{
		public class openEventSettingAssets
		{
			public int loadHash { get; protected set; }

			readonly private List<UnityEngine.Object> settingObjList;

			public openEventSettingAssets(UnityEngine.Object[] _objlist, int _loadHash)
			{
				this.settingObjList = new List<UnityEngine.Object>(_objlist);
				loadHash = _loadHash;
			}

			public UnityEngine.Object GetAssetObject(string _name)
			{
				foreach (var obj in this.settingObjList)
				{
					// Linear search: the first object whose name compares equal wins, and null is
					// returned when none does.
					if (obj.name.CompareTo(_name) == 0) return obj;
				}

				return (null);
			}
		}
	
		Dictionary<int, openEventSettingAssets> m_openEventSettings = new Dictionary<int, openEventSettingAssets>();
	
		/// <summary>
		/// Set while a load is in flight, so another coroutine waits instead of replacing
		/// GameAssetManager's callback mid-load.
		/// </summary>
		bool m_b_woking;
		UnityEngine.Object[] m_loaded_objects = null;


		public static void CreateManager(Transform _parent)
		{
			var go = new GameObject("OpenEventSettingAssetManager");
			go.transform.SetParent(_parent);
			go.AddComponent<OpenEventSettingAssetManager>();
		}


		public void LoadStart(int _eventID, UnityAction<openEventSettingAssets> _end_callback = null)
		{
			StartCoroutine(co_loadstart(_eventID, _end_callback));
		}

		/// <summary>
		/// OpenEventセッティングデータの解放
		/// </summary>
		public void Release()
		{
			foreach (var data in this.m_openEventSettings)
			{
				SingletonBehaviour<GameAssetManager>.Instance.Unload(data.Value.loadHash, true);
			}

			this.m_openEventSettings.Clear();
		}


		/// <summary>
		/// 読み込み済みかどうか
		/// </summary>
		public bool IsLoaded(int _eventID)
		{
			return (this.m_openEventSettings.ContainsKey(_eventID) );
		}


		public openEventSettingAssets GetOpenEventSettings(int _eventID)
		{
			if (this.m_openEventSettings.ContainsKey(_eventID))
			{
				return this.m_openEventSettings[_eventID];
			}

			return (null);
		}

		public UnityEngine.Object GetAsset(int _eventID, string _name)
		{
			var assets = this.GetOpenEventSettings(_eventID);
			UnityEngine.Object obj = null;

			if (assets != null)
			{
				obj = assets.GetAssetObject(_name);
			}

			return obj;
		}

		/// <summary>
		/// OpenEventセッティングデータの読み込み
		/// </summary>
		IEnumerator co_loadstart(int _eventID, UnityAction<openEventSettingAssets> _end_callback)
		{
			if (this.IsLoaded(_eventID) == false)
			{
				while (SingletonBehaviour<GameAssetManager>.Instance.isLoading
				|| this.m_b_woking)
				{
					yield return null;
				}

				// Checked again after waiting, because another coroutine may have loaded the same
				// event meanwhile; this keeps Dictionary.Add from meeting a duplicate key.
				if (this.IsLoaded(_eventID) == false)
				{
					this.m_b_woking = true;

					// GameAssetManagerに読み込みを要求
					GameAssetManager.FileType type = GameAssetManager.FileType.OpenEventSetting;
					SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = this.Co_LoadedSettings;

					this.m_loaded_objects = null;
					int hash = SingletonBehaviour<GameAssetManager>.Instance.Load(type, _eventID);
					while (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
					{
						yield return null;
					}

					// If the callback never delivered objects, nothing is cached and the end
					// callback receives null.
					if (this.m_loaded_objects != null)
					{
						this.m_openEventSettings.Add(_eventID, new openEventSettingAssets(this.m_loaded_objects, hash));
					}
				}
			}

			if (_end_callback != null)
			{
				_end_callback.Invoke(this.IsLoaded(_eventID) ? this.m_openEventSettings[_eventID] : null);
			}

			this.m_b_woking = false;
		}

		/// <summary>
		/// リソースが読み終わった際に呼ばれるコールバック
		/// </summary>
		private IEnumerator Co_LoadedSettings(UnityEngine.Object[] objlist)
		{
			// Only stores the objects; co_loadstart picks them up after GameAssetManager stops
			// loading.
			this.m_loaded_objects = objlist;

			yield return null;
		}


	}

}
