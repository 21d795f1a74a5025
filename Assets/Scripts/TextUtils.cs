/*
 * Wraps text to a character width and converts escape codes. WordWrap handles the text one
 * \r\n-delimited line at a time. For each piece it asks EstimateWidth how many characters fit, and
 * when the rest is longer it asks BreakLine where to cut. Leading whitespace after each cut is
 * dropped.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// General purpose methods pertaining to Text.
/// </summary>
public static class TextUtils {
	/// <summary>
	/// Amount each uppercase character subtracts from a line's width budget. It is shared by all
	/// callers.
	/// </summary>
	public static int capitalLetterEnlargement = 1;
	
	public static string WordWrap(string text, int width)
    {
        if (width < 1)
        {
            return text;
        }
        StringBuilder b = new StringBuilder();
 
        int start = 0;
        int end;
 
        for (start = 0; start < text.Length; start = end)
        {
            int eol = text.IndexOf("\r\n", start);
            if (eol == -1)
            {
                end = eol = text.Length;
            }
            else
            {
                end = eol + "\r\n".Length;
            }
 
            if (eol > start)
            {
                do
                {
                    int len = eol - start;
                    int estimatedWidth = EstimateWidth(text, start, width);
                    if (len > estimatedWidth)
                    {
                        // Math.Max keeps the loop moving. For example, with width 1 and an
                        // uppercase first character, the estimate is 0, BreakLine returns 0, and
                        // one character is taken anyway.
                        len = Math.Max(1, BreakLine(text, start, estimatedWidth));
                    }
                    b.Append(text, start, len);
                    start += len;
 
                    if (eol > start)
                    {
                        b.Append("\r\n");
                    }
 
                    while (start < eol && Char.IsWhiteSpace(text[start]))
                    {
                        ++start;
                    }
                }
                while (eol > start);
            }
            // Restores the original line break except after the final line.
            if (eol < text.Length) b.Append("\r\n");
        }
        return b.ToString();
    }
	
	/// <summary>
	/// Scans at most max characters from pos. For example, max 10 with two capitals in the window
	/// gives 8. The loop stops once result is no longer above the scanned count.
	/// </summary>
	public static int EstimateWidth(string text, int pos, int max) {
		int textLength = text.Length - pos;
		int result = max;
		for(int i = 0; i<max && i<textLength && result > i ; i++) {
			if(char.IsUpper(text[pos+i])) {
				result -= capitalLetterEnlargement;
			}
		}
		return result;
	}
 
    /// <summary>
    /// Requires pos+max-1 to be inside text, which WordWrap ensures by calling only when the line
    /// is longer. For example, "ab cd ef" with pos 0 and max 5 finds the space at index 2 and
    /// returns 2. With no whitespace, it returns max and cuts mid-word.
    /// </summary>
    public static int BreakLine(string text, int pos, int max)
    {
        int i = max - 1;
        while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
        {
            --i;
        }
        if (i < 0)
        {
            return max;
        }
        while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
        {
            --i;
        }
        return i + 1;
    }
	
	/// <summary>
	/// Convert literal escape code strings into their corresponding character value.
	/// </summary>
	public static string Unescape(string s) {
		// Regex.Unescape throws ArgumentException on an unrecognized escape.
		return Regex.Unescape(s);
	}

}
