using System;
using System.Text;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Net;
using UnityEngine;

namespace LandeLor.Tests
{
	/// <summary>
	/// The game's resident objects as the GameManager prefab holds them, built in code: GameManager with its prefabs,
	/// the master Database and the managers that live beside them.
	/// </summary>
	public static class GameWorld
	{
		/// <summary>Builds the GameManager prefab and starts it through GameManager.Create, as a scene does.</summary>
		public static GameManager Start()
		{
			Prefab.overrides["GameManager.popupPrefab"] = owner => Prefab.Build<PopupWindow>("PopupWindow").gameObject;
			GameManager prefab = Prefab.Build<GameManager>("GameManagerPrefab");
			GameObject go = prefab.gameObject;
			go.AddComponent<ResumeTimeoutWatcher>();
			go.AddComponent<NetController>();
			go.AddComponent<MessageLoader>();
			go.AddComponent<GameAssetManager>();
			Prefab.Wire(go.AddComponent<Database>(), 2);
			GameManager.Create(go);
			return GameManager.Instance;
		}

		/// <summary>Writes a message sheet (label TAB text per line) where MessageLoader reads it from Resources.</summary>
		public static void WriteMessageSheet(GameTest test, string sheet, params string[] lines)
		{
			test.WriteResourceText("Message/message_" + sheet + "_jp_00000000", ".txt", string.Join("\n", lines));
		}
	}
}
