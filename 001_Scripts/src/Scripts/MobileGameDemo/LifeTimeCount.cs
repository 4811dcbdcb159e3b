/*
 * Calls mHandle once after lifeTime seconds of unscaled time; the clock runs only while a handler
 * is set, and firing clears it.
 */
using UnityEngine;

namespace MobileGameDemo
{
	/// <summary>
	/// 自定义生命时长，生命时长到达后，回调mHandle
	/// </summary>
    public class LifeTimeCount : MonoBehaviour
    {
        public delegate void VoidDelegate();
        public VoidDelegate mHandle = null;
        public float lifeTime = 2;
        private float mTimeDelat = 0;

        // Update is called once per frame
        void Update()
        {
            if (null != mHandle)
            {
                // The count is never reset, so a handler assigned after one has fired runs on the
                // next frame.
                mTimeDelat += Time.unscaledDeltaTime;
                if (mTimeDelat > lifeTime)
                {
                    mHandle();
                    mHandle = null;
                }
            }
        }
    }
}
