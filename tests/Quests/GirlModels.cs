using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Start;
using UnityEngine;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Placeholder 3D art of the girls, as blank as the art allows: a girl's costume body (PlayerModel with its joints),
	/// head (facial animation) and the menu's body animation, put where GameAssetManager finds loaded bundles.
	/// Without a costume master every girl wears the same ownerless costume (owner -1), whose art is shared: a load
	/// cancelled while it is the only user unloads it (a test waits for the models before it changes a team).
	/// </summary>
	public static class GirlModels
	{
		/// <summary>The girl's art for costume 0 (body and head) and the body animation of the index (call after the app started).</summary>
		public static void Put(int girl, int bodyAnim)
		{
			GameObject body = Engine.NewPrefab("body");
			Prefab.Wire(body.AddComponent<PlayerModel>(), 2);
			GameObject head = Head();
			foreach (GameAssetManager.AssetQuality quality in new[] { GameAssetManager.AssetQuality.High, GameAssetManager.AssetQuality.Low })
			{
				for (int size = 0; size < 3; size++)
				{
					for (int bust = 0; bust < 3; bust++)
					{
						// (A costume the master DB doesn't know has no owner: -1.)
						TestArt.PutArt(GameAssetManager.FileType.CharaCostumeMesh, -1, 0, new[] { size, bust }, quality, body);
					}
				}
				TestArt.PutArt(GameAssetManager.FileType.CharaCostumeTex, -1, 0, new[] { 0 }, quality, new Texture2D(1, 1));
				TestArt.PutArt(GameAssetManager.FileType.CharaHead, girl, 0, null, quality, head);
				TestArt.PutArt(GameAssetManager.FileType.CharaPersonal, girl, 0, null, quality, new Texture2D(1, 1));
			}
			TestArt.PutArt(GameAssetManager.FileType.CharaAnim, 0, bodyAnim, null, GameAssetManager.AssetQuality.High, RuntimeAnimatorController.Create("menu", new AnimationClip[0]));
		}

		/// <summary>A girl's head: the facial animation on its nodes.</summary>
		public static GameObject Head()
		{
			GameObject head = Engine.NewPrefab("head");
			PlayerFacialAnimation facial = head.AddComponent<PlayerFacialAnimation>();
			facial.defaultTforms = FacialNodes(head.transform, "facial_default");
			facial.facialTforms = FacialNodes(head.transform, "facial");
			Prefab.Wire(facial, 2);
			return head;
		}

		/// <summary>The facial animation's nodes (the three facial nulls and the face joints) under a new child.</summary>
		static PlayerFacialTransforms FacialNodes(Transform head, string name)
		{
			GameObject root = new GameObject(name);
			root.transform.SetParent(head, false);
			foreach (string node in new[] { "anNULL_facial_1", "anNULL_facial_2", "anNULL_facial_3", "JNT_f_eyebrow_end_L", "JNT_f_eyebrow_end_R",
				"JNT_f_eyebrow_start_L", "JNT_f_eyebrow_start_R", "JNT_f_eyelid_L", "JNT_f_eyelid_R", "JNT_f_mouth" })
			{
				new GameObject(node).transform.SetParent(root.transform, false);
			}
			PlayerFacialTransforms nodes = root.AddComponent<PlayerFacialTransforms>();
			nodes.SearchTransform(root.transform);
			return nodes;
		}
	}
}
