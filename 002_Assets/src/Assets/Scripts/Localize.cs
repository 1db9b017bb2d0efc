/*
 * Replaces each @{key} marker in a string with the text Fusion.Localization returns for that key
 * in CurrentLanguage, expanding one marker at a time.
 */
using System;
using System.Text;

	
public class Localize
{
	
//지역화 처리
    static readonly Localize instance = new Localize();

    private Localize()
    {
        // Starts in the device's system language; callers may switch it through the setter.
        CurrentLanguage =  UnityEngine.Application.systemLanguage;
    }

    public static Localize Instance
    {
        get
        {
            return instance;
        }
    }

    public UnityEngine.SystemLanguage CurrentLanguage { get; set;}


    /// <summary>
    /// Finds the first "@{" and the next "}" after it, splices in the looked-up text and recurses
    /// on the result, e.g. "A@{k}B" becomes "A" + GetString("k") + "B". An unclosed marker returns
    /// the string unchanged.
    /// </summary>
    public string LocalizeKey(string strValue)
    {
        int nStart = string.IsNullOrEmpty(strValue) ? -1 : strValue.IndexOf("@{");

        if (!string.IsNullOrEmpty(strValue) && nStart >= 0)
        {
            Fusion.Localization loca = Fusion.Localization.Instance;

            int nPos = strValue.IndexOf("}", nStart + 2);
            if (nPos < 0)
            {
                return strValue;
            }

            string strSrc = strValue.Substring(nStart + 2, nPos - (nStart + 2));
            string strKey = loca.GetString(strSrc, CurrentLanguage);

            strValue = LocalizeKey(strValue.Substring(0, nStart) + strKey + strValue.Substring(nPos + 1));
        }
        return strValue;
    }

      		
}
