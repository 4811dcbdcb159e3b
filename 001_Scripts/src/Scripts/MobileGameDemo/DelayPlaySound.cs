/*
 * Plays audioClip once through NGUITools.PlaySound after delay seconds of unscaled time, then
 * disables itself.
 */
using System;
using UnityEngine;

// 此文件实现 在指定时间后，播放一个音效
namespace MobileGameDemo
{
    public class DelayPlaySound : MonoBehaviour
    {
        [Range(0.0f, 1.0f)]
        public float volume = 1;

        [Range(0.0f, 1.0f)]
        public float pitch = 1;
        public AudioClip audioClip;

        public float delay = 0;
        float mDeltaTime = 0;

        void Start()
        {
            mDeltaTime = 0;
        }
        public void Update()
        {

            

            mDeltaTime += Time.unscaledDeltaTime;
            if (mDeltaTime >= delay)
            {
                NGUITools.PlaySound(audioClip, this.volume, this.pitch);
                // Start does not run again on re-enable, so the elapsed time stays past delay and
                // re-enabling plays the clip on the next frame.
                this.enabled = false;
                return;
            }
           
        }
    }
}
