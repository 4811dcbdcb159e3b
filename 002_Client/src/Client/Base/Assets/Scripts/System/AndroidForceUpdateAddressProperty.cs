/// <summary>
/// One config row: SDK name from items[1], URL from items[2]; items[0] is skipped.
/// </summary>
public class AndroidForceUpdateAddressProperty
{
    public string mSDKName;

    public string mURL;

    public AndroidForceUpdateAddressProperty(string[] items)
    {
        int index = 1;
        mSDKName = items[index++];
        mURL = items[index];
    }
}
