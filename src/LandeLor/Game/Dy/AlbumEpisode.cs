/*
 * Child menu that shows one character's episode album. Setup connects the view's click callbacks
 * to this menu. Entry rebuilds the view from the character and album in the shared temp database,
 * waits for the rebuild, then plays the main and sub appear transitions one after the other. Exit
 * plays the leave transitions in reverse order, and only while the menu is visible. Play records
 * the selected episode and moves to AlbumReplay with the album mode and the episode's event ID.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アルバムメニューを指定したキャラクターで開く
	/// </summary>
	public class AlbumEpisode : AlbumChild
	{
		private AlbmEpsdView m_myView = null;
		private int mCharacterID;
		private AlbmEpsdView myView {
			get {
				if (m_myView == null) {
					m_myView = m_menuView as AlbmEpsdView;
				}
				return m_myView;
			}
		}

		protected override IEnumerator ExecuteSetup ()
		{
			yield return StartCoroutine (base.ExecuteSetup ());
			myView.onClickBack = OnClick_Back;
			myView.onClickPlay = OnClick_Play;
			myView.onClickEpisode = OnClick_Episode;
		}

		protected override IEnumerator ExecuteEntryTransition ()
		{
			myView.Rebuild (tempDatabase.characterID, tempDatabase.selectAlbumData);
			mCharacterID = tempDatabase.characterID;
			// Rebuild runs as a coroutine on the view, so the menu polls isRebuild each frame
			// before appearing.
			while (myView.isRebuild) {
				yield return null;
			}

			myView.AppearMain ();
			while (myView.isPlayTransition) {
				yield return null;
			}

			myView.AppearSub ();
			while (myView.isPlayTransition) {
				yield return null;
			}
		}

		protected override IEnumerator ExecuteExitTransition ()
		{
			if (IsVisible) {
				myView.LeaveSub ();
				while (myView.isPlayTransition) {
					yield return null;
				}

				myView.LeaveMain ();
				while (myView.isPlayTransition) {
					yield return null;
				}
			}
		}

		public void OnClick_Episode(int index)
		{
			myView.SelectEpisode(index);
		}

		public void OnClick_Play()
		{
			// The index comes from the view, which holds the last valid selection or 0.
			tempDatabase.selectEpisodeIndex = myView.selectedEpisodeIndex;
			NetAlbumData.Mode albumMode = tempDatabase.selectAlbumData.albumMode;
			int evnetID = tempDatabase.selectAlbumData.episodeList[tempDatabase.selectEpisodeIndex].eventID;

			// 回想シーンへ.
			DyScene.Instance.MenuTransition (Common.UIAssetManager.Type.AlbumReplay, true, new object[]{ albumMode, evnetID });
		}
	}
}
