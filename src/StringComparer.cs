#nullable enable
using System;
using System.Globalization;
using System.Text;

namespace Renmevik.ViewModel.KeywordFilter;

public static class StringComparer
{
    /// <summary>
    /// Case-insensitive and accent-insensitive string comparison.
    /// </summary>
    /// <param name="one">String to compare</param>
    /// <param name="two">String to compare</param>
    /// <returns>Integer compatible with default c# comparison tools</returns>
    public static int Compare_String_CI_AI(string? one, string? two)
    {
        // Null sorts before any non-null string; two nulls are equal.
        if (one == null)
        {
            return two == null ? 0 : -1;
        }

        if (two == null)
        {
            return 1;
        }

        // IgnoreNonSpace makes "é" equal "e"; the invariant culture keeps results the same
        // whatever the user's culture is.
        return string.Compare(one, two, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace);
    }

    /// <summary>
    /// Removes diacritics from a string. Mainly used to make accent-insensitive comparisons.
    /// </summary>
    /// <param name="text">String to be used</param>
    /// <returns>String without diacritics</returns>
    public static string RemoveDiacritics(string text)
    {
        // Decomposing to FormD splits accented letters into base letter plus combining mark, which
        // the loop then drops: "é" becomes "e".
        var normalizedString = text.Normalize(NormalizationForm.FormD);
        var stringBuilder    = new StringBuilder();

        foreach (var r in normalizedString.EnumerateRunes())
        {
            if (Rune.GetUnicodeCategory(r) != UnicodeCategory.NonSpacingMark)
            {
                stringBuilder.Append(r);
            }
        }

        // Recomposes what remains so the result is in the usual composed form.
        return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
    }
}
