/*
 * Entry menu for PvP. On start it makes sure the "pvp" message bank is loaded, then resets the PvP
 * database while keeping the joined event ID, or the one passed as the first transition argument.
 * On entry it asks the server for the ante-room state and moves to the play-event menu, locker
 * room, matching or battle, first rebuilding play data from the locker room when an entry exists.
 * A PVP_BATTLE_DATA_NOT_FOUND error leads to a battle-end request and a rerun of the same flow.
 */
namespace LandeLor.Game.Dy.Pvp
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using LanbeTix;
	using LanbeTix.Gfx;
	using LandeLor.Game.Common;
	using LandeLor.Net;

	public class RootMenu : BaseMenu
	{
		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());

			// テキスト読み込み
			if (!Singleton<MessageManager>.Instance.IsExistBank("pvp"))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.pvp);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}

			// 継続情報の更新
			PvpDatabase pdb = Database.Instance.pvp;

			// 参加中のイベントID
			int joinedEventID = pdb.joinedEventID;
			// A first transition argument overrides the stored event ID; it is cast to int.
			if ((TransitionArgs != null) && (0 < TransitionArgs.Length))
			{
				// 遷移時指定のイベントID
				joinedEventID = (int)TransitionArgs[0];
			}

			// DBの初期化
			pdb.ClearBattle();

			// イベント情報の復帰
			pdb.joinedEventID = joinedEventID;

			yield break;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Started without waiting, so the entry transition ends at once while Co_Execute runs
			// alongside.
			StartCoroutine(Co_Execute());
			yield break;
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}

		private IEnumerator Co_Execute()
		{
			GameManager.FadeIn(0.0f);

			// ロールバック
			if (IsBackTrans)
			{
				DyScene.Instance.PrevTransition();
			}
			else
			{
				// 参戦中ルーム取得
				PvpDatabase pdb = Database.Instance.pvp;
				NetPvpAnteRoom netAnteRoom = new NetPvpAnteRoom(pdb.joinedEventID);
				yield return StartCoroutine(Co_RequestNet(netAnteRoom));
				// If the request fails, the flow stops here without any transition.
				if (!isLatestRequestNetSuccess)
				{
					yield break;
				}

				// ユーザーリソースの削除
				DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;
				List<int> memList = new List<int>();
				for (int i = 0; i < pdb.lockerRoomStatus.memberCount; ++i)
				{
					int charaID = pdb.lockerRoomStatus.GetMemberByIndex(i).id;
					memList.Add(charaID);
				}
				// Unloads every loaded character except the locker room members.
				playerMgr.UnloadWithOut(memList);

				switch (netAnteRoom.retEntryState)
				{
					case PvpEntryState.None:
						// A positive ante-room event ID leads to the play-event menu with both
						// IDs; otherwise the locker room opens.
						if (0 < pdb.anteRoomEventID)
						{
							// エントリー然るべし
							int pvpEventID = pdb.joinedEventID;
							int eventID = pdb.anteRoomEventID;
							DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpPlayEvent, false, pvpEventID, eventID);
						}
						else
						{
							// 参戦前ルームへ
							DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpLockerRoom);
						}
						break;

					default:
						// データの復帰
						CharacterDatabase cdb = Database.Instance.chara;
						PvpPlayData playData = pdb.playData;
						PvpLockerRoomStatus lockerRoom = pdb.lockerRoomStatus;

						// Play data is rebuilt from the current user status, the leader and the
						// members in locker-room order.
						playData.Clear();
						pdb.userStatus.CopyTo(playData.playerStatus);
						playData.playerLeaderCharaID = lockerRoom.leaderCharaID;
						for (int i = 0; i < lockerRoom.memberCount; ++i)
						{
							int charaID = lockerRoom.GetMemberByIndex(i).id;
							CharacterData charaData = cdb.GetData_(charaID);
							playData.playerMemberList.Add(charaData);
						}

						// 参戦中
						if (netAnteRoom.retEntryState == PvpEntryState.AlreadyEntry)
						{
							// マッチング再開
							DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpMatching, false, true);
						}
						// 対人戦中
						else if (netAnteRoom.retEntryState == PvpEntryState.PlayBattle)
						{
							playData.enemyUserID = netAnteRoom.retEnemyUserID;
							playData.enemyIsNPC = netAnteRoom.retIsEnemyNPC;

							DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpBattle);
						}
						// Other entry states rebuild the play data but make no transition.
						break;
				}
			}
		}

		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

			PvpDatabase pdb = Database.Instance.pvp;

			// 対戦状態で無いと判断した場合の救済
			switch (_returnCode)
			{
				// Ends the battle on the server, then reruns Co_Execute to fetch the room state
				// again.
				case NetConst.ReturnCode.PVP_BATTLE_DATA_NOT_FOUND:
					// 終了リクエスト
					yield return StartCoroutine(Co_RequestNet(new NetPvpBattleEnd(pdb.joinedEventID)));

					// 終了していたらリトライ
					StartCoroutine(Co_Execute());
					break;
			}
		}
	}
}
