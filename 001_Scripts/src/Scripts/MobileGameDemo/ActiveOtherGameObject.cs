/*
 * Sets each NeedActiveObjects[i] active state to mActived[i] once DelayTime[i] seconds of unscaled
 * time have passed; the three arrays are parallel. Start checks the setup, and on mismatched
 * lengths or an empty slot it logs an exception naming this node's hierarchy path and leaves the
 * component idle. Reset restarts the clock.
 */
using System;

using UnityEngine;
namespace MobileGameDemo
{
    public class ActiveOtherGameObject : MonoBehaviour
    {
        public GameObject[] NeedActiveObjects;
        public bool[] mActived;
        public float[] DelayTime;
        float mDeltaTime = 0;
        bool right = true;
        void Start()
        {
            mDeltaTime = 0;

            if (null == NeedActiveObjects || null == mActived || null == DelayTime)
            {
                right = false;
            }

            if (NeedActiveObjects.Length != mActived.Length
                || NeedActiveObjects.Length != DelayTime.Length
                || mActived.Length != DelayTime.Length)
            {
                right = false;
            }

            for (int i = 0; i < NeedActiveObjects.Length; ++i )
            {
                if(null == NeedActiveObjects[i])
                {
                    right = false;
                }
            }

            if(!right)
            {
                string text = "";
                getParentInfo(this.transform,ref text);
                Debug.LogException(new Exception("1 ActiveOtherGameObject 参数错误,节点信息是: "+text));
            }
        }

        /// <summary>
        /// Builds the path root first by recursing before appending; e.g. root UI, child Panel and
        /// this Btn give UI|-|Panel|-|Btn|-|.
        /// </summary>
        void getParentInfo(Transform tra, ref string text)
        {    
            if(null != tra.parent)
            {
                getParentInfo(tra.parent, ref text);
            }
            text = text + tra.gameObject.name + "|-|";
        }

        public void Update()
        {
            // Once right is false the component stays idle, as nothing here sets it back to true.
            if(!right)
                return;
            mDeltaTime += Time.unscaledDeltaTime;
            int num = NeedActiveObjects.Length;

            for (int i = 0; i < num; ++i)
            {
                if (DelayTime[i] < mDeltaTime)
                {
                    // Catches an object destroyed after Start; it logs the path and stops the
                    // component for good.
                    if (null == NeedActiveObjects[i])
                    {// 没有节点
                        string text = "";
                        getParentInfo(this.transform, ref text);
                        Debug.LogException(new Exception("2 ActiveOtherGameObject 参数错误,节点信息是: " + text));
                        right = false;
                        return;
                    }

                    // Entries past their delay are set again every frame.
                    NeedActiveObjects[i].SetActive(mActived[i]);
                }
            }
        }

        public void Reset()
        {
            mDeltaTime = 0;
        }
    }
}
