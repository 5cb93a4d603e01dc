using System.Text;

/// <summary>
/// Moves Thai marks to the shifted glyphs of the font's private-use area, as fonts without
/// positioning tables need: a tone mark with no upper vowel below it goes down, and marks over a
/// consonant with a tall stem (ป ฝ ฟ ฬ) go left.
/// </summary>
public static class ThaiFontAdjuster
{
    static bool IsTone(char c) { return c >= '\u0E48' && c <= '\u0E4C'; }
    static bool IsTall(char c) { return c == '\u0E1B' || c == '\u0E1D' || c == '\u0E1F' || c == '\u0E2C'; }
    const string Upper = "\u0E31\u0E34\u0E35\u0E36\u0E37\u0E4D\u0E47";
    const string UpperLeft = "\uF710\uF701\uF702\uF703\uF704\uF711\uF712";

    public static string Adjust(string s)
    {
        if (string.IsNullOrEmpty(s)) return s;
        StringBuilder sb = new StringBuilder(s);
        for (int i = 1; i < sb.Length; i++)
        {
            char c = s[i], prev = s[i - 1];
            int upper = Upper.IndexOf(c);
            if (upper >= 0 && IsTall(prev))
                sb[i] = UpperLeft[upper];
            else if (IsTone(c) && Upper.IndexOf(prev) < 0)
                sb[i] = (char)((IsTall(prev) ? 0xF705 : 0xF70A) + c - 0x0E48);
            else if (IsTone(c) && i > 1 && IsTall(s[i - 2]))
                sb[i] = (char)(0xF713 + c - 0x0E48);
        }
        return sb.ToString();
    }
}
