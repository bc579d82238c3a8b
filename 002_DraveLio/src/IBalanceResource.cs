/// <summary>
/// The player's currency balances after a request.
/// </summary>
public interface IBalanceResource
{
    long Gold { get; }
    long Cash { get; }
    long Mileage { get; }
}
