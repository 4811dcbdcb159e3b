public class AndroidForceUpdateAddressProperty
{
    public string mSKDName;

    public string mURL;

    public AndroidForceUpdateAddressProperty(string[] items)
    {
        int index = 1;
        mSKDName = items[index++];
        mURL = items[index];
    }
}
