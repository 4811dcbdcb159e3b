/*
 * Makes sure only the newest open UI shows its grey background widget, by toggling
 * UIWidget.enabled rather than alpha. Each instance registers mSpecifiedBackSprite in Awake.
 * OnEnable disables all registered widgets, enables its own and pushes it on a stack, and
 * OnDisable pops it and re-enables the new top. Static callbacks run after the stacks change, so
 * they can read AllNeedActiveCount and AllNeedActiveUsedBackBlurCount.
 */
using System.Collections.Generic;

using UnityEngine;

namespace MobileGameDemo
{
    // 为解决UI界面嵌套时，UI背景节点的隐藏问题而设计此脚本。
    // 主要原理是通过 enable 修改 灰色背景界面的隐藏。
    public class GreyBackScreenControl : MonoBehaviour
    {
        public delegate void VoidDelegate();


        public static VoidDelegate mOnEnableHandle = null;

        public static VoidDelegate mOnDisableHandle = null;

        // 全屏幕UI Panel栈
        static List<UIWidget> mAllBackSprite = new List<UIWidget>();

        // 当前需要激活UI节点 的栈
        static List<UIWidget> mAllNeedActive = new List<UIWidget>();
        /// <summary>
        /// Tracks the open widgets whose owners asked for background blur; its count changes with
        /// them but never affects which widget is shown.
        /// </summary>
        static List<UIWidget> mAllNeedActiveUsedBackBlur = new List<UIWidget>();

        // 如果不采用自动关联的节点，而使用 指定的节点就需要在这里指定
        public UIWidget mSpecifiedBackSprite;

        // 是否需要 背景模糊， 对应相应的 sprite 节点
        public bool mUseBackBlurEffect = true;

        public GreyBackScreenControl()
        {

        }


        public static int AllNeedActiveCount()
        {
            return mAllNeedActive.Count;
        }

        public static int AllNeedActiveUsedBackBlurCount()
        {
            return mAllNeedActiveUsedBackBlur.Count;
        }

        static void DisableAll()
        {
            
            for (int i = 0; i < mAllBackSprite.Count; ++i)
            {
                mAllBackSprite[i].enabled = false;
            }
        }

        void Awake()
        {
            // mSpecifiedBackSprite must be assigned before Awake, as all the lifecycle methods
            // here use it.
            mAllBackSprite.Add(mSpecifiedBackSprite);
        }


        void OnEnable()
        {          
            DisableAll();

            mSpecifiedBackSprite.enabled = true;
            mAllNeedActive.Add(mSpecifiedBackSprite);

            if (mUseBackBlurEffect)
            {
                mAllNeedActiveUsedBackBlur.Add(mSpecifiedBackSprite);
            }

            if (null != mOnEnableHandle)
            {
                mOnEnableHandle();
            }
        }

        void OnDestroy()
        {
            mAllBackSprite.Remove(mSpecifiedBackSprite);
        }


        void OnDisable()
        {
            mSpecifiedBackSprite.enabled = false;
            // List.Remove takes out only the first matching entry, so a widget pushed twice keeps
            // one copy.
            mAllNeedActive.Remove(mSpecifiedBackSprite);
            mAllNeedActiveUsedBackBlur.Remove(mSpecifiedBackSprite);

            if (mAllNeedActive.Count > 0)
            {
                mAllNeedActive[mAllNeedActive.Count - 1].enabled = true;
            }

            if(null != mOnDisableHandle)
            {
                mOnDisableHandle();
            }
        }
    }
}
