/*
 * Holds a per-button sound type number, defaulting to Int32.MaxValue, with no behaviour of its
 * own.
 */
using System;

using UnityEngine;

namespace MobileGameDemo
{
    /// <summary>
    /// 某个按钮如果需要单独特殊处理点击音效，需要使用此组件
    /// </summary>
    public class UIButtonSound : MonoBehaviour
    {
        public int mForceOnClickSoundType = Int32.MaxValue;
    }
}
