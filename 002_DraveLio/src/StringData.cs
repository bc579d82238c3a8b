/// <summary>
/// String table keys.
/// </summary>
public static class StringData
{
    /// <summary>
    /// Each constant's value repeats its own name character for character, so the value, not the
    /// identifier, is the string-table key; renaming one without the other breaks the match.
    /// </summary>
    public static class Code
    {
        public const string BOOST_EVENT_BUTTON_TIME_01 = "BOOST_EVENT_BUTTON_TIME_01";
        public const string BOOST_EVENT_BUTTON_TITLE_01 = "BOOST_EVENT_BUTTON_TITLE_01";
        public const string BOOST_EVENT_POPUP_TEXT_01 = "BOOST_EVENT_POPUP_TEXT_01";
        public const string BOOST_EVENT_POPUP_TEXT_02 = "BOOST_EVENT_POPUP_TEXT_02";
        public const string BOOST_EVENT_POPUP_TITLE_01 = "BOOST_EVENT_POPUP_TITLE_01";
    }
}
