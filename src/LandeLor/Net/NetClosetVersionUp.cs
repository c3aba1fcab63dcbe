/*
 * Sends a closet version-up request for one target type and data ID, and reads back which
 * equipment came out, its level, the training level reached and an initial-equipment flag.
 * DoRequest sends the type as an int and then the ID. AnalyzeResult reads four result arrays in a
 * fixed order (weapon, dress, accessory, wing) and then two scalar values, so the reads must stay
 * in this order to match the response.
 */
namespace LandeLor.Net
{
	public class NetClosetVersionUp : NetBase
	{
		public NetClosetData.TargetType reqType { get; set; }
		public long reqDataID { get; set; }
		public NetClosetData.TargetType retType { get; private set; }
		public int retEquipID { get; private set; }
		public int retEquipLv { get; private set; }
		public int retTrainingLv { get; private set; }
		public bool retDoneInitEquip { get; private set; }
		/// <summary>
		/// The parameterless form starts with TargetType.Illegal and ID 0, so reqType and reqDataID
		/// must be set before sending.
		/// </summary>
		public NetClosetVersionUp() : this(NetClosetData.TargetType.Illegal, 0) { }
		public NetClosetVersionUp(NetClosetData.TargetType type, long dataID) : base("closet/versionup")
		{
			reqType = type;
			reqDataID = dataID;
		}
		protected override void DoRequest()
		{
			AddParam((int)reqType);
			AddParam(reqDataID);
			base.DoRequest();
		}
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse) return true;
			// Each non-empty array overwrites retType, retEquipID and retEquipLv, so the last
			// non-empty one in the order weapon, dress, accessory, wing wins; for example, weapon
			// and wing both present gives Wing. If all four are empty, these properties keep their
			// earlier values.
			var _res = NextResultArray();
			if( 0 < _res.Count )
			{
				retType = NetClosetData.TargetType.Weapon;
				retEquipID = (int)GetElementValue<long>(_res, 0);
				retEquipLv = (int)GetElementValue<long>(_res, 1);
			}
			_res = NextResultArray();
			if( 0 < _res.Count )
			{
				retType = NetClosetData.TargetType.Dress;
				retEquipID = (int)GetElementValue<long>(_res, 0);
				retEquipLv = (int)GetElementValue<long>(_res, 1);
			}
			_res = NextResultArray();
			if( 0 < _res.Count )
			{
				retType = NetClosetData.TargetType.Accessory;
				retEquipID = (int)GetElementValue<long>(_res, 0);
				retEquipLv = (int)GetElementValue<long>(_res, 1);
			}
			_res = NextResultArray();
			if( 0 < _res.Count )
			{
				retType = NetClosetData.TargetType.Wing;
				retEquipID = (int)GetElementValue<long>(_res, 0);
				retEquipLv = (int)GetElementValue<long>(_res, 1);
			}
			//今行ったベストトレーニングレベル
			retTrainingLv = (int)NextResultValue<long>();
			//付き初期装備を出したかどうかのフラグ   0:まだ出してない   1:出した
			retDoneInitEquip = (1 == NextResultValue<long>());
			
			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
				case LandeLor.Net.NetConst.ReturnCode.CLOSET_NOT_SHORTAGE:				// 不足見ない	
				case LandeLor.Net.NetConst.ReturnCode.CLOSET_NOT_VERSIONUP:			// バージョンアップできない	
				case LandeLor.Net.NetConst.ReturnCode.CLOSET_EQUIP_NOT_FOUND:			// 装備情報が見つからなかった	
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
