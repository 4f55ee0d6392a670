/*
 * Normalizes card titles in two ways: into an alphanumeric ASCII rules class name, and into a
 * stripped title with plain punctuation, no trademark or subscript-two signs and no accents. Both
 * rely on Unicode FormD decomposition, which splits an accented letter into its base letter and a
 * combining mark that can then be dropped.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

public static class CardTitleUtils {
    public static string GetRulesClassNameFromTitle(string title) {
        var normalized = Decompose(title);
        // This removes every char outside ASCII letters and digits, including spaces, punctuation
        // and the marks split off by Decompose, so "café run!" becomes "caferun".
        var pattern = "[^a-zA-Z0-9]";
        var result = Regex.Replace(normalized, pattern, "");
        return result;
    }

    public static string GetStrippedTitle(string title) {
        // For example, "Café™ – Run" becomes "Cafe - Run".
        title = ReplaceNonstandardPunctuation(title);
        if (title.IndexOf('™') > -1) {
            title = title.Replace("™", "");
        }
        if (title.IndexOf('₂') > -1) {
            title = title.Replace("₂", "");
        }
        return RemoveDiacritics(title);
    }

    public static string ReplaceNonstandardPunctuation(string title) {
        // Maps typographic dashes, quotes, primes and the ellipsis to ASCII, and each IndexOf
        // check skips the Replace when the char is absent.
        if (title.IndexOf('–') > -1) {
            title = title.Replace('–', '-');
        }
        if (title.IndexOf('—') > -1) {
            title = title.Replace('—', '-');
        }
        if (title.IndexOf('―') > -1) {
            title = title.Replace('―', '-');
        }
        if (title.IndexOf('‗') > -1) {
            title = title.Replace('‗', '_');
        }
        if (title.IndexOf('‘') > -1) {
            title = title.Replace('‘', '\'');
        }
        if (title.IndexOf('’') > -1) {
            title = title.Replace('’', '\'');
        }
        if (title.IndexOf('‚') > -1) {
            title = title.Replace('‚', ',');
        }
        if (title.IndexOf('‛') > -1) {
            title = title.Replace('‛', '\'');
        }
        if (title.IndexOf('“') > -1) {
            title = title.Replace('“', '"');
        }
        if (title.IndexOf('”') > -1) {
            title = title.Replace('”', '"');
        }
        if (title.IndexOf('„') > -1) {
            title = title.Replace('„', '"');
        }
        if (title.IndexOf('…') > -1) {
            // The string overload is used here because one ellipsis becomes three periods.
            title = title.Replace("…", "...");
        }
        if (title.IndexOf('′') > -1) {
            title = title.Replace('′', '\'');
        }
        if (title.IndexOf('″') > -1) {
            title = title.Replace('″', '"');
        }
        if (title.IndexOf('ʼ') > -1) {
            title = title.Replace('ʼ', '\'');
        }

        return title;
    }

    public static string RemoveDiacritics(string text) {
        var normalizedString = text.Normalize(NormalizationForm.FormD);
        var stringBuilder = new StringBuilder(normalizedString.Length);

        for (int i = 0; i < normalizedString.Length; i++) {
            char c = normalizedString[i];
            // This drops the combining marks produced by FormD and keeps the base letters, and
            // FormC then recomposes anything left decomposed.
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                stringBuilder.Append(c);
        }

        return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
    }

    private static string Decompose(string title) {
        return title.Normalize(NormalizationForm.FormD);
    }
}
