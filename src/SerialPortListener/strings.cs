/*
 * Helpers for reading values out of "key=value;" style text, with no shared state between calls.
 * GetAssignVal finds a key, takes the text after it up to a delimiter, and trims it. The typed
 * variants run that result through parsing and clamp it into a min/max range. A separate
 * index-based lookup returns the text after the Nth occurrence of a one-character opener, up to a
 * closing delimiter. The remaining methods are 1-based or clamped substring checks.
 */
using System;
using System.Globalization;

public class strings
{

    
    public bool isNumeric(string val, System.Globalization.NumberStyles NumberStyle)
    {
        Double result;
        // Parsing uses the current culture, so decimal and group separators follow the system
        // locale.
        return Double.TryParse(val, NumberStyle, System.Globalization.CultureInfo.CurrentCulture, out result);
    }
    public bool strIsNumber(string testVar)
    {
        double result = 0;
        if(Double.TryParse(testVar, out result) == true)
        {
            return true;
        }
        else return false;
        
    }

    public string test()
    {
        return "test";
    }

    public string Mid(string s, int a, int b)
    {
        // Here a is 1-based and the length is clamped to what remains, so Mid("abcdef",2,3) gives
        // Substring(1,3) = "bcd".
        return s.Substring(a - 1, Math.Min(b, s.Length - a + 1));
    }

    public string Left(string sString, int len)
    {
        if (sString.Length < 1) { return ""; }
        if (len == 0) { return ""; }
        if (len == -1) { return ""; }
        // The length is capped at the string length, so Left("abc",5) returns "abc".
        return sString.Substring(0, Math.Min(len, sString.Length));
    }

    public string FixNullStr(string sIn)
    {
        if (sIn == null || sIn == String.Empty)
        {
            return "";
        }
        return sIn.Trim();
    }

  public string GetAssignVal(string sString, string sAssignment, bool bReturnAssigment, string sDelimiter)
	{
        int iAssignLen, iSPos, iEPos;
        string retvar;

        if(sString == null) {return "";}
        if(sString.Length == 0) { return "";}
        // The leading space lets the search start at index 1 and still find a key at the very
        // start of the original text.
        sString=" " + FixNullStr(sString.Trim());
		iSPos= sString.IndexOf(sAssignment, 1);
		if (iSPos == 0) { return "";}
        if (iSPos == -1) { return ""; }
        iAssignLen = sAssignment.Length;
        if(bReturnAssigment == false)
        {
            // This skips past the key itself. For "a=1;b=2" with key "b=" and ";", the padded text
            // " a=1;b=2" matches at 5, moves to 7, finds no delimiter and returns "2".
            iSPos += iAssignLen;  //iSPos=iSPos + iAssignLen
        }

        iEPos = sString.IndexOf(sDelimiter, iSPos);
        if (iEPos == -1)
        {
            retvar = sString.Substring(iSPos, sString.Length - iSPos);
        }
        else
        {
            retvar = sString.Substring(iSPos, iEPos - iSPos);
        }
        return FixNullStr(retvar);
	}

    public string GetAssignValByIndex(string sString, string  sAssignment, string sDelimiter, int  index)
    {
        string retvar = "";
        //Searches for the value between (or text), if not found will return empty string
        //index = 0 is equal to start

        if(sAssignment == "" || sAssignment == null)
        {
            sAssignment = "[";
        }

        if (sDelimiter == "" || sDelimiter == null)
        {
            sDelimiter = "]";
        }


        int q=0, iPos=0, iStrPos=0, iEndPos=0;


        // Each character is compared with sAssignment as a one-character string, so only a
        // single-character opener can ever be counted; iPos records the position of occurrence
        // number index.
        for (int n = 0; n < sString.Length; n++)
        {
            if (sString[n].ToString() == sAssignment)
            {
                q++;
                if (q == index)
                {
                    iPos = n;
                }
            }

        }
        //---for - end
        if (q < index) { return ""; }

        // Trace: in "x[ab]y[cd]" with index 2, the openers are at 1 and 6, so iPos=6 and "]" is
        // found at 9, giving Substring(7,2) = "cd".
        iEndPos = sString.IndexOf(sDelimiter, iPos);
        if (iEndPos == -1)
        {
            // With no closing delimiter, the value runs to the end of the string.
            iEndPos = sString.Length;
        }

        if (iPos == -1 || iEndPos == -1   || iEndPos <= iPos )
        {
            retvar = "";
        }
        else
        {
            iStrPos = iPos +1;
            retvar = sString.Substring(iStrPos, iEndPos - iStrPos);
        }

        return retvar;
    }

    public Int32 GetAssignValByIndex_Int32(string sString, string sAssignment, string sDelimiter, int index)
    {
        string s;
        Int32 iVal;
        s = GetAssignValByIndex(sString, sAssignment, sDelimiter, index);
        if (Int32.TryParse(s, out iVal))
        {
            return iVal;
        }
        // A missing or unparseable value yields 0.
        return 0;
    }

    public int GetAssignVal_Int(string sSearchStr, string sAssignment, string sDelim, int iMax, int iMin)
    {
        int iRetVar = iMin;
        string sVal = "";

        if (sDelim.Length == 0)
        {
            // An empty delimiter defaults to ";".
            sDelim = ";";
        }

        sVal = GetAssignVal(sSearchStr, sAssignment, false, sDelim);
        if (isNumeric(sVal, NumberStyles.Integer))
        {
            // The parsed value is clamped into range, so "150" with iMax 100 and iMin 0 gives 100;
            // text that is not an integer leaves iMin.
            iRetVar = (int)Math.Max(Math.Min(Convert.ToDouble(sVal), iMax), iMin);
        }

        if (iRetVar < iMin)
        {
            iRetVar = iMin;
        }

        if (iRetVar > iMax)
        {
            iRetVar = iMax;
        }

        return iRetVar;
    }

    public decimal GetAssignVal_Dec(string sSearchStr, string sAssignment, string sDelim, decimal iMax, decimal iMin)
    {
        decimal iRetVar = iMin;
        string sVal = "";

        if (sDelim.Length == 0)
        {
            sDelim = ";";
        }

        sVal = GetAssignVal(sSearchStr, sAssignment, false, sDelim);
        if (isNumeric(sVal, NumberStyles.Float))
        {
            // Decimal.Parse uses the current culture here as well, matching the isNumeric check
            // above.
            iRetVar = Decimal.Parse(sVal, NumberStyles.Float);
        }

        if (iRetVar < iMin)
        {
            iRetVar = iMin;
        }

        if (iRetVar > iMax)
        {
            iRetVar = iMax;
        }

        return iRetVar;
    }


	public strings()
	{
	}
}
