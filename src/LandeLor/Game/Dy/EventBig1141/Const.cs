/*
 * Constants for the 1141 event: the normal quest's event and stage ids, the message bank name and
 * sheet, and the result types. An extension method maps the network event type onto those result
 * types.
 */
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141
{
	public static class Const
	{
		public const int NormalQuestEventID = 1141;

		public const string NormalQuestStageID = "B_01_001_N_1141";

		public const string MSG_BANK_NAME = "big_event_1141";
		public const MessageLoader.eSheet MSG_BANK_SHEET = MessageLoader.eSheet.big_event_1141;



		//キャンパス演習
		public enum eResultType
		{
			MonsterBattle,		//モンスター戦
			MonsterBattleR,		//モンスター戦 (らんだむ)
			Skeleton,			//骸骨
			EscapeTrap,			//逃走トラップ
			BossBattle,			//ボス戦
		};

		public static eResultType ToMenuEnum(this NetCampusExecute.EventType _netEvent)
		{
			switch(_netEvent)
			{
			case NetCampusExecute.EventType.MonsterBattle: return eResultType.MonsterBattle;
			case NetCampusExecute.EventType.MonsterBattleR: return eResultType.MonsterBattleR;
			case NetCampusExecute.EventType.Skeleton: return eResultType.Skeleton;
			case NetCampusExecute.EventType.EscapeTrap: return eResultType.EscapeTrap;
			case NetCampusExecute.EventType.BossBattle: return eResultType.BossBattle;
			// Any network value not listed above falls back to MonsterBattle.
			default: return eResultType.MonsterBattle;
			}
		}
	}
}
