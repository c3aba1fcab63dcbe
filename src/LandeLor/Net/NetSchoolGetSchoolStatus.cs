/*
 * Fetches the school state and writes it into the school and character databases in result order:
 * time slot, salary flag, per-character status, voluntary training entries and phase participants.
 * Character entries whose ID is not in the character database are skipped, while the training and
 * participant lists are cleared and rebuilt from the response.
 */
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetSchoolGetSchoolStatus : NetBase
	{
		public NetSchoolGetSchoolStatus()
			: base("school/getSchoolStatus")
		{
		}
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (this.onlyCommonResponse) { return true; }
			SchoolDatabase schoolDB = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			CharacterDatabase charaDB = LanbeTix.SingletonBehaviour<Database>.Instance.chara;

			// The received value is shifted down by one before the enum cast: 1 becomes eTime 0, 3
			// becomes 2.
			schoolDB.currentTime = (Game.Dy.DyConst.eTime)((int)((long)this.NextResultValue<long>(0) - 1L));  //  現在の時間帯
			// Any positive value counts as paid, 0 or less as unpaid; the fallback passed here is
			// 1, not 0.
			schoolDB.paidSalary = 0 < this.NextResultValue<long>(1);          //  給料を受給済のフラグ。0:未受給 1:受給済
			var root_ = NextResultArray();

			//  以下、参加キャラのステータス
			for (int i = 0; i < root_.Count; i++)
			{
				var curr_ = this.GetArrayElement(root_, i);
				int characterID_ = (int)this.GetElementValue<long>(curr_, 0);   //  キャラクターID
				CharacterData data_ = charaDB.GetData_(characterID_);
				if (data_ != null)
				{
					data_.condition = (Game.Dy.DyConst.Condition)(int)this.GetElementValue<long>(curr_, 1);   //  現在のコンディション
					data_.attendance = (Game.Dy.DyConst.AttendanceType)(int)this.GetElementValue<long>(curr_, 2); //  出欠種類
					data_.state = (Game.Dy.DyConst.CharacterState)(int)this.GetElementValue<long>(curr_, 3); //  現在の行動状態
					data_.groupMax = (int)this.GetElementValue<long>(curr_, 4);  // 現在のグループ最大人数
					data_.money = this.GetElementValue<long>(curr_, 5);       //  現在の所持金額
					data_.eventCondition = (Game.Dy.DyConst.EventCondition)(int)this.GetElementValue<long>(curr_, 6); //  発生イベント条件
				}
			}

			schoolDB.voluntarilyTrainingList.Clear();
			//  以下、自主トレーニング情報
			var voluntarilys_ = NextResultArray();
			for (int i = 0; i < voluntarilys_.Count; i++)
			{
				var curr_ = this.GetArrayElement(voluntarilys_, i);
				var voluntarilyData_ = new NetVoluntarilyTrainingData();
				voluntarilyData_.characterID = (int)GetElementValue<long>(curr_, 0); //  参加キャラクターID
				voluntarilyData_.trainingID = (int)GetElementValue<long>(curr_, 1);  //  トレーニングID
				voluntarilyData_.supportCharacterID = (int)GetElementValue<long>(curr_, 2);  //  サポートキャラクターID
				schoolDB.voluntarilyTrainingList.Add(voluntarilyData_);
			}

			schoolDB.entryCharaList.Clear();
			//  以下、フェーズ参加キャラ
			var phaseCharactors_ = NextResultArray();
			for (int i = 0; i < phaseCharactors_.Count; i++)
			{
				// Unlike the arrays above, participant entries are plain values read straight from
				// the array, not nested arrays.
				int characterID_ = (int)GetElementValue<long>(phaseCharactors_, i);
				schoolDB.entryCharaList.Add(characterID_);
			}

			return true;
		}
	}
}
