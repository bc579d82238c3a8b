/*
 * Wraps one shop slot offer for cards, gold, cash or packs, decoding the server product response
 * into masked integers kept in NmInt fields. The overrides read these values back as product and
 * price info for the shop UI. Discount and ribbon come from the shared ShopData.eventSlotInfo
 * table keyed by SlotNo, so they change when that table changes, without building a new object.
 * Each instance stands for exactly one item, so Stock is 1 and the total-price methods ignore the
 * count.
 */
using UnityEngine;

public class CardProductData : ProductData
{
	private NmInt slot_no = new NmInt( 0 );
	private NmInt item_type = new NmInt( 0 );
	private NmInt item_qty = new NmInt( 0 );
	private NmInt price_type = new NmInt( 0 );
	private NmInt price_value = new NmInt( 0 );

	public int SlotNo { get { return slot_no.Value; } }

	/// <summary>
	/// item_type is cast straight to ProductEnum, so an unknown server code gives a value that no
	/// switch below handles.
	/// </summary>
	public override ProductEnum ProductType { get { return ( ProductEnum )item_type.Value; } }
	public override int ProductCount        { get { return item_qty.Value; } }
	/// <summary>
	/// Gold and cash read as the count formatted with "N0" plus the ITEM_ string for the enum
	/// value. Cards show a grade label, packs show a pack name, and any other type gives an empty
	/// string.
	/// </summary>
	public override string ProductName {
		get {
			var name = string.Empty;
			switch( ProductType ) {
			case ProductEnum.Gold:
			case ProductEnum.Cash:
				name = string.Format( "{0} {1}", StringTable.GetNumber( "N0", ProductCount ), StringTable.Get( string.Format( "ITEM_{0}", ( int )ProductType ) ) );
				break;
			case ProductEnum.Card:
			case ProductEnum.ExtendCard:
				name = StringTable.GetGrade( GameBridge.GetCardGrade( ProductValue ) );
				break;
			case ProductEnum.Pack:
				name = StringTable.GetCardPackName( ProductValue );
				break;
			}
			return name;
		}
	}
	public override string ProductImage {
		get {
			switch( ProductType ) {
			case ProductEnum.Gold:
				return StringTable.GetGoldSprite( ProductCount );
			case ProductEnum.Cash:
				return StringTable.GetCashSprite( ProductCount );
			case ProductEnum.Card:
			case ProductEnum.ExtendCard:
				return StringTable.GetCardName( ProductValue );
			case ProductEnum.Pack:
				return StringTable.GetCardPackName( ProductValue );
			default:
				return string.Empty;
			}
		}
	}

	public override ProductPriceEnum PriceType { get { return ( ProductPriceEnum )price_type.Value; } }
	public override int Price                  { get { return price_value.Value; } }
	/// <summary>
	/// Works the undiscounted price back from the sale rate, rounded up. For example, Price 80 at
	/// Sale 0.2 gives 80 / 0.8 = 100. With no event entry Sale is 0, so the result equals Price.
	/// </summary>
	public override int PriceOriginal          { get { return Sale < 1.0f ? Mathf.CeilToInt( Price / ( 1.0f - Sale ) ) : Price; } }

	/// <summary>
	/// A free slot (Price 0) counts as on sale even when the base class says it is not.
	/// </summary>
	public override bool IsSale { get { return base.IsSale || Price == 0; } }

	/// <summary>
	/// Slots missing from eventSlotInfo get no discount and ribbon 0.
	/// </summary>
	public override float Sale  { get { return ShopData.eventSlotInfo.ContainsKey( SlotNo ) ? ShopData.eventSlotInfo[SlotNo].discountRate : 0f; } }
	public override int Ribbon  { get { return ShopData.eventSlotInfo.ContainsKey( SlotNo ) ? ShopData.eventSlotInfo[SlotNo].ribbon : 0; } }
	public override int Stock   { get { return 1; } }

	public CardProductData( WWWResponse.Shop.Product _response, WWWResponse.Shop.Resource_ShopGoods _resource ) : base( _response, _resource )
	{
		slot_no.Value     = _response.slot_no;
		item_type.Value   = _response.item_type;
		item_qty.Value    = _response.item_qty;
		price_type.Value  = _response.price_type;
		price_value.Value = _response.price_value;
	}

	/// <summary>
	/// cnt is ignored because a slot sells one unit.
	/// </summary>
	public override int GetTotalPriceOriginal( int cnt ) { return PriceOriginal; }
	public override int GetTotalPrice( int cnt )         { return Price; }
}
