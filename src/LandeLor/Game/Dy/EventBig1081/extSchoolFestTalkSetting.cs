/*
 * Only the Student talk type has a response; Teacher and any other value give false.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1081 {
	public static class extSchoolFestTalkSetting {
		public static bool IsExistResponse(this TalkSetting.eTalkType _e) {
			switch(_e) {
			case TalkSetting.eTalkType.Student:
				return true;
			case TalkSetting.eTalkType.Teacher:
			default:
				break;
			}

			return false;
		}
	}
}
