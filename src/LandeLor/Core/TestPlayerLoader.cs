/*
 * Test-scene helper that builds a character model from the m_modelRoot template under this object.
 * It loads the meshes through the shared CharacterLoader in a coroutine, then activates the model
 * and publishes it as Player. IsLoading is set before the coroutine starts and cleared only after
 * Player is assigned, so callers can poll it.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Core
{
	/// <summary>
	/// テストシーン用のキャラクター読み込み. シーンに置いておき、Find で取得する.
	/// ChangeCharacter でキャラクターのモデルを読み込み直し、Player に置く.
	/// </summary>
	public class TestPlayerLoader : MonoBehaviour
	{
		/// <summary>DyPlayer と PlayerModelController を持つモデルのひな形.</summary>
		[SerializeField]
		GameObject m_modelRoot;

		/// <summary>読み込むコスチューム.</summary>
		[SerializeField]
		int m_costumeId;

		[SerializeField]
		int m_costumeLv = 1;

		/// <summary>読み込んだキャラクター(読み込み前は null).</summary>
		public DyPlayer Player { get; private set; }

		/// <summary>読み込み中か.</summary>
		public bool IsLoading { get; private set; }

		/// <summary>シーンに置かれたローダーを返す.</summary>
		public static TestPlayerLoader Find()
		{
			return FindObjectOfType<TestPlayerLoader>();
		}

		/// <summary>キャラクターを読み込み直す.</summary>
		public void ChangeCharacter(int characterId)
		{
			IsLoading = true;
			StartCoroutine(Co_Load(characterId));
		}

		IEnumerator Co_Load(int characterId)
		{
			// The previous character is unloaded and cleared first, so Player stays null for the
			// whole load.
			if (null != Player)
			{
				Player.Unload();
				Player = null;
			}

			GameObject rootObj = Instantiate(m_modelRoot) as GameObject;
			rootObj.name = "model_" + characterId.ToString("D4");
			rootObj.transform.SetParent(transform, false);
			// The copy stays inactive while assets stream in, and is shown only after the model is
			// assembled.
			rootObj.SetActive(false);

			DyPlayer player = rootObj.GetComponent<DyPlayer>();
			PlayerModelController ctrl = rootObj.GetComponent<PlayerModelController>();
			player.CharacterID = characterId;

			CharacterLoader loader = SingletonBehaviour<CharacterLoader>.Instance;
			// The same id is passed as both character and costume owner. The costume level from
			// the inspector defaults to 1.
			loader.LoadByCostumeId(ctrl, characterId, characterId, m_costumeId, m_costumeLv, CharacterLoader.LoadMode.High);
			// This waits on the singleton's single isLoading flag, which is cleared when the
			// loader's coroutine finishes or is cancelled.
			while (loader.isLoading)
			{
				yield return null;
			}

			rootObj.SetActive(true);
			player.Setup(ctrl, true);
			player.Trans.rotation = Quaternion.identity;

			Player = player;
			IsLoading = false;
		}
	}
}
