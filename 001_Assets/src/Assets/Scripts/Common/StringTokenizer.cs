/*
 * Splits a string into tokens on a delimiter of any length, consuming the stored string from the
 * front as tokens are taken; WELRIFENAddress uses it on ';' and then on '=' to parse address
 * pairs.
 */
using System;

class StringTokenizer
{
    string sentence_;
    string delim_;
    public StringTokenizer(string str, string delim)
    {
        sentence_ = str;
        delim_ = delim;
    }

    /// <summary>
    /// Counts delimiter occurrences plus one without consuming anything, so "a=b" gives 2, "a="
    /// also gives 2 and an empty string gives 0.
    /// </summary>
    public int GetTokenCount()
    {
        int count = 0;
        
        if (sentence_.Length > 0)
        {
            int index = 0;
            while((index = sentence_.IndexOf(delim_, index)) != -1)
            {
                count++;
                index += delim_.Length;
            }

            return ++count;
        }

        return 0;
    }

    public bool HasMoreTokens()
    {
        return sentence_.Length > 0;
    }

    public string GetNextToken()
    {
        if (sentence_.Length == 0)
            return string.Empty;

        string retStr = string.Empty;

        int index = sentence_.IndexOf(delim_, 0);
        if (index != -1)
        {
            retStr = sentence_.Substring(0, index);
            // Keeps only the text after the delimiter; the last token empties the string, so "a;"
            // yields "a" and then HasMoreTokens is false, with no trailing empty token.
            sentence_ = sentence_.Substring(index + delim_.Length, sentence_.Length - (index + delim_.Length));
        }
        else
        {
            retStr = sentence_.Substring(0, sentence_.Length);
            sentence_ = string.Empty;
        }

        return retStr;
    }

    public string GetFilteredNextToken(string filterStr)
    {
        string str = GetNextToken();

        int index = 0;
        while ((index = str.IndexOf(filterStr, index)) != -1)
        {
            str = str.Replace(filterStr, string.Empty);
        }

        return str;
    }
}
