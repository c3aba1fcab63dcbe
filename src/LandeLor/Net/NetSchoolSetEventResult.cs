/*
 * Reports the outcome of one school event and parses four sections in fixed order: condition
 * changes, relation changes per character and partner, reward items, and the TP gained.
 * Friendliness and opposition arrive as integers scaled by 100 and are stored as floats.
 * GetEventType scans the parsed relations to classify the event.
 */
using System.Collections.Generic;
using System.Linq;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetSchoolSetEventResult : NetBase
	{
		/// <summary>
		/// These lists stay null until AnalyzeResult runs on a full response, and getTP stays 0.
		/// </summary>
		public List<ConditionData> conditionList;
		public List<RelationData> relationList;
		public List<ItemData> itemList;
		public int getTP;

		public NetSchoolSetEventResult(int eventID)
			: base("school/setEventResult")
		{
			this.reqEventID = eventID;
		}

		public int reqEventID
		{
			private get;
			set;
		}

		protected override void DoRequest()
		{
			this.AddParam(this.reqEventID);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (this.onlyCommonResponse) { return true; }

			var conditionRoot_ = this.NextResultArray();
			// Each list is sized from its array count, so an empty section gives an empty list.
			this.conditionList = new List<ConditionData>(conditionRoot_.Count);
			for (int i = 0; i < conditionRoot_.Count; i++)
			{
				var conditionAry_ = this.GetArrayElement(conditionRoot_, i);
				var conditionData_ = new ConditionData();
				conditionData_.charaId = (int)this.GetElementValue<long>(conditionAry_, 0);          // キャラクターID
				conditionData_.beforeCondition = (DyConst.Condition)(int)this.GetElementValue<long>(conditionAry_, 1); // 元々の調子
				conditionData_.afterCondition = (DyConst.Condition)(int)this.GetElementValue<long>(conditionAry_, 2); // 最終調子（元々と違えば変化）
				conditionData_.beforeState = (DyConst.CharacterState)(int)this.GetElementValue<long>(conditionAry_, 3); // もとの状態
				conditionData_.afterState = (DyConst.CharacterState)(int)this.GetElementValue<long>(conditionAry_, 4); // 最終状態（元々と違えば変化）
				this.conditionList.Add(conditionData_);
			}

			var relationsRoot_ = this.NextResultArray();
			this.relationList = new List<RelationData>(relationsRoot_.Count);
			for (int i = 0; i < relationsRoot_.Count; i++)
			{
				var relationsAry_ = GetArrayElement(relationsRoot_, i);
				var relation_ = new RelationData();
				relation_.charaId = (int)GetElementValue<long>(relationsAry_, 0); // キャラクターID
				var relationAry_ = this.GetArrayElement(relationsAry_, 1);
				// Each relation entry has the character ID at position 0 and its partner array at
				// position 1.
				relation_.partnerList = new List<RelationData.PartnerData>(relationAry_.Count);
				for (int j = 0; j < relationAry_.Count; j++)
				{
					var partnerAry_ = this.GetArrayElement(relationAry_, j);
					var partnerData = new RelationData.PartnerData();
					partnerData.charaId = (int)this.GetElementValue<long>(partnerAry_, 0);   // 相手の人
					// Dividing by 100f turns e.g. 1250 into 12.5; float division keeps the
					// fraction.
					partnerData.beforeFriendly = (this.GetElementValue<long>(partnerAry_, 1) / 100f);   // 前の好意
					partnerData.afterFriendly = (this.GetElementValue<long>(partnerAry_, 2) / 100f);    // 後の好意
					partnerData.beforeOpposition = (this.GetElementValue<long>(partnerAry_, 3) / 100f); // 前の反目
					partnerData.afterOpposition = (this.GetElementValue<long>(partnerAry_, 4) / 100f);  // 後の反目
					// Position 5 holds the new relation and position 6 the previous one, the
					// reverse of the before/after order of the other fields.
					partnerData.afterRelation = (DyConst.CharacterRelation)this.GetElementValue<long>(partnerAry_, 5);   // 後の関係性
					partnerData.beforeRelation = (DyConst.CharacterRelation)this.GetElementValue<long>(partnerAry_, 6);  // 前の関係性
					relation_.partnerList.Add(partnerData);

				}
				this.relationList.Add(relation_);
			}

			var rewardsRoot_ = NextResultArray();
			this.itemList = new List<ItemData>(rewardsRoot_.Count);
			for (int i = 0; i < rewardsRoot_.Count; i++)
			{
				var rewardAry_ = this.GetArrayElement(rewardsRoot_, i);
				var itemData_ = new ItemData();
				itemData_.itemID = (int)this.GetElementValue<long>(rewardAry_, 0);   // アイテムID
				itemData_.itemNum = (int)this.GetElementValue<long>(rewardAry_, 1);  // アイテム数
				// Only exactly 1 enables the popup.
				itemData_.usePopup = this.GetElementValue<long>(rewardAry_, 2) == 1; // ポップアップを使用する
				this.itemList.Add(itemData_);
			}
			// TP is the last value, read after all three arrays.
			this.getTP = (int)this.NextResultValue<long>(0);
			return true;
		}

		/// <summary>
		/// Returns on the first partner, in list order, whose opposition or friendliness rose;
		/// opposition is checked first, so a partner with both rises gives Opposition. Drops and
		/// unchanged values are ignored, and None comes back only if no partner rose. Example:
		/// friendliness 10 to 12 on the first partner and opposition 3 to 5 on a later one give
		/// Friendly. Throws if relationList is still null.
		/// </summary>
		public EventType GetEventType()
		{
			for (int i = 0; i < this.relationList.Count; i++)
			{
				var target_ = this.relationList[i];
				for (int j = 0; j < target_.partnerList.Count; j++)
				{
					var partner_ = target_.partnerList[j];
					if (partner_.beforeOpposition < partner_.afterOpposition)
					{
						return EventType.Opposition;
					}
					if (partner_.beforeFriendly < partner_.afterFriendly)
					{
						return EventType.Friendly;
					}
				}
			}
			return EventType.None;
		}

		// 調子データ
		public class ConditionData
		{
			public int charaId;
			/// <summary>
			/// Before and after pairs let callers detect a change by comparing them.
			/// </summary>
			public DyConst.Condition beforeCondition;
			public DyConst.Condition afterCondition;
			public DyConst.CharacterState beforeState;
			public DyConst.CharacterState afterState;
		}
		/// <summary>
		/// 関係データ
		/// </summary>
		public class RelationData
		{
			public int charaId;

			/// <summary>
			/// 相手リスト
			/// </summary>
			public List<PartnerData> partnerList;

			/// <summary>
			/// 相手データ
			/// </summary>
			public class PartnerData
			{
				public int charaId;
				public float beforeFriendly;
				public float afterFriendly;
				public float beforeOpposition;
				public float afterOpposition;
				/// <summary>
				/// 計算前の関係性
				/// </summary>
				public DyConst.CharacterRelation beforeRelation;
				/// <summary>
				/// 計算後の関係性
				/// </summary>
				public DyConst.CharacterRelation afterRelation;
			}
		}

		/// <summary>
		/// 報酬アイテムデータ
		/// </summary>
		public class ItemData
		{
			public int itemID;
			public int itemNum;
			public bool usePopup;
		}

		/// <summary>
		/// イベント種別
		/// </summary>
		public enum EventType
		{
			/// <summary>
			/// LE shares value 0 with Friendly, so the two compare equal, and None takes 2.
			/// </summary>
			Friendly = 0,
			Opposition = 1,
			None,
			LE = Friendly,	// 友好（仲良し）
		}
	}
}
