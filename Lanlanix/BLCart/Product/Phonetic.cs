/*
 * Reduces Spanish text to sound-alike keys for search. Keys splits on spaces and punctuation and
 * maps each word through Key, which strips accents and non-alphanumerics, rewrites letter pairs,
 * maps letters to one representative and collapses repeats. Words whose key ends up empty are
 * dropped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Lanlanix.BLCart.Product
{
    /// <summary>
    /// Clave fonética en español: sin tildes ni h muda; b/v, c/s/z, c/k/q, g/j, ll/y e i/y suenan igual; sin letras repetidas.
    /// </summary>
    internal static class Phonetic
    {
        public static List<string> Keys(string text)
        {
            return (text ?? "").Split(' ', ',', '.', '-', '/').Where(w => w != "").Select(Key).Where(k => k != "").ToList();
        }

        private static string Key(string word)
        {
            string w = new string(word.ToLowerInvariant().Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && char.IsLetterOrDigit(c)).ToArray());
            // Pairs are rewritten before the single-letter map, so "calle" becomes "caye" and then
            // key "kaie".
            w = w.Replace("ll", "y").Replace("qu", "k").Replace("ce", "se").Replace("ci", "si")
                 .Replace("ge", "je").Replace("gi", "ji").Replace("h", "");
            var key = new StringBuilder();
            foreach (char c in w)
            {
                // For example, "vaso" and "baso" both give "baso", and "carro" gives "karo"
                // because the repeated r collapses.
                char s = c == 'v' ? 'b' : c == 'z' ? 's' : c == 'c' || c == 'q' ? 'k' : c == 'y' ? 'i' : c == 'w' ? 'u' : c;
                if (key.Length == 0 || key[key.Length - 1] != s)
                    key.Append(s);
            }
            return key.ToString();
        }
    }
}
