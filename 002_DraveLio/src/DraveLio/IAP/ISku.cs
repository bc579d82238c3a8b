/*
 * Internal contract for a store item, with a getter and setter pair for each field. Every field,
 * amounts and the discount rate included, is a string, so numeric use needs parsing.
 */
namespace DraveLio.IAP
{
	internal interface ISku
	{
		string getItemId();

		string getProductId();

		string getAmount();

		string getCurrencyCd();

		string getCurrencySymbol();

		string getDispAmount();

		string getDispName();

		string getDispNote();

		string getDsntRate();

		string getImgUrl();

		string getSource();

		void setItemId(string itemId);

		void setProductId(string productId);

		void setAmount(string amount);

		void setCurrencyCd(string currencyCd);

		void setCurrencySymbol(string currencySymbol);

		void setDispAmount(string dispAmount);

		void setDispName(string dispName);

		void setDispNote(string dispNote);

		void setDsntRate(string dsntRate);

		void setImgUrl(string getImgUrl);

		void setSource(string source);
	}
}
