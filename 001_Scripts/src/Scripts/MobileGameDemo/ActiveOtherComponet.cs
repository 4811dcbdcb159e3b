/*
 * After DelayTime[i] seconds of unscaled time, sets NeedActiveBehaviours[i].enabled to
 * mActived[i]; the three arrays are parallel, and Reset restarts the clock.
 */
using UnityEngine;

// 此文件实现 在指定时间改变指定 Behaviour 的Enable 属性
namespace MobileGameDemo
{
    public class ActiveOtherComponet : MonoBehaviour
    {
        public Behaviour[] NeedActiveBehaviours;
        public bool[] mActived;
        public float[] DelayTime;
        float mDeltaTime = 0;
        void Start()
        {
            mDeltaTime = 0;
        }
        public void Update()
        {
            mDeltaTime += Time.unscaledDeltaTime;
            int num = NeedActiveBehaviours.Length;
            // If the lengths differ, nothing is applied, though the clock keeps running.
            if (num != mActived.Length || num != DelayTime.Length)
            {// 错误了
                return;
            }

            for (int i = 0; i < num; ++i)
            {
                // Once past its delay, an entry is reapplied every frame, overriding other changes
                // to that behaviour's enabled flag.
                if (DelayTime[i] < mDeltaTime)
                {
                    if (null == NeedActiveBehaviours[i])
                    {// 没有节点 不设置
                        continue;
                    }

                    NeedActiveBehaviours[i].enabled = mActived[i];
                }
            }
        }

        public void Reset()
        {
            mDeltaTime = 0;
        }
    }
}
