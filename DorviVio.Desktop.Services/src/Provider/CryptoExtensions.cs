/*
 * Extension method that cuts a string into fixed-length pieces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DorviVio.Desktop.Services.Provider
{
    public static class CryptoExtensions
    {
        public static IEnumerable<string> Split(this string str, int chunkSize)
        {
            // With ".{1,n}" and Singleline, newlines count as characters: "abcdefg" with 3 gives
            // "abc", "def", "g"; an empty string gives none.
            return Regex.Matches(str, string.Format(".{{1,{0}}}", chunkSize), RegexOptions.Singleline).Cast<Match>().ToList().ConvertAll(m => m.Value);
        }
    }
}
