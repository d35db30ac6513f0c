namespace Framework.Utils
{
    public static class MobileIntent
    {
        // The extras of the Android intent that started the game: there is no intent off Android.
        public static string GetStringExtra(string key)
        {
            return null;
        }
    }
}
