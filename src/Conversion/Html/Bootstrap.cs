using System;

namespace Conversion.Html
{
    /// <summary>
    /// One-time set-up of the conversion modules: registers the input loaders with the loader
    /// registry. Later calls do nothing.
    /// </summary>
    internal class Bootstrap
    {
        private static bool initialized;

        public static void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            foreach (string letter in new string[] { "b", "c", "e", "f", "g", "h", "l" })
                nFFFF.Invoke(letter);
        }
    }
}
