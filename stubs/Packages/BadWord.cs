// Stand-in for Crosstales BadWord (a word filter): BadWordManager.ReplaceAll masks, letter by letter, the
// words of the small English list that ships with this stand-in. Its namespaces Crosstales.BadWord and
// BadWordFilter both exist, as the game's files name both.
using System.Linq;
using System.Text.RegularExpressions;

namespace BadWordFilter
{
    internal static class Sources
    {
        internal const string English = "english";
        internal static readonly Regex s_English = new Regex(@"\b(arse|ass|asshole|bastard|bitch|bullshit|crap|cunt|damn|dick|fuck|fucker|fucking|motherfucker|piss|shit|slut|twat|wanker|whore)\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }
}

namespace Crosstales.BadWord
{
    public static class BadWordManager
    {
        // Sources name the word lists to use; none given means all of them.
        public static string ReplaceAll(string text, params string[] sources)
        {
            if (string.IsNullOrEmpty(text) || sources.Length > 0 && !sources.Contains(BadWordFilter.Sources.English)) return text;
            return BadWordFilter.Sources.s_English.Replace(text, m => new string('*', m.Length));
        }
    }
}
