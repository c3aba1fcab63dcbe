using System;
using System.Collections;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using UnityEngine;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Placeholder 3D art of the girls, as blank as the art allows: the player object the Day scene's player manager
	/// copies for each girl (DyPlayer on a model controller), and a girl's costume body (PlayerModel with its joints),
	/// head (facial animation) and the menu's body animation, put where GameAssetManager finds loaded bundles.
	/// </summary>
	public static class GirlModels
	{
		/// <summary>The player object of DyPlayerManager (call before the app starts: the Day scene is built with it).</summary>
		public static void UsePlayerObject()
		{
			Prefab.overrides["DyPlayerManager.m_modelRoot"] = owner =>
			{
				GameObject go = Engine.NewPrefab("PlayerObject");
				go.AddComponent<PlayerModelController>();
				Prefab.Wire(go.AddComponent<DyPlayerHit>(), 2);
				Prefab.Wire(go.AddComponent<DyPlayer>(), 2);
				go.transform.Find("m_shadowProjecter").gameObject.AddComponent<Projector>();
				return go;
			};
		}

		/// <summary>The girl's art for the costume body and head 0 and the body animation of the index (call after the app started).</summary>
		public static void Put(int girl, int bodyAnim)
		{
			GameObject body = Engine.NewPrefab("body");
			Prefab.Wire(body.AddComponent<PlayerModel>(), 2);
			GameObject head = Engine.NewPrefab("head");
			Prefab.Wire(head.AddComponent<PlayerFacialAnimation>(), 2);
			foreach (GameAssetManager.AssetQuality quality in new[] { GameAssetManager.AssetQuality.High, GameAssetManager.AssetQuality.Low })
			{
				for (int size = 0; size < 3; size++)
				{
					for (int bust = 0; bust < 3; bust++)
					{
						PutBundle(GameAssetManager.FileType.CharaCostumeMesh, girl, 0, new[] { size, bust }, quality, body);
					}
				}
				PutBundle(GameAssetManager.FileType.CharaHead, girl, 0, null, quality, head);
			}
			PutBundle(GameAssetManager.FileType.CharaAnim, 0, bodyAnim, null, GameAssetManager.AssetQuality.High, RuntimeAnimatorController.Create("menu", new AnimationClip[0]));
		}

		/// <summary>Puts assets where GameAssetManager finds the loaded bundle of the path its arguments make.</summary>
		static void PutBundle(GameAssetManager.FileType type, int main, int sub, int[] args, GameAssetManager.AssetQuality quality, params UnityEngine.Object[] assets)
		{
			GameAssetManager manager = GameAssetManager.Instance;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			Type infoType = typeof(GameAssetManager).GetNestedType("AssetCacheInfo", BindingFlags.NonPublic);
			object info = Activator.CreateInstance(infoType);
			string path = manager.GetPath(type, main, sub, args, quality);
			infoType.GetField("assetObjects", flags).SetValue(info, assets);
			infoType.GetField("assetBundle", flags).SetValue(info, AssetBundle.LoadFromMemory(EmptyZip()));
			infoType.GetField("assetName", flags).SetValue(info, path);
			IDictionary cache = (IDictionary)typeof(GameAssetManager).GetField("mAssetCacheDic", flags).GetValue(manager);
			cache[path.GetHashCode()] = info;
		}

		static byte[] EmptyZip()
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true).Dispose();
			return ms.ToArray();
		}
	}
}
