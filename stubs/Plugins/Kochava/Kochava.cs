// Stand-in for the Kochava analytics SDK: records nothing and sends nothing.
public static class Kochava
{
    public static void FireEvent(string eventName, string eventData) { }
}
