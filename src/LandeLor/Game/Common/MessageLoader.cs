/*
 * Request runs a coroutine that first drops the sheet's existing bank and waits until both loaders
 * are idle. It then loads the system sheet from Resources and every other sheet through
 * GameAssetManager. The load callback registers the text bytes under the enum value's name. The
 * GameAssetManager handle is kept in m_hash and unloaded the next time IsLoading reads as false.
 * CoroutineLoad wraps this for callers that only need the bank present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
/// <summary>
/// Loads the message sheets (TextAssets "message_&lt;sheet&gt;_jp_00000000": system from Resources, the others from
/// bundles) and registers each as a LanbeTix.MessageManager bank named after the sheet. A sheet is UTF-8 text,
/// one message per line: label TAB column0 TAB column1 ... (\n, \t, \\ stand for a line break, a tab, a backslash;
/// empty lines and lines starting with # are skipped).
/// </summary>
public class MessageLoader : LanbeTix.SingletonBehaviour<MessageLoader>, IDisposable
{
	public enum eSheet
	{
		system,
		common,
		day,
		day_event,
		battle,
		battle_chr,
		item,
		skill,
		training,
		quest,
		quest_chara,
		cut_scene,
		tutorial,
		ng,
		big_event_1001,
		big_event_1011,
		big_event_1021,
		big_event_1041,
		big_event_1051,
		pic_event_3001,
		pic_event_3002,
		pic_event_3003,
		pic_event_3004,
		pic_event_3005,
		big_event_1061,
		big_event_1071,
		big_event_1081,
		big_event_1091,
		big_event_1101,
		big_event_1111,
		big_event_1121,
		big_event_1131,
		big_event_1141,
		big_event_1151,
		big_event_1161,
		pvp,
		point_exchange,
	};
	public readonly int SHEET_COUNT = LanbeTix.Utility.EnumCount<eSheet>();
	/// <summary>
	/// Indexed by (int)eSheet, so entries must stay in enum order; e.g. eSheet.item is 6 and maps
	/// to "message_item_jp_00000000".
	/// </summary>
	static string[] s_fileName = {
		"message_system_jp_00000000",
		"message_common_jp_00000000",
		"message_day_jp_00000000",
		"message_day_event_jp_00000000",
		"message_shooter_jp_00000000",
		"message_shooter_chr_jp_00000000",
		"message_item_jp_00000000",
		"message_skill_jp_00000000",
		"message_training_jp_00000000",
		"message_quest_jp_00000000",
		"message_quest_chara_jp_00000000",
		"message_cut_scene_jp_00000000",
		"message_tutorial_jp_00000000",
		"message_ng_jp_00000000",
		"message_big_event_1001_jp_00000000",
		"message_big_event_1011_jp_00000000",
		"message_big_event_1021_jp_00000000",
		"message_big_event_1041_jp_00000000",
		"message_big_event_1051_jp_00000000",
		"message_pic_event_3001_jp_00000000",
		"message_pic_event_3002_jp_00000000",
		"message_pic_event_3003_jp_00000000",
		"message_pic_event_3004_jp_00000000",
		"message_pic_event_3005_jp_00000000",
		"message_big_event_1061_jp_00000000",
		"message_big_event_1071_jp_00000000",
		"message_big_event_1081_jp_00000000",
		"message_big_event_1091_jp_00000000",
		"message_big_event_1101_jp_00000000",
		"message_big_event_1111_jp_00000000",
		"message_big_event_1121_jp_00000000",
		"message_big_event_1131_jp_00000000",
		"message_big_event_1141_jp_00000000",
		"message_big_event_1151_jp_00000000",
		"message_big_event_1161_jp_00000000",
		"message_pvp_jp_00000000",
		"message_point_exchange_jp_00000000",
	};
	public static string GetFileName(eSheet sheet)
	{
		return s_fileName[(int)sheet];
	}

	/// <summary>
	/// Set before each load and read by LoadResources or LoadGameAsset, so it names the bank they
	/// register.
	/// </summary>
	string m_bankName;
	int m_hash;
	public bool IsLoading {
		get {
			bool b = LanbeTix.SingletonMonoBehaviour<LanbeTix.ResourcesManager>.Instance.isLoading
				||   LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.isLoading;
			// Reading this property has a side effect: once both loaders are idle, the asset
			// loaded for a non-system sheet is unloaded by its hash and m_hash is reset, so its
			// bytes must already have been registered.
			if (!b && m_hash != 0) {
				LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Unload(m_hash, true);
				m_hash = 0;
			}
			return b;
		}
	}
	public void Request(eSheet sheet)
	{
		StartCoroutine(Co_Request(sheet));
	}
	IEnumerator Co_Request(eSheet sheet)
	{
		// Releasing first means IsExistBank reports false for this sheet until the new bytes are
		// registered.
		Release(sheet);
		while (IsLoading) {
			yield return null;
		}
		m_bankName = sheet.ToString();
		if (sheet == eSheet.system) {
			// Resources loads leave no GameAssetManager hash, so there is nothing for IsLoading to
			// unload later.
			m_hash = 0;
			LanbeTix.SingletonMonoBehaviour<LanbeTix.ResourcesManager>.Instance.Request("Message/" + s_fileName[(int)sheet], LoadResources);
			LanbeTix.SingletonMonoBehaviour<LanbeTix.ResourcesManager>.Instance.Load();
		} else {
			while (LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
				yield return null;
			}
			// The callback is set on the shared GameAssetManager right before Load, so the loaded
			// objects reach this loader.
			LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = LoadGameAsset;
			m_hash = LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.Message, (int)sheet);
		}
	}
	bool LoadResources(LanbeTix.FileResultObject fro)
	{
		TextAsset ta = fro.unityObject as TextAsset;
		LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.RegisterBank(m_bankName, ta.bytes);
		LanbeTix.SingletonMonoBehaviour<LanbeTix.ResourcesManager>.Instance.Unload(fro.unityObject);
		return true;
	}
	IEnumerator LoadGameAsset(UnityEngine.Object[] objlist)
	{
		// Only the first loaded object is read, and it is taken as the sheet's TextAsset.
		TextAsset ta = objlist[0] as TextAsset;
		LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.RegisterBank(m_bankName, ta.bytes);
		yield break;
	}
	public void Dispose()
	{
	}
	public void Release(eSheet sheet)
	{
		LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.ReleaseBank(sheet.ToString());
	}
	public void ReleaseWithout(params eSheet[] sheets)
	{
		// Casting the loop index to eSheet relies on the enum's implicit values 0, 1, 2 and so on.
		// Every sheet not passed in has its bank released, e.g. ReleaseWithout(eSheet.system,
		// eSheet.common) keeps only those two.
		for (int i = 0; i < SHEET_COUNT; i++) {
			eSheet s = (eSheet)i;
			if (!LanbeTix.ArrayExtension.Contains(sheets, s)) {
				Release(s);
			}
		}
	}
	public void ReleaseWithout(eSheet sheet)
	{
		ReleaseWithout(new[]{ sheet });
	}

	public static IEnumerator CoroutineLoad(eSheet sheet)
	{
		// Loads only when no bank with the sheet's name exists, so a registered bank is reused as
		// is. The wait ends when IsLoading turns false, which also unloads the loaded asset.
		if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank(sheet.ToString())) {
			LanbeTix.SingletonBehaviour<MessageLoader>.Instance.Request(sheet);
			while (LanbeTix.SingletonBehaviour<MessageLoader>.Instance.IsLoading) {
				yield return null;
			}
		}
	}
}
}
