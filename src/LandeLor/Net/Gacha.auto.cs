/*
 * Runs a gacha and lists the available gachas, and it holds the plain data classes their replies
 * fill. Both request types first write the paid and free MC balances and the owned-item quantities
 * into Database.Instance.user, and only then parse their own arrays. The draw reply yields
 * NetGachaGetData entries and bonus items, and the draw entries are sorted by rarity after
 * parsing. The tutorial classes reuse this parsing and only replace the action name.
 */
namespace LandeLor.Net
{
    using System;
    using System.Collections.Generic;
    using LandeLor.Game.Common;
    using LandeLor.Game.Dy;
    using LanbeTix;

    /// <summary>
    /// Holds one cost option of a gacha. The wire order is count, cost, then cost type, which
    /// differs from the order the fields are declared in.
    /// </summary>
    public class NetGachaCostData
    {
		// ReSharper disable InconsistentNaming
        public  GachaCostType costType = GachaCostType.Normal;
        public  int           cost;
        public  int           count = 0;
		// ReSharper restore InconsistentNaming
    }

    /// <summary>
    /// Holds one gacha entry as parsed by NetGachaGetGachaList. The -1 defaults stand until a reply
    /// assigns the fields.
    /// </summary>
    public class NetGachaData
    {
		// ReSharper disable InconsistentNaming
        public  int           id = -1;
        public bool           isPay;
        public  long          beginDate;
        public  long          endDate;
        public  GachaType     type = GachaType.Normal;
        public  int           costItemID = -1;
        public string         message = string.Empty;
        public bool           isExistPulicity;

        public  List<NetGachaCostData>
                              costList        = new List<NetGachaCostData>();
        public  List<int>     comeOnItemList  = new List<int>();
		// ReSharper restore InconsistentNaming
    }

    /// <summary>
    /// Holds one drawn item and looks up its level-1 equipment data when it is built, so that the
    /// rarity is available for sorting.
    /// </summary>
    public class NetGachaGetData
    {
        public NetGachaGetData(int _itemID, int _quantity)
        {
            this.itemID = _itemID;
            this.quantity = _quantity;
            this.isFirstGet = false;

            // Only weapons, dresses, accessories and wings get level data. Any other item type
            // leaves m_equipLvData null.
            switch (DyConst.GetItemType(this.itemID))
            {
                case DyConst.ItemType.Weapon:
                    this.m_equipLvData = Database.Instance.weapon.GetLvData(this.itemID, 1);
                    break;
                case DyConst.ItemType.Dress:
                    this.m_equipLvData = Database.Instance.dress.GetLvData(this.itemID, 1);
                    break;
                case DyConst.ItemType.Accessory:
                    this.m_equipLvData = Database.Instance.accessory.GetLvData(this.itemID, 1);
                    break;
                case DyConst.ItemType.Wing:
                    this.m_equipLvData = Database.Instance.wing.GetLvData(this.itemID, 1);
                    break;
            }
        }

        public NetGachaGetData()
            : this(-1, 0)
        {
            // none.
        }

        public int itemID
        {
            get;
            private set;
        }

        public int quantity
        {
            get;
            private set;
        }

        public bool isFirstGet
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the stored rarity minus one. For example, a stored rarity of 3 gives 2, and an
        /// item with no level data gives 0, the same as a stored rarity of 1.
        /// </summary>
        public int rarity
        {
            get
            {
                if (this.m_equipLvData == null)
                {
                    return 0;
                }

                return this.m_equipLvData.rarity - 1;
            }
        }

        private EquipLvData m_equipLvData;
    }

    /// <summary>
    /// Holds a bonus item handed out with a draw, together with a first-time flag.
    /// </summary>
    public class NetGachaOmakeData
        : NetGetItemData
    {
		// ReSharper disable InconsistentNaming
        public bool isFirst;
		// ReSharper restore InconsistentNaming
    }

    /// <summary>
    /// Runs a draw for a gacha ID and a count, which are sent in that order.
    /// </summary>
    public class NetGachaExecute
        : NetBase
    {
        public NetGachaExecute()
            : this(-1, 0)
        {
            // none.
        }

        public NetGachaExecute(int _gachaID, int _count)
            : base("gacha/execute")
        {
            this.reqGachaID = _gachaID;
            this.reqCount = _count;
        }

        public int reqGachaID
        {
            get;
            set;
        }

        public int reqCount
        {
            get;
            set;
        }

        public List<NetGachaGetData> retGetDataList
        {
            get;
            private set;
        }

        public List<NetGachaOmakeData> retOmakeDataList
        {
            get;
            private set;
        }

        protected override void DoRequest()
        {
            this.AddParam(this.reqGachaID);
            this.AddParam(this.reqCount);

            base.DoRequest();
        }

        /// <summary>
        /// The results are read in a fixed order: paid MC, free MC, owned items, drawn items, then
        /// bonus items. The balances and owned quantities are written to the database before the
        /// drawn list is built.
        /// </summary>
        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            var userData = Database.Instance.user;

            userData.payMC = this.NextResultValue<long>(0);
            userData.freeMC = this.NextResultValue<long>(0);

            var ownList = this.NextResultArray();
            for (var i = 0; i < ownList.Count; ++i)
            {
                var ownElem = this.GetArrayElement(ownList, i);

                var ownID = (int)this.GetElementValue<long>(ownElem, 0);
                var ownQuantity = (int)this.GetElementValue<long>(ownElem, 1);
                // Each owned entry is an [id, quantity] pair, and the quantity is written straight
                // into the user data.
                userData.SetOwnDataQuantity(ownID, ownQuantity);
            }

            var getList = this.NextResultArray();
            this.retGetDataList = new List<NetGachaGetData>(getList.Count);
            for (var i = 0; i < getList.Count; ++i)
            {
                var getElem = this.GetArrayElement(getList, i);

                var getID = (int)this.GetElementValue<long>(getElem, 0);
                var getQuantity = (int)this.GetElementValue<long>(getElem, 1);
                var getData = new NetGachaGetData(getID, getQuantity);
                // A drawn item counts as new to the user when the raw value at index 2 is
                // positive.
                getData.isFirstGet = 0 < this.GetElementValue<long>(getElem, 2);
                this.retGetDataList.Add(getData);
            }

            var omakeList = this.NextResultArray();
            this.retOmakeDataList = new List<NetGachaOmakeData>(omakeList.Count);
            for (var i = 0; i < omakeList.Count; ++i)
            {
                var omakeElem = this.GetArrayElement(omakeList, i);

                var omakeData = new NetGachaOmakeData();
                omakeData.itemID = (int)this.GetElementValue<long>(omakeElem, 0);
                omakeData.quantity = (int)this.GetElementValue<long>(omakeElem, 1);
                // Unlike the other flags, this one is true only when the raw value is exactly 1. A
                // raw 2, for example, gives false.
                omakeData.isFirst = this.GetElementValue<long>(omakeElem, 2) == 1;
                this.retOmakeDataList.Add(omakeData);
            }

            // Sorts the drawn list in ascending rarity, lowest first. List.Sort is not stable, so
            // items with equal rarity may lose their server order, and the bonus list is not
            // sorted.
            this.retGetDataList.Sort(
                (_x, _y) => {
                    return _x.rarity - _y.rarity;
                }
            );

            return true;
        }

        /// <summary>
        /// Three return codes answer true here, and the rest fall through to the base decision.
        /// </summary>
        protected override bool IsExceptionFail()
        {
            switch (NetState.returnCode)
            {
                case NetConst.ReturnCode.GACHA_OUT_PERIOD:
                case NetConst.ReturnCode.SHORT_TICKET:
                case NetConst.ReturnCode.USER_SHORT_MC:
                    return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }

    /// <summary>
    /// Lists the available gachas, updating the MC balances and owned quantities in the same way as
    /// a draw before reading the gacha array.
    /// </summary>
    public class NetGachaGetGachaList
        : NetBase
    {
        public NetGachaGetGachaList()
            : base("gacha/getGachaList")
        {
            // none.
        }

        public List<NetGachaData> retGachaList
        {
            get;
            private set;
        }

        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            var userData = Database.Instance.user;

            userData.payMC = this.NextResultValue<long>(0);
            userData.freeMC = this.NextResultValue<long>(0);

            var ownList = this.NextResultArray();
            for (var i = 0; i < ownList.Count; ++i)
            {
                var ownElem = this.GetArrayElement(ownList, i);

                var ownID = (int)this.GetElementValue<long>(ownElem, 0);
                var ownQuantity = (int)this.GetElementValue<long>(ownElem, 1);
                userData.SetOwnDataQuantity(ownID, ownQuantity);
            }

            var resultList = this.NextResultArray();
            this.retGachaList = new List<NetGachaData>(resultList.Count);
            for (var i = 0; i < resultList.Count; ++i)
            {
                var resultElem = this.GetArrayElement(resultList, i);

                var gachaData = new NetGachaData();
                gachaData.id = (int)this.GetElementValue<long>(resultElem, 0);
                // The raw number is cast to the enum with no range check, so an unknown value is
                // kept as an undeclared GachaType.
                gachaData.type = (GachaType)(int)this.GetElementValue<long>(resultElem, 1);
                gachaData.costItemID = (int)this.GetElementValue<long>(resultElem, 2);
                gachaData.isPay = 0 < this.GetElementValue<long>(resultElem, 3);
                gachaData.beginDate = this.GetElementValue<long>(resultElem, 4);
                gachaData.endDate = this.GetElementValue<long>(resultElem, 5);

                // Index 6 is an array of cost options, each one a three-item element of count,
                // cost and type.
                var costList = this.GetArrayElement(resultElem, 6);
                for (var j = 0; j < costList.Count; ++j)
                {
                    var costElem = this.GetArrayElement(costList, j);

                    var costData = new NetGachaCostData();
                    costData.count = (int)this.GetElementValue<long>(costElem, 0);
                    costData.cost = (int)this.GetElementValue<long>(costElem, 1);
                    costData.costType = (GachaCostType)(int)this.GetElementValue<long>(costElem, 2);
                    gachaData.costList.Add(costData);
                }

                // Index 7 is a flat array of item IDs, so each entry is read straight from the
                // list.
                var comeOnItemList = this.GetArrayElement(resultElem, 7);
                for (var j = 0; j < comeOnItemList.Count; ++j)
                {
                    var comeOnItemId = (int)this.GetElementValue<long>(comeOnItemList, j);
                    gachaData.comeOnItemList.Add(comeOnItemId);
                }
                gachaData.message = this.GetElementValue<string>(resultElem, 8);
                // Any non-zero value, negative values included, gives true here, whereas isPay
                // requires a positive value.
                gachaData.isExistPulicity = !(0 == this.GetElementValue<long>(resultElem, 9));

                this.retGachaList.Add(gachaData);
            }

            return true;
        }
    }

    /// <summary>
    /// The base constructor first sets the normal list action, and this constructor then overwrites
    /// it. Parsing is inherited unchanged.
    /// </summary>
    public class NetGachaGetTutorialGachaList
        : NetGachaGetGachaList
    {
        public NetGachaGetTutorialGachaList()
        {
            this.actionName = "gacha/getTutorialGachaList";
        }
    }

    /// <summary>
    /// Inherits the defaults of -1 for the gacha ID and 0 for the count, so both must be set before
    /// sending. Parsing and return-code handling are the same as for a normal draw.
    /// </summary>
    public class NetGachaTutorialExecute
        : NetGachaExecute
    {
        public NetGachaTutorialExecute()
        {
            this.actionName = "gacha/tutorialExecute";
        }
    }
}
