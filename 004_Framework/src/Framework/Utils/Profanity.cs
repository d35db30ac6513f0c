namespace Framework.Utils
{
    public static class Profanity
    {
        private static readonly string[] Words = { "fuck", "shit", "cunt", "bitch", "asshole", "bastard", "whore", "slut" };

        public static bool ContainsProfanity(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            string lower = s.ToLowerInvariant();
            foreach (string word in Words)
            {
                if (lower.Contains(word))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
