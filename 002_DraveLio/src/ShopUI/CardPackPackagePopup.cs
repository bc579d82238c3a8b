/*
 * Card pack popup that draws the pack as the base class does, then retitles it from the product
 * type and pack id.
 */
namespace ShopUI
{
	public class CardPackPackagePopup : CardPackPopup
	{
		public override void UpdatePackUI(int _packId, string details_info = "0", ProductEnum _packType = ProductEnum.Pack)
		{
			base.UpdatePackUI(_packId, details_info, _packType);
			infoNameLabel.text = StringTable.GetProductName(_packType, _packId);
		}
	}
}
