using System.Globalization;

namespace LogonReporter
{
    /// <summary>
    /// Looks up the program's hidden strings. They stay hidden: each id gives back its own decimal
    /// text.
    /// </summary>
    public static class StringDecoder
    {
        public static string LookupString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
