public static class RT
{
    public static class ENVELOPE_STATUS
    {
        // Button sprites of a share task: not reached, ready to claim, claimed.
        public static string[] spriteName = { "envelope_wait", "envelope_get", "envelope_done" };
    }
}
