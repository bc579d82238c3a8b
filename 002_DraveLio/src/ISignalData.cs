/// <summary>
/// One signal row of an event asset: which animation, on which frames, with which parameters.
/// </summary>
public interface ISignalData
{
    eSignalType type { get; }
    string animation { get; }
    string frames { get; }
    string param { get; }
    bool forced { get; }
}
