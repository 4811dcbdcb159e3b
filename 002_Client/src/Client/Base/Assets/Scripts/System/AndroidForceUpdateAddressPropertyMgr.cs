/*
 * Builds a lookup from SDK name to Android force-update URL out of a UTF-8 text stream; only lines
 * whose first space- or tab-separated token is exactly '#' become entries.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;


public class AndroidForceUpdateAddressPropertyMgr
{
    public Dictionary<string, AndroidForceUpdateAddressProperty> propertyCfgList = new Dictionary<string, AndroidForceUpdateAddressProperty>();

    public AndroidForceUpdateAddressPropertyMgr(Stream stream)
    {
        StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
        string textTemp;
        while ((textTemp = streamReader.ReadLine()) != null)
        {
            char[] split = { ' ', '\t' };
            string[] items = textTemp.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
            // Blank lines give no tokens and are skipped; a marker row needs an SDK name and a URL
            // after '#'.
            if (items.Length > 0 && "#" == items[0])
            {
                AndroidForceUpdateAddressProperty p = new AndroidForceUpdateAddressProperty(items);
                // A repeated SDK name replaces the earlier row.
                propertyCfgList[p.mSDKName] = p;
            }
        }
        // The stream passed in is closed here too, so callers cannot reuse it.
        streamReader.Close(); streamReader.Dispose();
        stream.Close(); stream.Dispose();
    }

    public string GetURL(string sdkName)
    {
        if (propertyCfgList.ContainsKey(sdkName))
        {
            return propertyCfgList[sdkName].mURL;
        }
        else
        {
            return null;
        }
    }
}
