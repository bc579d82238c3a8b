/// <summary>
/// A node of an actor's model that turns toward what the unit looks at (head tracking), and on
/// which axes it may turn.
/// </summary>
[System.Serializable]
public class LookAtItem
{
    public string Node;
    public bool activeX;
    public bool activeY;
    public bool activeZ;
}
