namespace utils
{
    public static class VersionComparer
    {
        /// <summary>
        ///     Whether the running version is the active one or newer. Versions are compared part by
        ///     part as numbers ("1.10" is newer than "1.9"); a missing part counts as 0 and a part
        ///     that is not a number as 0.
        /// </summary>
        public static bool isCurrentVersionActual(string activeVersion, string currentVersion)
        {
            var active = activeVersion.Split('.');
            var current = currentVersion.Split('.');
            for (int i = 0; i < active.Length || i < current.Length; i++)
            {
                int a = part(active, i);
                int c = part(current, i);
                if (c != a)
                {
                    return c > a;
                }
            }

            return true;
        }

        private static int part(string[] parts, int index)
        {
            int value;
            return index < parts.Length && int.TryParse(parts[index], out value) ? value : 0;
        }
    }
}
