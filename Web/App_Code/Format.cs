/*
 * Script-callable web service that formats a value by type code: 1 is a number, 2 a date, 3 a
 * percentage, and any other code is plain text. FormatNumber and FormatDate catch parse failures
 * and return an empty string. Percent parsing and text formatting can throw instead. FormatValue
 * catches those errors and rethrows them as a plain Exception.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
[System.Web.Script.Services.ScriptService]
public class Format : System.Web.Services.WebService
{

    public Format()
    {
    }
    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(UseHttpGet = false)]
    public string FormatValue(int type, string formatExpression, string value)
    {
        string result = "";
        try
        {
            switch(type)
            {
                case 1: result = FormatNumber(value, formatExpression); break;
                case 2: result = FormatDate(value, formatExpression); break;
                case 3: 
                    // A trailing percent sign divides by 100, so "12.5%" becomes 0.125, while
                    // "0.3" stays 0.3. The decimal is then turned back into text for FormatNumber.
                    decimal percentValue = GetPercentValue(value);
                    value = percentValue.ToString();
                    // A bare "{0}" is widened to two-decimal percent, so 0.125 renders as 12.50 %
                    // in the current culture.
                    if (formatExpression == "{0}")
                        formatExpression = "{0:P2}";
                    result = FormatNumber(value, formatExpression); 
                    break;
                default: result = FormatText(value, formatExpression); break;
            }
        }
        catch (Exception ex)
        {
            // Carriage returns and line feeds are stripped from the message. The new exception
            // does not keep the original type or stack trace.
            string message = ex.Message.Replace("\r", "");
            message = message.Replace("\n", "");
            throw new Exception(message);
        }
        return result;
    }
    public string FormatNumber(string formatValue, string formatExpression)
    {
        try
        {
            // Parsing uses the current culture, so the decimal separator depends on the server's
            // culture settings.
            double v = Convert.ToDouble(formatValue);
            return string.Format(formatExpression, v);
        }
        catch
        {
            return "";
        }
        

    }
    private decimal GetPercentValue(string value)
    {
        string v = "";
        // Empty input is treated as zero.
        if (value == "")
            value = "0";
        if (value.IndexOf("%") >= 0)
        {
            // Only the text before the first percent sign is kept.
            v = value.Split(new string[] { "%" }, System.StringSplitOptions.RemoveEmptyEntries)[0];
            return Convert.ToDecimal(v) / 100;
        }
        else
            return Convert.ToDecimal(value);
    }
    public string FormatDate(string formatValue, string formatExpression)
    {
        try
        {
            DateTime v = Convert.ToDateTime(formatValue);
            // The output always uses the current culture's short date pattern.
            return string.Format("{0:d}", v);
        }
        catch
        {
            return "";
        }
    }
    public string FormatText(string formatValue, string formatExpression)
    {
		// An expression without a {0} placeholder returns itself unchanged. A malformed one throws
		// FormatException, which reaches FormatValue.
		string v = string.Format(formatExpression, formatValue);
        return v.Trim();
    }
}
