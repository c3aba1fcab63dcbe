/*
 * Keeps the scene's character model instances and loads, reuses and releases them. Load turns
 * character IDs into CharaLoadInfo entries, and CoroutineLoad then works through them one at a
 * time: it instantiates or reuses a prefab per character, loads its model, weapon and animator
 * controllers, and polls CharacterLoader or GameAssetManager each frame while they report
 * isLoading. Loaded assets come back through loadedCallback methods that write into single fields
 * (m_weaponTargetPlayer, m_loadingAnimator, m_eventCharaModel) set just before each request, so
 * the code waits for any earlier request before issuing a new one. Animator controllers are cached
 * by index in one dictionary shared by all characters until UnloadAnimator or Release. The touch
 * helpers raycast screen touches against the Player layer, and PartsTouchCounter turns the names
 * of hit colliders into per-body-part tap and swipe state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy {
	public class DyPlayerManager : MonoBehaviour {
		/// <summary>
		/// Describes what to load for one character; CoroutineLoad compares these fields against an
		/// existing player to decide whether the model or weapon must be reloaded.
		/// </summary>
		public class CharaLoadInfo {
			public int charaId;
			public int ownerId;
			public int weaponId;
			public int costumeId;
			public int weaponLv = 1;
			public int costumeLv = 1;
			public bool isHighModel = true;

			/// <summary>
			/// isHighModel is not touched, so it keeps its default of true or whatever the caller
			/// set.
			/// </summary>
			public void SetFromCharacterStatusData(CharacterStatusData status) {
				charaId = status.characterID;
				ownerId = status.wearDressOwnerID;
				weaponId = status.equipWeaponID;
				weaponLv = status.equipWeaponLv;
				costumeId = status.wearDressID;
				costumeLv = status.wearDressLv;
			}

			/// <summary>
			/// Requires the exact same runtime type and all seven fields equal, so an instance of a
			/// subclass never equals a base instance with the same values.
			/// </summary>
			public override bool Equals(System.Object obj) {
				// If parameter is null return false.
				if (obj == null || GetType() != obj.GetType()) {
					return false;
				}

				CharaLoadInfo c = (CharaLoadInfo)obj;

				// Return true if the fields match:
				if (c.charaId != charaId) {
					return false;
				}

				if (c.ownerId != ownerId) {
					return false;
				}

				if (c.weaponId != weaponId) {
					return false;
				}

				if (c.weaponLv != weaponLv) {
					return false;
				}

				if (c.costumeId != costumeId) {
					return false;
				}

				if (c.costumeLv != costumeLv) {
					return false;
				}

				if (c.isHighModel != isHighModel) {
					return false;
				}

				return true;
			}

			/// <summary>
			/// The hash uses charaId alone, so infos that differ only in weapon or costume land in
			/// the same bucket and Equals tells them apart.
			/// </summary>
			public override int GetHashCode() {
				return charaId;
			}
		}
		
		public const float WALK_MOVE_SPEED = 1f;
		public const float WALK_ROLL_SPEED = 360f;

		public const float RUN_MOVE_SPEED = 2f;
		public const float RUN_ROLL_SPEED = 360f * 2f;

		/// <summary>
		/// Passing this as bodyAnimIndex or facialAnimIndex reuses the last index applied
		/// (m_prevLoadBodyMotion or m_prevLoadFacialMotion); both start at -1, so before any load
		/// the step is skipped.
		/// </summary>
		public const int PREV_LOAD = -2;

		/// <summary>
		/// UnloadByQueue evicts characters until the loaded count plus the newly requested ones
		/// fits within this cap.
		/// </summary>
		private const int LOW_MEMORY_PLAYER_MAX = 6;	// 端末のメモリが少ない場合のモデル保有数

		public int Count {
			get { return m_playerScript.Count; }
		}

		/// <summary>
		/// Holds both DyPlayer and DyEventCharacter entries; every ID lookup is a linear scan over
		/// this list.
		/// </summary>
		List<DyPlayerBase> m_playerScript = new List<DyPlayerBase>(21);
		/// <summary>
		/// Returns the first entry whose CharacterID matches, or null.
		/// </summary>
		public DyPlayerBase GetPlayerScriptBase(int id) {
			for (int i = 0; i < m_playerScript.Count; ++i) {
				DyPlayerBase player = m_playerScript[i];
				if (player.CharacterID == id) {
					return player;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null both when the ID is absent and when the entry is an event character rather
		/// than a DyPlayer.
		/// </summary>
		public DyPlayer GetPlayerScript(int id) {
			DyPlayer player = GetPlayerScriptBase(id) as DyPlayer;
			return player;
		}

		/// <summary>
		/// Only the upper bound is checked; a negative index reaches the List indexer and throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public DyPlayerBase GetPlayerScriptBaseByIndex(int index) {
			if (m_playerScript.Count <= index) {
				return null;
			}
			return m_playerScript[index];
		}

		public DyPlayer GetPlayerScriptByIndex(int index) {
			DyPlayer player = GetPlayerScriptBaseByIndex(index) as DyPlayer;
			return player;
		}


		/**
		 * ロード済みキャラクターをリセット.
		 * SetActiveを使用するのでごく初期のタイミングで行っていただくようお願いします
		 */
		public void Reset() {
			for (int i = 0; i < m_playerScript.Count; ++i) {
				m_playerScript[i].Reset();
			}
		}

		public void SetActive(bool active) {
			for (int i = 0; i < m_playerScript.Count; ++i) {
				m_playerScript[i].SetActive(active);
			}
		}

		//----
		void Start() {
			// Registration happens only if a DyScene instance already exists when Start runs.
			if (DyScene.Instance != null) {
				DyScene.Instance.PlayerManager = this;
			}
		}

		/// <summary>
		/// Non-null while a load coroutine runs; it is cleared at the end of CoroutineLoad and by
		/// LoadCancel, and IsLoading reads it.
		/// </summary>
		private IEnumerator m_coroutineLoad;
		/// <summary>
		/// The root object currently being loaded, kept so CoroutineCancel can remove a half-loaded
		/// character.
		/// </summary>
		private GameObject m_loadingPlayer;

		public bool IsLoading {
			get { return (m_coroutineLoad != null); }
		}

		/**
		 * キャラクターIDリストからキャラロード情報を作成
		 */
		public static List<CharaLoadInfo> CreateCharaLoadInfoFromDB(List<int> charaList) {
			// Negative IDs are skipped, so the result can be shorter than the input; for example
			// [3, -1, 5] yields two infos. Event characters get only charaId, ID 20 gets a fixed
			// costume, IDs whose original ID is 99 get costume 0, and the rest are filled from the
			// database status, or get only charaId and ownerId when the database has no entry.
			CharacterDatabase chara_db = SingletonBehaviour<Database>.Instance.chara;
			List<CharaLoadInfo> infolist = new List<CharaLoadInfo>(charaList.Count);
			for (int i = 0; i < charaList.Count; ++i) {
				if (charaList[i] < 0) {
					continue;
				}

				CharaLoadInfo info = new CharaLoadInfo();
				if (Character.IsEventCharacter((Character.Enum)charaList[i])) {
					info.charaId = charaList[i];
				} else if (charaList[i] == 20) {
					info.charaId = info.ownerId = charaList[i];
					info.costumeId = 6100161;
				} else if (CharacterLoader.GetOriginalCharaId(charaList[i]) == 99) {
					info.charaId = info.ownerId = charaList[i];
					info.costumeId = 0;
				} else {
					CharacterData chara = chara_db.GetData_(charaList[i]);
					if (chara == null) {
						info.ownerId = info.charaId = charaList[i];
					} else {
						info.SetFromCharacterStatusData(chara.status);
					}
				}

				infolist.Add(info);
			}

			return infolist;
		}

		/// <summary>
		/// Neither overload checks IsLoading; a second call replaces m_coroutineLoad, so IsLoading
		/// and LoadCancel then refer only to the newest coroutine. The default body index is 2, and
		/// a facial index of -1 skips the facial animator.
		/// </summary>
		public void Load(List<int> charaList, int bodyAnimIndex = 2, int facialAnimIndex = -1) {
			List<CharaLoadInfo> infolist = CreateCharaLoadInfoFromDB(charaList);

			m_coroutineLoad = CoroutineLoad(infolist, bodyAnimIndex, facialAnimIndex);
			StartCoroutine(m_coroutineLoad);
		}

		public void Load(List<CharaLoadInfo> charaInfoList, int bodyAnimIndex = 2, int facialAnimIndex = -1) {
			m_coroutineLoad = CoroutineLoad(charaInfoList, bodyAnimIndex, facialAnimIndex);
			StartCoroutine(m_coroutineLoad);
		}

		//----
		private IEnumerator CoroutineLoad(List<CharaLoadInfo> charaList, int bodyAnimIndex, int facialAnimIndex) {
			m_loadingPlayer = null;

			System.Text.StringBuilder str = new System.Text.StringBuilder(256);
			DressDatabase ddb = SingletonBehaviour<Database>.Instance.dress;

			for (int i = 0; i < charaList.Count; ++i) {
				var info = charaList[i];

				// Regular characters take this branch; event characters use the simpler path in
				// the else branch.
				if (Character.IsEventCharacter((Character.Enum)info.charaId) == false) {
					// キャラクターモデル
					var player = GetPlayerScript(info.charaId);
					// An existing player is reused untouched when costume, costume level and model
					// quality all match; otherwise its GameObject is reloaded in place after
					// PreloadRecovery, or a new root is instantiated.
					if (player == null || player.CostumeIndex != info.costumeId || player.CostumeLv != info.costumeLv || player.IsHighModel != info.isHighModel) {
						GameObject rootObj;
						if (player != null) {
							rootObj = player.gameObject;
							player.PreloadRecovery();
						} else {
							// コピー
							rootObj = Object.Instantiate(m_modelRoot) as GameObject;
							// Names the root from a zero-padded ID, for example charaId 7 gives
							// "model_0007".
							str.Length = 0;
							str.Append("model_");
							str.Append(info.charaId.ToString("D4"));
							rootObj.name = str.ToString();
							// 親設定
							rootObj.transform.SetParent(this.transform, false);
							// ターン制御用スクリプト取得
							player = rootObj.GetComponent<DyPlayer>();

							// The player is added before its model finishes loading, so
							// CoroutineCancel must remove it again through m_loadingPlayer if the
							// load is stopped.
							m_playerScript.Add(player);
						}

						// The root stays inactive during and after loading; nothing here
						// reactivates it, so callers use SetActive.
						rootObj.SetActive(false);
						m_loadingPlayer = rootObj;

						PlayerModelController ctrl = rootObj.GetComponent<PlayerModelController>();
						player.CharacterID = info.charaId;
						// モデルロード開始
						if (CharacterLoader.GetOriginalCharaId(info.charaId) == 99) { // 敵の場合は手動でロードする
							SingletonBehaviour<CharacterLoader>.Instance.LoadByManual(ctrl, info.charaId, 99, 0, 0, 0, 1, CharacterLoader.LoadMode.High);
						} else {
							CharacterLoader.LoadMode lmode = CharacterLoader.LoadMode.High;
							if (info.isHighModel == false) {
								lmode = CharacterLoader.LoadMode.Low;
							}
							SingletonBehaviour<CharacterLoader>.Instance.LoadByCostumeId(ctrl, info.charaId, info.ownerId, info.costumeId, info.costumeLv, lmode);
						}

						// Polls once per frame until the character loader reports it is idle.
						while (SingletonBehaviour<CharacterLoader>.Instance.isLoading) {
							yield return null;
						}

						player.Setup(ctrl, info.isHighModel);
						player.CostumeIndex = info.costumeId;
						player.CostumeLv = info.costumeLv;
						player.Trans.rotation = Quaternion.identity;
						// The fresh model carries no weapon, so resetting the index makes the
						// weapon step below run for any positive weaponId.
						player.WeaponIndex = 0;
						m_loadingPlayer = null;
					}

					// UnloadWeapon releases the old asset only if no other player shares its hash;
					// DestroyWeapon runs whenever the weapon ID or level differs.
					if (player.WeaponIndex != info.weaponId || player.WeaponLv != info.weaponLv) {
						// 武器があれば
						// 前のを外す
						if (0 < player.WeaponIndex) {
							UnloadWeapon(player);
						}
						player.DestroyWeapon();

						// Waits for any earlier asset request first, because loadedCallback and
						// m_weaponTargetPlayer are single slots that the next request overwrites.
						if (0 < info.weaponId) {
							// ロード完了待機
							while (SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
								yield return null;
							}
							m_weaponTargetPlayer = player;
							SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = LoadedWeapon;
							DbWeapon wep = SingletonBehaviour<Database>.Instance.weapon.GetDbData(info.weaponId);
							player.WeaponIndex = info.weaponId;
							player.WeaponLv = info.weaponLv;
							// The returned hash is stored so UnloadWeapon can release this asset
							// later; LoadedWeapon attaches the result to m_weaponTargetPlayer.
							player.WeaponHash = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.Weapon, wep.weapon_type, GameAssetManager.MakeWeaponAssetIndex(wep.weapon_type_index, info.weaponLv));
							// ロード完了待機
							while (SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
								yield return null;
							}
						}
					}
					// The weapon is hidden after every load, whether or not it was reloaded.
					player.SetDisplayWeapon(false);
					// The parameter itself is overwritten, so later characters in the same list
					// use the resolved index directly.
					if (bodyAnimIndex == DyPlayerManager.PREV_LOAD) {
						bodyAnimIndex = m_prevLoadBodyMotion;
					}
					if (0 <= bodyAnimIndex) {
						AnimatorData ad;
						// The cache is shared by all characters, so only the first character using
						// an index triggers an asset load. Body and facial indices share one
						// dictionary.
						if (m_dicAnimator.TryGetValue(bodyAnimIndex, out ad) == false) {
							// ロード完了待機
							while (SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
								yield return null;
							}
							ad = new AnimatorData();
							m_loadingAnimator = ad;
							SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = LoadedAnimator;
							ad.hash = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.CharaAnim, 0, bodyAnimIndex);

							// ロード完了待機
							while (SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
								yield return null;
							}

							// Added only after the load completes, so a stopped coroutine leaves
							// no entry without a controller.
							m_dicAnimator.Add(bodyAnimIndex, ad);
						}
						player.ModelController.animator.runtimeAnimatorController = ad.animator;
						m_prevLoadBodyMotion = bodyAnimIndex;
					}
					if (facialAnimIndex == DyPlayerManager.PREV_LOAD) {
						facialAnimIndex = m_prevLoadFacialMotion;
					}
					// Same flow as the body animator, but the controller is applied through
					// SetFacialAnimator.
					if (0 <= facialAnimIndex) {
						AnimatorData ad;
						if (m_dicAnimator.TryGetValue(facialAnimIndex, out ad) == false) {
							// ロード完了待機
							while (SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
								yield return null;
							}
							ad = new AnimatorData();
							m_loadingAnimator = ad;
							SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = LoadedAnimator;
							ad.hash = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.CharaAnim, 0, facialAnimIndex);

							// ロード完了待機
							while (SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
								yield return null;
							}

							m_dicAnimator.Add(facialAnimIndex, ad);
						}
						player.SetFacialAnimator(ad.animator);
						m_prevLoadFacialMotion = facialAnimIndex;
					}
				} else {
					// イベントキャラの読み込み＆初期化
					DyPlayerBase playerBase = GetPlayerScriptBase(info.charaId);
					// An event character that is already loaded is left as is; nothing is compared
					// or reloaded.
					if (playerBase == null) {
						GameObject rootObj = Object.Instantiate(m_eventModelRoot) as GameObject;
						str.Length = 0;
						str.Append("model_");
						str.Append(info.charaId.ToString("D4"));
						rootObj.name = str.ToString();
						// 親設定
						rootObj.transform.SetParent(this.transform, false);

						m_loadingPlayer = rootObj;

						// ターン制御用スクリプト取得
						DyEventCharacter evChara = rootObj.GetComponent<DyEventCharacter>();
						evChara.CharacterID = info.charaId;

						SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = LoadedEventCharacter;
						// The event character's asset is addressed by its event index instead of
						// by a costume.
						evChara.Hash = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.CharaEvent, Character.GetEventCharacterIndex((Character.Enum)info.charaId));

						// ロード完了待機
						while (SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
							yield return null;
						}

						// m_eventCharaModel was filled by LoadedEventCharacter during the wait
						// above; unlike regular players, the event character joins the list only
						// after its model is ready.
						EventCharacterModel model = m_eventCharaModel.GetComponent<EventCharacterModel>();
						evChara.Setup(model);
						m_eventCharaModel.transform.SetParent(rootObj.transform, false);

						m_playerScript.Add(evChara);

						m_eventCharaModel = null;
						m_loadingPlayer = null;
					}
				}
			}

			// Reached only when the loop completes; when LoadCancel stops the coroutine these
			// lines are skipped, and CoroutineCancel clears the state instead.
			m_loadingPlayer = null;
			m_coroutineLoad = null;
		}

		/// <summary>
		/// Order in which characters were requested; UnloadByQueue treats the front as the oldest
		/// and evicts from there.
		/// </summary>
		List<int> m_loadedList = new List<int>(20);
		DyPlayer m_weaponTargetPlayer;

		/// <summary>
		/// GameAssetManager callback: treats the first loaded object as the weapon GameObject, then
		/// clears the target so a later callback without a new target does nothing.
		/// </summary>
		private IEnumerator LoadedWeapon(Object[] objlist) {
			if (m_weaponTargetPlayer != null) {
				m_weaponTargetPlayer.Model.SetupWeapon(objlist[0] as GameObject);
			}

			m_weaponTargetPlayer = null;
			yield return null;
		}

		//------------------------------------------------------------------

		GameObject m_eventCharaModel;

		/// <summary>
		/// Instantiates a copy of the loaded asset; CoroutineLoad then parents it under the new
		/// root and clears the field.
		/// </summary>
		private IEnumerator LoadedEventCharacter(Object[] objlist) {
			m_eventCharaModel = Instantiate(objlist[0]) as GameObject;

			yield return null;
		}

		//------------------------------------------------------------------

		class AnimatorData {
			public RuntimeAnimatorController animator;
			public int hash;
		}

		Dictionary<int, AnimatorData> m_dicAnimator = new Dictionary<int, AnimatorData>((int)CharacterLoader.ANIM_PACK_TYPE_COUNT);
		int m_prevLoadBodyMotion = -1;
		int m_prevLoadFacialMotion = -1;
		AnimatorData m_loadingAnimator;

		/// <summary>
		/// Writes into the entry that CoroutineLoad created just before issuing the request.
		/// </summary>
		private IEnumerator LoadedAnimator(Object[] objlist) {
			m_loadingAnimator.animator = objlist[0] as RuntimeAnimatorController;

			yield return null;
		}

		//------------------------------------------------------------------
		public bool IsCanceling { get; private set; }

		/**
		 * ロード処理中断.
		 */
		public void LoadCancel() {
			// Does nothing when no load is running; otherwise it stops the coroutine at its
			// current yield and hands cleanup to CoroutineCancel.
			if (m_coroutineLoad != null) {
				StopCoroutine(m_coroutineLoad);
				m_coroutineLoad = null;
				StartCoroutine(CoroutineCancel());
			}
		}

		/// <summary>
		/// Waits for CharacterLoader to confirm the cancel before touching the half-loaded root,
		/// because the loader may still write into its controller. If a reused player was being
		/// reloaded, that existing player is removed and unloaded too.
		/// </summary>
		IEnumerator CoroutineCancel() {
			if (SingletonBehaviour<CharacterLoader>.Instance.isLoading) {
				IsCanceling = true;
				SingletonBehaviour<CharacterLoader>.Instance.Cancel();
				while (SingletonBehaviour<CharacterLoader>.Instance.canceled == false) {
					yield return null;
				}
				IsCanceling = false;
			}

			// Unity's object truth test is false both for null and for destroyed objects.
			if (m_loadingPlayer) {
				var player = m_loadingPlayer.GetComponent<DyPlayerBase>();
				if (player) {
					m_playerScript.Remove(player);
					player.Unload();
				}
				m_loadingPlayer = null;
			}
		}

		/**
		 * インスタンス解除.
		 * @param	chara	キャラクターID
		 */
		public void Unload(int chara) {
			// IDs that are not loaded are ignored. The weapon asset is released before the player
			// is removed, so UnloadWeapon still sees the other players that share it.
			var player = GetPlayerScriptBase(chara);
			if (player) {
				DyPlayer tmp = GetPlayerScript(chara);
				if (null != tmp) {
					UnloadWeapon(tmp);
				}

				m_playerScript.Remove(player);
				player.Unload();
			}
		}

		/// <summary>
		/// Skips the player itself and non-DyPlayer entries; if any other player has the same
		/// WeaponHash the asset stays loaded, otherwise it is released.
		/// </summary>
		private void UnloadWeapon(DyPlayer player) {
			for (int i = 0; i < m_playerScript.Count; ++i) {
				DyPlayer tmp = m_playerScript[i] as DyPlayer;
				if (tmp == null | tmp == player) {
					continue;
				}
				if (tmp.WeaponHash == player.WeaponHash) {
					return;
				}
			}

			SingletonBehaviour<GameAssetManager>.Instance.Unload(player.WeaponHash, true);
		}

		/**
		 * インスタンス解除.
		 * @param	charaList	キャラクターIDリスト
		 */
		public void Unload(List<int> charaList) {
			for (int i = 0; i < charaList.Count; ++i) {
				Unload(charaList[i]);
			}
		}

		/**
		 * インスタンス解除.
		 * リスト以外
		 * @param	charaList	キャラクターIDリスト
		 */
		public void UnloadWithOut(List<int> charaList) {
			// The index advances only when an entry is kept, because Unload removes the current
			// entry and shifts the rest down. For example [A, B, C] keeping [B]: A is removed with
			// i at 0, B is kept so i becomes 1, then C is removed.
			for (int i = 0; i < m_playerScript.Count;) {
				DyPlayerBase player = m_playerScript[i];
				if (charaList.Contains(player.CharacterID) == false) {
					Unload(player.CharacterID);
				} else {
					++i;
				}
			}
		}

		/**
		 * インスタンス重複解除.
		 */
		public void UnloadDuplicate() {
			// IDs are collected first and unloaded afterwards so m_playerScript is not changed
			// while it is being indexed; only DyPlayer entries are checked.
			List<int> charaList = new List<int>(m_playerScript.Count);
			for (int i = 0; i < m_playerScript.Count; ++i) {
				var player = GetPlayerScriptByIndex(i);
				if (player == null) {
					continue;
				}
				if (CharacterLoader.IsDuplicate(player.CharacterID)) {
					charaList.Add(player.CharacterID);
				}
			}
			Unload(charaList);
		}

		/// <summary>
		/// 読み込み情報リスト (CharaLoadInfo) の並び: 先頭がメインキャラ
		/// </summary>
		public enum SlotIndex {
			Slot00 = 0,	// メインキャラ
		}

		/// <summary>
		/// 画面ごとの体アニメーターの番号 (Load / UnloadAnimator の bodyAnimIndex)
		/// </summary>
		public enum eLoadCoroutineType {
			FRIEND = 12,	// フレンドの編成表示 (TeamShowWindowView が 12 で読み込む)
		}

		/**
		 * アニメーション解除.
		 * @param	index	アニメーションインデックス
		 */
		public void UnloadAnimator(int index) {
			// Does nothing for an index that is not cached; otherwise it releases the asset and
			// drops the entry, so the next load of that index fetches it again.
			AnimatorData ad;
			if (m_dicAnimator.TryGetValue(index, out ad) == false) {
				return;
			}

			SingletonBehaviour<GameAssetManager>.Instance.Unload(ad.hash, true);
			m_dicAnimator.Remove(index);
		}

		/**
		 * インスタンスごと全削除.
		 * プレイヤーのインスタンス情報も全て削除します.
		 * 各シーンを抜ける時に行ってください.
		 */
		public void Release() {
			// Players in the sortie list are restored and handed back to CharacterLoader with
			// Free, while all others are fully unloaded; every GameObject, event characters
			// included, is destroyed.
			List<int> availableList = SingletonBehaviour<Database>.Instance.school.sortieData.sortieCharaList;
			for (int i = 0; i < m_playerScript.Count; ++i) {
				DyPlayer player = m_playerScript[i] as DyPlayer;		// プレイヤー以外は除外
				if (player != null) {
					if (availableList.Contains(player.CharacterID)) {
						player.PreloadRecovery();
						SingletonBehaviour<CharacterLoader>.Instance.Free(player.CharacterID);
					} else {
						SingletonBehaviour<CharacterLoader>.Instance.Unload(player.CharacterID);
					}
				}
				Destroy(m_playerScript[i].gameObject);
			}
			m_playerScript.Clear();

			// The dictionary is only read inside the loop and is cleared afterwards, so
			// enumerating Keys is not invalidated.
			foreach (int key in m_dicAnimator.Keys) {
				AnimatorData ad = m_dicAnimator[key];
				SingletonBehaviour<GameAssetManager>.Instance.Unload(ad.hash, true);
			}
			m_dicAnimator.Clear();
		}

		public void UnloadByQueue(List<int> charaList) {
			// Runs only on low-memory devices; elsewhere all models stay loaded.
			if (GameManager.isLowMemory == false) {
				return;
			}
			// Adds every loaded player missing from the queue, so characters loaded by other means
			// also become candidates for eviction.
			for (int i = 0; i < Count; ++i) {
				DyPlayerBase playerBase = GetPlayerScriptBaseByIndex(i);
				if (m_loadedList.Contains(playerBase.CharacterID) == false) {
					m_loadedList.Add(playerBase.CharacterID);
				}
			}
			// Drops IDs that are about to be requested (they are appended to the back at the end)
			// and IDs that no longer resolve to a DyPlayer, which also keeps event characters out
			// of the queue.
			for (int i = 0; i < m_loadedList.Count; ) {
				if (charaList.Contains(m_loadedList[i])) {
					m_loadedList.RemoveAt(i);
				} else if (GetPlayerScript(m_loadedList[i]) == null) {
					m_loadedList.RemoveAt(i);
				} else {
					++i;
				}
			}
			
			int newCount = 0;
			for (int i = 0; i < charaList.Count; ++i) {
				if (GetPlayerScript(charaList[i]) == null) {
					++newCount;
				}
			}
			// For example, with 5 loaded and charaList holding 3 IDs of which 2 are new, newCount
			// is 2 and removeCount is 5 + 2 - 6 = 1, so the oldest queued ID is unloaded.
			int removeCount = (Count + newCount) - LOW_MEMORY_PLAYER_MAX;
			if (removeCount > 0) {
				List<int> removeList = new List<int>(removeCount);
				int removeIndex = 0;
				while (removeIndex < removeCount) {
					// Stops early when the queue is empty, so the count can stay above the cap;
					// event characters, for example, still count but are never queued.
					if (m_loadedList.Count <= 0) {
						break;
					}
					if (GetPlayerScript(m_loadedList[0]) != null) {
						removeList.Add(m_loadedList[0]);
						++removeIndex;
					}
					m_loadedList.RemoveAt(0);
				}
				Unload(removeList);
			}

			// The requested IDs become the most recent entries and are evicted last.
			m_loadedList.AddRange(charaList);

		}

		//-----------------------------------------------------------------------------
		// タッチ制御系↓
		public class PlayerTouchInfo {
			public enum eParts {
				HEAD,
				BODY,
				LEG,
			}
			public DyPlayer player;
			public GameObject hitObj;
			public TouchInfo touch;
			public RaycastHit hit;

			public bool IsTouch {
				get { return touch != null; }
			}

			public bool IsHitPlayer {
				get { return player != null; }
			}

			public bool IsHitObj {
				get { return hitObj != null; }
			}
		}

		/// <summary>
		/// Reads only the first touch and casts 100 units against the Player and Item layers.
		/// result must be non-null, and player is looked up in the parents only for hits on layer
		/// 13.
		/// </summary>
		public void CheckTouch(ref PlayerTouchInfo result) {
			result.player = null;
			result.hitObj = null;

			TouchInfo touch = InputManager.Instance.GetTouchInfo(0);
			result.touch = touch;
			if (touch != null) {
				int layerMask = 1 << (LayerMask.NameToLayer("Player"));
				layerMask |= 1 << (LayerMask.NameToLayer("Item") & 0x1f);

				Ray ray = Camera.main.ScreenPointToRay(touch.nativePosition);
				if (Physics.Raycast(ray, out result.hit, 100, layerMask)) {
					result.hitObj = result.hit.collider.gameObject;

					if (result.hitObj.layer == 13) {
						// 落としたコライダー名が人型モデルみたいなので、念のため調べておく
						result.player = result.hitObj.GetComponentInParent<DyPlayer>();
					}
				}
			}
		}

		/// <summary>
		/// Creates the per-part colliders and disables the whole-body collider; DestroyHitObj
		/// reverses both, so the two calls are meant to be paired.
		/// </summary>
		public void InstantiateHitObj(DyPlayer player) {
			m_hitList.InstantiateHitObj(player.PlayerHit);
			player.PlayerHit.SetActiveWholeCollider(false);
		}

		public void InstantiateHitObj(DyPlayerHit playerHit) {
			m_hitList.InstantiateHitObj(playerHit);
		}

		public void DestroyHitObj(DyPlayer player) {
			player.PlayerHit.DestroyHitObj();
			player.PlayerHit.SetActiveWholeCollider(true);
		}

		//----
		private PlayerModel[] m_playerModel;
		[SerializeField]
		private GameObject m_modelRoot;			// プレイヤー用のプレハブ
		[SerializeField]
		private DyPlayerHitObjectList m_hitList;		// プレイヤーに反応するタッチコライダー一覧
		[SerializeField]
		private GameObject m_eventModelRoot;

		/// <summary>
		/// Holds one HitData per active touch, hit or not; HitCount counts only the touches that
		/// hit.
		/// </summary>
		public class PartsTouchInfo {
			public class HitData {
				public TouchInfo touch;
				/// <summary>
				/// Null when the touch hit nothing; GetHit, GetObj and FindPlayer read Value and
				/// throw InvalidOperationException in that case, so check IsHit first.
				/// </summary>
				private RaycastHit? hit;
				public bool flag = false;	// 汎用フラグ

				internal void SetHit(RaycastHit input) {
					this.hit = input;
				}

				public bool IsHit {
					get { return hit != null; }
				}

				public RaycastHit GetHit() {
					return hit.Value;
				}

				public GameObject GetObj() {
					return hit.Value.collider.gameObject;
				}

				public DyPlayer FindPlayer() {
					DyPlayer player = hit.Value.collider.gameObject.GetComponentInParent<DyPlayer>();
					return player;
				}
			}

			public int HitCount;
			public List<HitData> hitList = new List<HitData>(16);

			public bool IsTouch {
				get { return hitList.Count > 0; }
			}

			public int TouchCount {
				get { return hitList.Count; }
			}

			public bool IsHit {
				get { return HitCount > 0; }
			}

			public bool IsHitObj(string name) {
				for (int i = 0; i < hitList.Count; ++i) {
					HitData hitAll = hitList[i];
					if (hitAll.IsHit) {
						if (hitAll.GetObj().name == name) {
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Sets the flag on every hit with that name, not only the first one, and reports
			/// whether any matched.
			/// </summary>
			public bool SetHitObjFlag(string name) {
				bool find = false;
				for (int i = 0; i < hitList.Count; ++i) {
					HitData hitAll = hitList[i];
					if (hitAll.IsHit) {
						if (hitAll.GetObj().name == name) {
							hitAll.flag = true;
							find = true;
						}
					}
				}
				return find;
			}
		}

		private RaycastHit m_raycastHit;
		/// <summary>
		/// Rebuilds the list on every call; touches that miss are still added, so TouchCount counts
		/// all touches while HitCount counts only hits on the Player layer.
		/// </summary>
		public void CheckTouch(ref PartsTouchInfo result) {
			result.hitList.Clear();
			result.HitCount = 0;
			for (int i = 0; i < InputManager.Instance.TouchCount; ++i) {
				TouchInfo touch = InputManager.Instance.GetTouchInfo(i);
				PartsTouchInfo.HitData hitData = new PartsTouchInfo.HitData();
				hitData.touch = touch;

				int layerMask = 1 << (LayerMask.NameToLayer("Player"));

				Ray ray = Camera.main.ScreenPointToRay(touch.nativePosition);
				if (Physics.Raycast(ray, out m_raycastHit, 100, layerMask)) {
					hitData.SetHit(m_raycastHit);
					result.HitCount++;
				}
				result.hitList.Add(hitData);
			}
		}

		/// <summary>
		/// The argument is looked up as a CharacterID. The camera position is flattened to the
		/// player's height so the turn stays horizontal.
		/// </summary>
		public void RollToCamera(int index, float rollSpeed) {
			DyPlayerBase player = GetPlayerScriptBase(index);
			if (player != null) {
				Vector3 vec = Camera.main.transform.position;
				vec.y = player.Trans.position.y;
				player.SetRoll(vec, rollSpeed);
			}
		}

		public void RollToCamera(float rollSpeed) {
			for (int i = 0; i < m_playerScript.Count; ++i) {
				RollToCamera(m_playerScript[i].CharacterID, rollSpeed);
			}
		}

		/// <summary>
		/// Keeps one Counter per eTouchPoint from HEAD to WAIST; TOUCH_POINT_COUNT is 6, matching
		/// COUNT, and NONE has no counter.
		/// </summary>
		public class PartsTouchCounter {
			public enum eTouchPoint {
				HEAD,
				CHEEK,
				BREAST,
				SHOULDER,
				STOMACH,
				WAIST,
				COUNT,
				NONE = -1,
			}

			public static int TOUCH_POINT_COUNT = 6;

			private Counter[] m_touchCounter = new Counter[TOUCH_POINT_COUNT];
			private TouchInfo[] m_swipeTouch = new TouchInfo[TOUCH_POINT_COUNT];

			/// <summary>
			/// Swipe time accumulates while a part is touched; gaps shorter than EMPTY_LIMIT are
			/// bridged and added to the total, and longer gaps reset it. For example, 0.3 s
			/// touched, a 0.1 s gap, then a 0.016 s frame gives 0.416.
			/// </summary>
			private class Counter {
				private const float EMPTY_LIMIT = 0.2f;

				public void ResetSwipe() {
					m_touchTime = m_emptyTime = 0;
				}

				public void UpdateSwipe(float delta, TouchInfo touch) {
					if (touch != null) {
						m_touchTime += delta;
						m_touchTime += m_emptyTime;
						m_emptyTime = 0;
						m_swipePos = touch.nativePosition;
					} else if (m_touchTime > 0) {
						m_emptyTime += delta;
						if (m_emptyTime >= EMPTY_LIMIT) {
							m_touchTime = 0;
							m_emptyTime = 0;
						}
					}
				}

				public void ResetTap() {
					m_isTap = false;
				}

				/// <summary>
				/// Once set, the tap stays latched until ResetTap; it counts as a tap when the
				/// touch ends no more than 0.2 s after it began.
				/// </summary>
				public void UpdateTap(TouchInfo ti) {
					if (m_isTap) {
						return;
					}

					if (ti.isEnded) {
						m_isTap = ti.touchedTime <= EMPTY_LIMIT;
						m_tapPos = ti.nativePosition;
					}
				}

				private Vector3 m_tapPos;
				private Vector3 m_swipePos;
				private float m_touchTime;
				private float m_emptyTime;
				private bool m_isTap;

				public float TouchTime {
					get { return m_touchTime; }
				}

				public bool IsTouch {
					get { return m_touchTime > 0; }
				}

				public bool IsSwipe {
					get { return IsTouch ? m_touchTime > EMPTY_LIMIT : false; }
				}

				public Vector3 SwipePos {
					get { return m_swipePos; }
				}

				public bool IsTap {
					get { return m_isTap; }
				}

				public Vector3 TapPos {
					get { return m_tapPos; }
				}
			}

			public PartsTouchCounter() {
				for (int i = 0; i < m_touchCounter.Length; ++i) {
					m_touchCounter[i] = new Counter();
				}
			}

			public void Reset() {
				for (int i = 0; i < m_touchCounter.Length; ++i) {
					m_touchCounter[i].ResetSwipe();
					m_touchCounter[i].ResetTap();
				}
			}

			/// <summary>
			/// Taps are cleared at the start of every call, so IsTap is true only for the update in
			/// which the touch ended. Names are matched in order, so "hit_stomack_c" maps to
			/// STOMACH before the general "hit_stomack_" test maps the rest to WAIST. If several
			/// touches hit one part, the last one in the list drives its swipe.
			/// </summary>
			public void Update(PartsTouchInfo info) {
				for (int i = 0; i < m_touchCounter.Length; ++i) {
					m_touchCounter[i].ResetTap();
					m_swipeTouch[i] = null;
				}

				for (int i = 0; i < info.hitList.Count; ++i) {
					PartsTouchInfo.HitData hitAll = info.hitList[i];
					if (hitAll.IsHit) {
						GameObject obj = hitAll.GetObj();
						eTouchPoint point = eTouchPoint.NONE;
						if (obj.name.Equals("hit_head")) {
							point = eTouchPoint.HEAD;
						} else if (obj.name.Contains("hit_cheek_")) {
							point = eTouchPoint.CHEEK;
						} else if (obj.name.Equals("hit_breast")) {
							point = eTouchPoint.BREAST;
						} else if ((obj.name.Contains("hit_shoulder_") | obj.name.Contains("hit_arm_"))) {
							point = eTouchPoint.SHOULDER;
						} else if (obj.name.Equals("hit_stomack_c")) {
							point = eTouchPoint.STOMACH;
						} else if (obj.name.Contains("hit_stomack_")) {
							point = eTouchPoint.WAIST;
						}

						if (point != eTouchPoint.NONE) {
							m_swipeTouch[(int)point] = hitAll.touch;
							m_touchCounter[(int)point].UpdateTap(hitAll.touch);
						}
					}
				}
				// Every counter is updated, with null for parts that were not touched this frame,
				// so their gap timers advance.
				float delta = TimeWrapper.deltaTime;
				for (int i = 0; i < TOUCH_POINT_COUNT; ++i) {
					m_touchCounter[i].UpdateSwipe(delta, m_swipeTouch[i]);
				}
			}

			/// <summary>
			/// These accessors index the array directly; passing NONE (-1) or COUNT throws
			/// IndexOutOfRangeException.
			/// </summary>
			public float GetTouchTime(eTouchPoint point) {
				return m_touchCounter[(int)point].TouchTime;
			}

			public bool IsTouch(eTouchPoint point) {
				return m_touchCounter[(int)point].IsTouch;
			}

			public bool IsSwipe(eTouchPoint point) {
				return m_touchCounter[(int)point].IsSwipe;
			}

			public Vector3 SwipePos(eTouchPoint point) {
				return m_touchCounter[(int)point].SwipePos;
			}

			public bool IsTap(eTouchPoint point) {
				return m_touchCounter[(int)point].IsTap;
			}

			public Vector3 TapPos(eTouchPoint point) {
				return m_touchCounter[(int)point].TapPos;
			}
		}
	}
}
