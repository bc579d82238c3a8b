/*
 * Internal result contract carrying an int response code, a message, a success flag and JSON.
 */
namespace DraveLio.IAP
{
	internal interface IResult
	{
		int getResponse();

		string getMessage();

		bool isSuccess();

		string toJSONString();
	}
}
