/*
 * Keeps only the most recently enabled full-screen panel visible by setting UIPanel alpha, and
 * only while the static mUse switch is on. Awake registers each instance, and OnEnable hides every
 * registered one, then shows itself on top of a stack. OnDisable hides itself and reshows the new
 * top.
 */
using System.Collections.Generic;

using UnityEngine;



namespace MobileGameDemo
{
    public class FullScreenUIControl : MonoBehaviour {
        
        // 因为游戏中有很多全屏幕UI是采用创建销毁的形式显示，并且不能同时显示:概率动画UI和后续奖励表现UI
        // 因此他们在 Active时， 需要保证 最先mAllNeedActive.里面的节点 alpha 值为1，其他都为0，否则会出现 NGUI 绘制层级混乱
        public static bool mUse = false; 
        
        // 全屏幕UI Panel栈
        static List<GameObject> mAllBackNode = new List<GameObject>();

        // 当前需要激活UI节点 的栈
        static List<GameObject> mAllNeedActive = new List<GameObject>();
       

        static void SetAllPanelState(GameObject parent, float value)
        {
            // Passing true includes panels on inactive children, so hidden ones are set too.
            UIPanel[] allPanel = parent.GetComponentsInChildren<UIPanel>(true);
            foreach (UIPanel panel in allPanel)
            {
                panel.alpha = value;
            }
        }


        static void DisableAll()
        {
            if(!mUse)
                return;
            for (int i = 0;  i < mAllBackNode.Count; ++i)
            {
                SetAllPanelState(mAllBackNode[i],0);
            }
        }

        void Awake()
        {
            // Instances that wake while mUse is false are never registered, so others never hide
            // them.
            if(!mUse)
                return;

            mAllBackNode.Add(this.gameObject);
        }


        void OnEnable()
        {
            if(!mUse)
                return;
           
            DisableAll();

            SetAllPanelState(this.gameObject, 1.0f);
            mAllNeedActive.Add(this.gameObject);
        }

        void OnDestroy()
        {
            if(!mUse)
                return;
            mAllBackNode.Remove(this.gameObject);

        }


        void OnDisable()
        {
            if(!mUse)
                return;

            SetAllPanelState(this.gameObject, 0);
            mAllNeedActive.Remove(this.gameObject);

            if (mAllNeedActive.Count > 0)
            {
                // E.g. enabling A then B leaves B at alpha 1 and A at 0; disabling B restores A to
                // 1.
                SetAllPanelState(mAllNeedActive[mAllNeedActive.Count -1], 1.0f );
            }
        }

    }
}
