/// <summary>
/// Holds the setup for a training match: both decks plus the AI's id and difficulty.
/// SettingDeckInfo first calls Clear, which also zeroes aiID and aiDifficulty, so callers must set
/// those after copying the decks.
/// </summary>
public class TrainingInfo
{
    public DeckInfo aiDeckInfo = new DeckInfo();
    public DeckInfo myDeckInfo = new DeckInfo();
    public long aiID;
    public int aiDifficulty;
    public bool isSettingDeck;

    public void Clear()
    {
        aiID = 0;
        aiDifficulty = 0;
        isSettingDeck = false;

        aiDeckInfo.Clear();
        myDeckInfo.Clear();
    }

    public void SettingDeckInfo(DeckInfo _myDeckInfo, DeckInfo _aiDeckInfo)
    {
        Clear();

        isSettingDeck = true;

        // Each entry is copied into a new DeckData, and then CheckEraSet runs on the filled deck.
        for (var i = 0; i < _myDeckInfo.Count; i++)
        {
            myDeckInfo.Add(new DeckData(_myDeckInfo[i]));
        }

        myDeckInfo.CheckEraSet();

        for (var i = 0; i < _aiDeckInfo.Count; i++)
        {
            aiDeckInfo.Add(new DeckData(_aiDeckInfo[i]));
        }

        aiDeckInfo.CheckEraSet();
    }
}
