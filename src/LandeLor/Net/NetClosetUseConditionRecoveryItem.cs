/*
 * Uses a condition recovery item on one or more characters and stores the item's remaining count
 * afterwards. Callers set the content and cure types and add character IDs before sending.
 * DoRequest sends the two types followed by the ID array. AnalyzeResult reads the item ID and its
 * remaining quantity and writes that quantity into the user data.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
  public class NetClosetUseConditionRecoveryItem : NetBase
	{
		/// <summary>
		/// 呼び出しコンテンツタイプ値.
		/// </summary>
		public enum ContentsType
		{
			/// <summary>
			/// Both enums are sent as their integer values, so these numbers must stay in step with
			/// the endpoint.
			/// </summary>
			Illegal  = 0,
			Battle   = 1,
			Training = 2,
			Closet   = 3,
			School   = 4,
			Event    = 5,
		}

		/// <summary>
		/// 回復対象タイプ値.
		/// </summary>
		public enum CureType
		{
			Illegal = 0,
			Single  = 1,
			Multi   = 2,
		}

		public NetClosetUseConditionRecoveryItem() : base("closet/useConditionRecoveryItem"){
			reqContentsType = ContentsType.Illegal;
			reqCureType = CureType.Illegal;
			// The list is created up front so AddCharacter and DoRequest work even before any ID
			// is added.
			reqCharacterList = new List<int>();
		}

		/// <summary>
		/// 呼び出しコンテンツタイプ.
		/// </summary>
		public ContentsType reqContentsType{ get; set; }

		/// <summary>
		/// 回復対象タイプ.
		/// </summary>
		public CureType reqCureType{ get; set; }

		/// <summary>
		/// 回復キャラID配列.
		/// </summary>
		public List<int> reqCharacterList{ get; private set; }

		/// <summary>
		/// Duplicate IDs are ignored, and IDs keep the order in which they were first added.
		/// </summary>
		public void AddCharacter(int charaID){
			if(!reqCharacterList.Contains(charaID)){
				reqCharacterList.Add(charaID);
			}
		}

		/// <summary>
		/// Allows the same instance to be reused for a different set of characters.
		/// </summary>
		public void ClearCharacter(){
			reqCharacterList.Clear();
		}

		protected override void DoRequest()
		{
			AddParam( (int)reqContentsType );
			AddParam( (int)reqCureType );
			// The ID array follows the two scalars and may be sent empty.
			List<object> list = AddArray();
			for( int i = 0; i < reqCharacterList.Count; ++i )
			{
				list.Add( reqCharacterList[i] );
			}
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			// The item ID is read first, then its remaining quantity.
			int recoveryItemID = (int)NextResultValue<long>( 0 );
			int recoveryItemQuantity = (int)NextResultValue<long>( 1 );

			ApplyToDatabase( recoveryItemID, recoveryItemQuantity );

			return true;
		}

		/// <summary>
		/// ドメインに反映.
		/// </summary>
		private void ApplyToDatabase( int itemID_, int itemQuantity_ )
		{
			//回復に使用したアイテムの残数を上書き.
			UserData userData = SingletonBehaviour<Database>.Instance.user;
			// The server's count replaces the local value outright rather than being subtracted
			// from it.
			userData.SetOwnDataQuantity( itemID_, itemQuantity_ );
		}
	}
}
