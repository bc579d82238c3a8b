/// <summary>
/// Inbox message row: category, type and time values, plus title and description keys.
/// </summary>
public class InboxProperty
{
  public NmIntImpl MSG_CATEGORY;
  public NmIntImpl MSG_TYPE;
  public NmIntImpl MSG_TIME;
  public string TITLE_KEY;
  public string DESC_KEY;
}
