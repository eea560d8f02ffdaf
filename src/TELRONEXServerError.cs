/*
 * Sorts Unity WWW responses into coarse error categories. GetError reads the status line (or,
 * failing that, the error text), keeps only its digits and maps known HTTP codes to Value.
 * GetTELRONEXError instead reads a custom response header and casts its number to TELRONEXError.
 * isError is a case-insensitive any-of substring test.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class TELRONEXServerError {

    public enum Value
    {
        OK,
        InternalServerError,
        Unauthorized,
        BadRequest,
        Forbidden,
        NotFound,
        Unknown,
    };

    public enum TELRONEXError
    {
        OK = -1,
        Unknown = 0,
        EmailExists = 40102
    }
    /// <summary>
    /// Returns true when any entry of subs occurs in error, ignoring case; an empty subs array
    /// gives false.
    /// </summary>
    static bool isError(string error,params string[] subs)
    {
        string check = error.ToLower();

        for (int i = 0; i < subs.Length; i++)
        {
            string sub = subs[i].ToLower();

            if (check.Contains(sub))
            {
                return true;
            }
        }

        return false;
    }
    public static TELRONEXError GetTELRONEXError(WWW www)
    {
        string ErrorCode = string.Empty;

        www.responseHeaders.TryGetValue("TELRONEX-ERROR-CODE", out ErrorCode);

        if (!string.IsNullOrEmpty(ErrorCode))
        {
            Debug.Log(ErrorCode);
            // Strips the "FTP-" prefix, so "FTP-40102" parses to 40102, which is EmailExists.
            ErrorCode = ErrorCode.Replace("FTP-", string.Empty);

            int val = -1;
            // A failed parse leaves val at 0, so the cast yields Unknown; numbers with no enum
            // member are cast through unchanged.
            int.TryParse(ErrorCode, out val);

            TELRONEXError result = (TELRONEXError)val;
            
            return result;
        }

        return TELRONEXError.Unknown;
    }
    public static Value GetError(WWW www)
    {
        
        try 
        {
            // An empty error means the request succeeded, so the headers are not inspected.
            if (string.IsNullOrEmpty(www.error))
            {
                return Value.OK;
            }

            string result = null;

            // Falls back from the STATUS header to the "NULL" key, then to the error text itself.
            if (!www.responseHeaders.TryGetValue("STATUS", out result))
            {
                if(!www.responseHeaders.TryGetValue("NULL", out result))
                {
                    result = www.error;
                }
            }
            if (string.IsNullOrEmpty(result))
            {
                return Value.Unknown;
            }
            else if(result.Contains("Could not resolve host:") || result.Contains("Host not found"))
            {
                return Value.Unknown;
            }
            string check = result;

            result = result.ToLower();
            result = result.Replace("http/1.1", string.Empty);
            result = result.Trim();
            // Example: "HTTP/1.1 404 Not Found" loses the version and then every non-digit,
            // leaving "404"; removing the version first keeps its "11" out of the code.
            result = Regex.Replace(result, "[^0-9]", string.Empty);

            int val = 0;

            int.TryParse(result, out val);
            Debug.Log("NetResult: " + result + " value: " + val);

            if (val == 200)
            {
                return Value.OK;
            }
            else if (val == 404)
            {
                return Value.NotFound;
            }              
            else if (val == 401)
            {
                return Value.Unauthorized;
            }
            else if (val == 400)
            {
                return Value.BadRequest;
            }
            else if (val == 500)
            {
                return Value.InternalServerError;
            }

            // Any other code, including unparsable text where val is 0, maps to Unknown.
            return Value.Unknown;
        }
        catch (System.Exception e)
        {
            // Exceptions are logged and reported as Unknown rather than rethrown.
            Debug.LogException(e);
        }

        return Value.Unknown;
        
    }
}
