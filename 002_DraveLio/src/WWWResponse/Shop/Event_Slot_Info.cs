/*
 * A serializable record of one event shop slot: its goods, price, discount rate, tier, and the
 * start and end of its event.
 */
namespace WWWResponse.Shop {
	[global::System.Serializable]
	public struct Event_Slot_Info {
		public long eventDateStart;
		public float discountRate;
		public int itemType;
		public int eventTier;
		public int goodsId;
		public int itemValue;
		public int priceType;
		public int ribbon;
		public long eventDateEnd;
		public int priceValue;
		public int slotNo;
		public int itemCount;
	}
}
