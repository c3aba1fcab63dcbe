/*
 * Executes a training run via training/execute and applies its outcome locally. Callers construct
 * it with the character, training, support character and voluntary flag, add support items through
 * AddSupportItem, then send. AnalyzeResult reads the success type, training points, stat and skill
 * gains, experience and level, plus an optional crystal block. ApplyDatabase then deducts the used
 * support items, stores the new training points and, for an equipped crystal from a goal training,
 * adds its boosts to the character's status.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// 育成実行
	public class NetTrainingResult : NetBase
	{
		private const int INVALID_CHARACTER_ID	= -1;
		private const int INVALID_ITEM_ID		= 0;

		/// <summary>
		/// Stays null unless the response's crystal array is non-empty, and retIsGoalTraining
		/// depends on it.
		/// </summary>
		public NetCrystalData retCrystalData = null;

		public NetTrainingResult() : this( -1, -1, -1, false )
		{
		}

		public NetTrainingResult( int characterID, int trainingID, int supportCharacterID, bool isVoluntarily ) : base( "training/execute" )
		{
			this.reqCharacterID			= characterID;
			this.reqTrainingID			= trainingID;
			this.reqSupportCharacterID	= supportCharacterID;
			this.reqSupportItemDic		= new Dictionary<int, int>();
			this.reqIsVoluntarily		= isVoluntarily;
		}

		public int reqCharacterID			{ get; set; }
		public int reqTrainingID			{ get; set; }

		public int reqSupportCharacterID	{ get; set; }
		/// <summary>
		/// This is private, so AddSupportItem is the only way to fill it. The quantities are never
		/// sent and are used only when ApplyDatabase deducts owned items.
		/// </summary>
		private Dictionary<int, int> reqSupportItemDic{ get; set; }	// key:ID, value:quantity

		public bool reqIsVoluntarily		{ get; set; }

		public int retTP					{ get; private set; }

		public int retGainedPower			{ get; private set; }
		public int retGainedPhysical		{ get; private set; }
		public int retGainedMental			{ get; private set; }
		public int retGainedGirlPower		{ get; private set; }

		public int retGainedSkillID			{ get; private set; }
		public int retGainedSkillProp		{ get; private set; }

		public int retAcquiredExp			{ get; private set; }
		public int retResultExp				{ get; private set; }
		public int retResultLv				{ get; private set; }

		/// <summary>
		/// Stays at Normal until a full response is parsed.
		/// </summary>
		public TrainingSuccessType retSuccessType = TrainingSuccessType.Normal;


		public bool retIsGoalTraining {		
			get{
				return ( this.retCrystalData != null );
			}
		}

		/// <summary>
		/// Rejects an ID already present and keeps the first quantity. Adding ID 7 with 2 and then
		/// with 5 keeps 2, and the second call returns false.
		/// </summary>
		public bool AddSupportItem( int id, int quantity )
		{
			if( !this.reqSupportItemDic.ContainsKey( id ) ) {
				this.reqSupportItemDic.Add( id, quantity );
				return true;
			}
			Debug.LogWarning( "don't additive support item." );
			return false;
		}

		protected override void DoRequest()
		{
			// Any negative support ID is sent as INVALID_CHARACTER_ID, so -5 goes out as -1.
			int supportCharacterID = this.reqSupportCharacterID;
			if( supportCharacterID < 0 ) {
				supportCharacterID = INVALID_CHARACTER_ID;
			}

			AddParam( this.reqCharacterID );
			AddParam( this.reqTrainingID );
			AddParam( supportCharacterID );

			// Only the item IDs go into this array, placed between the support character and the
			// voluntary flag. Dictionary enumeration order decides their order.
			List<object> supportItemList = AddArray();
			foreach( KeyValuePair<int, int> pair in this.reqSupportItemDic ) {
				supportItemList.Add( pair.Key );
			}

			// The boolean is sent as 1 or 0.
			AddParam( this.reqIsVoluntarily ? 1 : 0 );

			base.DoRequest( );
		}

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ){
				return true;
			}

			// The success type comes first in the response, ahead of the training points, and the
			// read order below must match the server's.
			this.retSuccessType = ( TrainingSuccessType )NextResultValue<long>( 1 );

			this.retTP					= (int)NextResultValue<long>( 0 );

			this.retGainedPower			= (int)NextResultValue<long>( 0 );
			this.retGainedPhysical		= (int)NextResultValue<long>( 0 );
			this.retGainedMental		= (int)NextResultValue<long>( 0 );
			this.retGainedGirlPower		= (int)NextResultValue<long>( 0 );

			this.retGainedSkillID		= (int)NextResultValue<long>( 0 );
			this.retGainedSkillProp		= (int)NextResultValue<long>( 0 );

			this.retAcquiredExp			= (int)NextResultValue<long>( 0 );
			this.retResultExp			= (int)NextResultValue<long>( 0 );
			this.retResultLv			= (int)NextResultValue<long>( 0 );

			Dictionary<object, object> aryCrystalData				= NextResultArray();
			// An empty crystal array means no crystal, and retCrystalData is left as it was.
			if( 0 < aryCrystalData.Count ) {
				this.retCrystalData = new NetCrystalData( 0, 0 );
				this.retCrystalData.skillID				= (int)GetElementValue<long>( aryCrystalData, 0 );
				// The int is divided by a float, so a raw 150 becomes 1.5f rather than truncating
				// to 1.
				this.retCrystalData.boostAttack			= 	  (int)GetElementValue<long>( aryCrystalData, 1 ) / 100.0f;
				this.retCrystalData.boostDefense		= 	  (int)GetElementValue<long>( aryCrystalData, 2 ) / 100.0f;
				this.retCrystalData.boostPrecision		= 	  (int)GetElementValue<long>( aryCrystalData, 3 ) / 100.0f;
				this.retCrystalData.boostEvasion		= 	  (int)GetElementValue<long>( aryCrystalData, 4 ) / 100.0f;
				this.retCrystalData.crystalID			= (int)GetElementValue<long>( aryCrystalData, 5 );
			}

			// This runs only for a full response, after all return fields are set, because it
			// reads retTP and retCrystalData.
			ApplyDatabase();

			return true;
		}

		private void ApplyDatabase()
		{
			UserData database = Database.Instance.user;
			CharacterDatabase charaDatabase = Database.Instance.chara; 
			TrainingDatabase trainingDatabase = Database.Instance.training;

			// Subtracts the requested quantity from the owned count, so 5 owned with 2 used leaves
			// 3. No count from the response is consulted here.
			foreach( KeyValuePair<int, int> supportItem in this.reqSupportItemDic ) {
				int id = supportItem.Key;
				int num = database.GetOwnDataQuantity( id );
				database.SetOwnDataQuantity( id, (num - supportItem.Value) );
			}

			database.trainingPoint = this.retTP;
			// Boosts are added to the existing status values, not assigned. Only four boosts are
			// read from the response, so boostHP, boostReload and boostFOV come from the crystal
			// object as constructed.
			if( this.retIsGoalTraining == true && this.retCrystalData.isEquip == true ) {
				CharacterData charaData = charaDatabase.GetData_( this.reqCharacterID );
				if( charaData == null ) {
					Debug.LogError( "not exist character data. ID = " + this.reqCharacterID );
				}
				charaData.status.boostHP		+= this.retCrystalData.boostHP;
				charaData.status.boostAttack	+= this.retCrystalData.boostAttack;
				charaData.status.boostDefense	+= this.retCrystalData.boostDefense;
				charaData.status.boostEvasion	+= this.retCrystalData.boostEvasion;
				charaData.status.boostReload	+= this.retCrystalData.boostReload;
				charaData.status.boostPrecision	+= this.retCrystalData.boostPrecision;
				charaData.status.boostFOV		+= this.retCrystalData.boostFOV;
			}
		}

	}
}
