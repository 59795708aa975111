/*
 * String extensions that cut a string to a maximum length, upper-case it with Turkish casing
 * rules, and keep only its letters.
 */
using System.Text.Encodings.Web;

namespace NorraRen.SMM.Connector.Core.Helpers;

public static class StringHelpers
{
    public static string FixLength(this string value, int length)
    {
        if (value.Length > length)
        {
            return value.Substring(0, length);
        }
        return value;
    }
    public static string ToUpperTr(this string value)
    {
        // Turkish rules map i to the dotted capital İ, not to I.
        return value.ToUpper(new System.Globalization.CultureInfo("tr-TR"));
    }
    public static string ToLetterString(this string value)
    {
        return new string(value.Where(char.IsLetter).ToArray());
    }
}
