/*
 * Supplies localized text by numeric key. GetLauStr fixes the language once: the second '|' field
 * of LanguageSet, overridden by line twelve of user.cfg when present. GetStr loads that language's
 * FontText table on first use into a static dictionary that is reused afterwards.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;


public class FontTextPropertyMgr
{
    public static string mLanguage;

    private static bool mCheckUserCfg = false;

    /* 文字资源配置表项列表 */
    private static Dictionary<uint, string> propertyCfgList = null;

    public static string GetLauStr()
    {
        if (!mCheckUserCfg)
        {
            TextAsset config = Resources.Load("LanguageSet") as TextAsset;
            string data = config.text;
            // Index 1 is the text between the first and second '|', so "a|b|c" yields "b".
            mLanguage = data.Split('|')[1];
			// Errors reading user.cfg are ignored and the LanguageSet value stands.
			try
			{
				string userCfgPath = string.Format("{0}/{1}", MobileGameDemo.PublicInfo.ClientUserPersistentDataPath, "user.cfg");
				if (File.Exists(userCfgPath))
				{
					StreamReader sr = new StreamReader(userCfgPath);
					// Eleven lines are skipped so the next ReadLine returns line twelve; a shorter
					// file gives null and keeps the default.
					int i = 1;
					while (i++ < 12)
					{
						sr.ReadLine();
					}
					string str = sr.ReadLine();
					if (str != null)
					{
						mLanguage = str;
					}
				}
			}
			catch (System.Exception)
			{
			}

            // Set even after a failure, so user.cfg is examined at most once.
            mCheckUserCfg = true;
        }
        return mLanguage;
    }

    public static string GetStr(uint key)
    {
        if (propertyCfgList == null)
        {
            propertyCfgList = new Dictionary<uint, string>();

            string language = GetLauStr();
            TextAsset fontText = Resources.Load(string.Format("{0}/FontText", language)) as TextAsset;
            Stream stream = new MemoryStream(fontText.bytes);
            StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
            string textTemp;
            while ((textTemp = streamReader.ReadLine()) != null)
            {
                char[] split = { '\t' };
                string[] items = textTemp.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
                if (items.Length > 1)
                {
                    // Later rows with the same key overwrite earlier ones, and each literal
                    // backslash-n becomes a real newline.
                    propertyCfgList[System.Convert.ToUInt32(items[0])] = items[1].Replace("\\n", "\n");
                }
            }
            streamReader.Close(); streamReader.Dispose();
            stream.Close(); stream.Dispose();
        }
        if (propertyCfgList.ContainsKey(key))
        {
            return propertyCfgList[key];
        }
        else
        {
            return null;
        }
    }
}
