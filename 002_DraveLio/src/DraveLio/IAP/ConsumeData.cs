/*
 * Parses a server's consume response into the transactions to consume, and re-serializes the
 * inputs for the native plugin. The constructor runs parseResponse, which reads the top-level
 * resCode into result. It then calls getResultData to collect one Result per entry of the results
 * array, and filters those into Purchase objects that carry only the transaction id. toJSONString
 * sends just the isPurchase flag and the raw response, not the parsed lists.
 */
namespace DraveLio.IAP
{
	using System;
	using System.Text;
	using LitJson;
	using System.Collections.Generic;

	public class ConsumeData
	{
		private List<Purchase> mPurchases;
		private List<Result> mPurchaseResults;
		private bool isPurchase = true;
		private string serverResponse = string.Empty;
		/// <summary>
		/// Stays -1 until parsing assigns it; -999 marks a parse or conversion failure and 0 means
		/// the server reported success.
		/// </summary>
		private int result = -1;

		public ConsumeData(bool isPurchase, string serverResponse)
		{
			this.isPurchase = isPurchase;
			this.serverResponse = serverResponse;
			parseResponse(serverResponse);
		}

		public int getResult()
		{
			return result;
		}

		public List<Purchase> getConsumeData()
		{
			return mPurchases;
		}

		public List<Result> getPurchaseResults()
		{
			return mPurchaseResults;
		}

		public string toJSONString()
		{
			StringBuilder sb = new System.Text.StringBuilder();

			try
			{
				JsonWriter writer = new JsonWriter(sb);
				writer.WriteObjectStart();
				writer.WritePropertyName(ItemKeys.IS_PURCHASE);
				writer.Write(isPurchase);
				writer.WritePropertyName(ItemKeys.SERVER_RESP);
				writer.Write(serverResponse);
				writer.WriteObjectEnd();
			}
			catch (Exception e)
			{
				// On a writer error, whatever JSON was built so far is still returned.
				Console.WriteLine(e);
			}

			return sb.ToString();
		}

		private void parseResponse(string serverResponse)
		{
			mPurchases = new List<Purchase>();

			try
			{
				JsonData data = JsonMapper.ToObject(serverResponse);
				int errorCode;

				result = getResultCode(data, serverResponse);

				if (result == 0)
				{
					// 성공한 경우
					mPurchaseResults = getResultData(data, serverResponse);
					if (mPurchaseResults.Count > 0)
					{
						foreach (Result purchaseResult in mPurchaseResults)
						{
							errorCode = purchaseResult.result;

							// In purchase mode only results with codes 0, 2 or 800 through 810
							// become Purchases; otherwise every result does. Example: codes 0, 5
							// and 805 yield two Purchases with isPurchase true and three with it
							// false.
							if (errorCode == 0 ||
							    errorCode == 2 ||
							    (errorCode >= 800 &&
							     errorCode <= 810) ||
							    !isPurchase)
							{
								Purchase purchase = new Purchase();
								purchase.setTransactionId(purchaseResult.transactionId);
								mPurchases.Add(purchase);
							}
						}
					}
				}
				else
				{
					// When the server reported failure, records are kept only when isPurchase is
					// false; with isPurchase true, mPurchases stays empty and getPurchaseResults
					// returns null.
					if (result != 0 && !isPurchase)
					{
						// 실패한 경우
						mPurchaseResults = getResultData(data, serverResponse);
						if (mPurchaseResults.Count > 0)
						{
							foreach (Result purchaseResult in mPurchaseResults)
							{
								Purchase purchase = new Purchase();
								purchase.setTransactionId(purchaseResult.transactionId);
								mPurchases.Add(purchase);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				// If ToObject throws, mPurchases stays empty and result becomes -999.
				result = -999;
			}
		}

		public List<Result> getResultData(JsonData jsonData, string serverResponse)
		{
			// Also assigns the mPurchaseResults field, so each call replaces the stored list.
			mPurchaseResults = new List<Result>();

			try
			{
				for (int i = 0; i < jsonData["results"].Count; i++)
				{
					var results = jsonData["results"][i];
					string transactionId = results["transactionId"].ToString();
					string resCode = results["result"].ToString();
					string itemId = results["itemId"].ToString();

					int paymentState = -1;
					if (Utility.jsonDataContainsKey(results, "paymentState") &&
					    Utility.jsonDataContainsKey(results, "expiryTimeMillis"))
					{
						string expiryTimeStr = results["expiryTimeMillis"].ToString();
						string paymentStateStr = results["paymentState"].ToString();

						if (!int.TryParse(paymentStateStr, out paymentState))
						{
							paymentState = -1;
						}
					}

					if (Utility.jsonDataContainsKey(results, "isValid"))
					{
						string validState = results["isValid"].ToString();
					}

					// Entries with an empty transaction id or result code are skipped; a
					// non-numeric value makes Convert throw, which ends the loop, sets result to
					// -999 and keeps the entries added so far.
					if (transactionId != null && transactionId.Length > 0 &&
					    resCode != null && resCode.Length > 0)
					{
						Result aResult = new Result(Convert.ToInt64(transactionId), Convert.ToInt32(resCode), itemId);
						mPurchaseResults.Add(aResult);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				result = -999;
			}

			return mPurchaseResults;
		}

		private int getResultCode(JsonData jsonData, string serverResponse)
		{
			int result = 0;
			// A null or empty response yields -1; an empty resCode leaves 0, and a failure to read
			// or convert it yields -999.
			if (serverResponse == null || serverResponse.Length == 0)
			{
				result = -1;
			}
			else
			{
				try
				{
					string resCode = jsonData["resCode"].ToString();

					if (resCode != null && resCode.Length > 0)
					{
						result = Convert.ToInt32(resCode);
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					result = -999;
				}
			}

			return result;
		}

		public class Result
		{
			public long transactionId = 0;
			public int result = 0;
			public string itemId = null;

			public Result(long transactionId, int result, string itemId)
			{
				this.transactionId = transactionId;
				this.result = result;
				this.itemId = itemId;
			}
		}
	}
}
