namespace App
{
    /// <summary>
    /// Values kept in memory across panels for the session.
    /// </summary>
    public static class Vars
    {
        public static string LastHomePnlSM = string.Empty;
        public static string EditingLeagueId = string.Empty;
    }
}
