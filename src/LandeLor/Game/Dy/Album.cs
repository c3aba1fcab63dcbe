/*
 * Root album menu that owns the shared AlbmTempDatabase. On a forward entry, it requests the
 * owned-character list and waits for it. It then reads an optional character ID from the first
 * transition argument and records that ID, with doRequest set, in the shared database. Finally it
 * moves to the AlbumList menu. On a back entry, it only steps to the previous transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アルバム：メニュー
	/// </summary>
	public class Album : TransitionRoot
	{
		AlbmTempDatabase	m_tempDatabase = new AlbmTempDatabase();
		public AlbmTempDatabase	tempDatabase {
			get { return m_tempDatabase; }
		}

		protected override IEnumerator ExecuteEntryTransition ()
		{
			if (IsBackTrans) {
				DyScene.Instance.PrevTransition (true, null);
			} else {
				// 所持キャラクターリストを取得.
				yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(new NetClosetGetCharacterList() ));
				int selectedCharacterID = -1;
				UIAssetManager.Type menu = UIAssetManager.Type.StudentCharacterSelect;
				if (TransitionArgs != null) {
					int index = 0;
					if (index < TransitionArgs.Length) {
						// A first argument that isn't an int leaves the character ID at -1.
						if (TransitionArgs[index] is int) {
							selectedCharacterID = (int)TransitionArgs[index];
						}
					}
				}
				tempDatabase.doRequest = true;
				tempDatabase.characterID = selectedCharacterID;
				DyScene.Instance.MenuTransition (UIAssetManager.Type.AlbumList, false, null);
			}
		}

		protected override IEnumerator ExecuteExitTransition ()
		{
			yield break;
		}
	}
}
