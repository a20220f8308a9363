/*
 * Rewrites a string into plain characters: compatibility decomposition turns forms like
 * superscript "²" into "2" and splits off accents, which are then dropped, so "é²" becomes "e2".
 */
using System;
using System.Globalization;
using System.Text;

namespace Suite.Module.Common.Converters
{
    public static class ConvertSuperAndSubScript
    {
        public static string Convert(string value)
        {
            string normalizedString = value.Normalize(NormalizationForm.FormKD);
            var stringBuilder = new StringBuilder();

            foreach (var c in normalizedString)
            {
                // Only combining marks left by the decomposition are dropped; spacing marks and
                // all other characters pass through to the final recomposition.
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }
            return stringBuilder.ToString().Normalize(NormalizationForm.FormKC);
        }
    }
}
