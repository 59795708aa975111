/*
 * String extensions that truncate to a maximum length, upper-case with Turkish culture rules and
 * keep only letters.
 */
using System;
using System.Linq;

namespace NorraRen.SMM.Connector.Core.Helpers;

public static class StringHelpers
{
    public static string FixLength(this string value, int length)
    {
        if (value.Length > length)
        {
            return value[..length];
        }
        return value;
    }

    public static string ToUpperTr(this string value)
    {
        // Under tr-TR culture, i upper-cases to İ rather than I.
        return value.ToUpper(new System.Globalization.CultureInfo("tr-TR"));
    }

    public static string ToLetterString(this string value)
    {
        return new string(value.Where(Char.IsLetter).ToArray());
    }
}
