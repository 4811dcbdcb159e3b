/*
 * Plays each SoundClip[i] once when PlayTime[i] seconds have passed, through one AudioSource per
 * clip added to this object. Update counts unscaled time in play mode, while EditorUpdate takes a
 * caller-supplied step instead. Reset rewinds the clock, stops the sources and rearms every clip,
 * so scrubbing can replay them.
 */
using System;
using UnityEngine;
// 此文件实现 在指定时间后，播放一个音效
namespace MobileGameDemo
{
    public class EffectSoundScript : MonoBehaviour
    {

        public AudioClip[] SoundClip;
        public float[] PlayTime;

        /// <summary>
        /// IsPlay and SoundSource run parallel to SoundClip; PlayTime needs at least as many
        /// entries.
        /// </summary>
        private bool[] IsPlay = new bool[] { };

        private AudioSource[] SoundSource = new AudioSource[] { };

        float mLifeTime = 0;
        void Start()
        {

            mLifeTime = 0;
            CreateAudioSource();
        }

        void Update()
        {
            mLifeTime += Time.unscaledDeltaTime;
            int SoundClipLen = SoundClip.Length;
            for (int i = 0; i < SoundClipLen; ++i)
            {
                // IsPlay keeps a clip from restarting on later frames once its time has passed.
                if (IsPlay[i] == false && PlayTime[i] <= mLifeTime)
                {
                    SoundSource[i].Play();
                    IsPlay[i] = true;
                }
            }
        }

        public void EditorUpdate(float deltaTime)
        {
            mLifeTime += deltaTime;
            int SoundClipLen = SoundClip.Length;
            for (int i = 0; i < SoundClipLen; ++i)
            {
                if (IsPlay[i] == false && PlayTime[i] <= mLifeTime)
                {
                    SoundSource[i].Play();
                    IsPlay[i] = true;
                }
            }

        }


        public void Reset()    // editor模式拖动动画时，需要反复的播放动画，因此需要调用此函数。否则只有第一次才能播放音效
        {
            CreateAudioSource();
            mLifeTime = 0;
            int SoundClipLen = SoundClip.Length;
            for (int i = 0; i < SoundClipLen; ++i)
            {
                IsPlay[i] = false;
                SoundSource[i].Stop();
            }
        }

        public void CreateAudioSource()
        {
            int SoundClipLen = SoundClip.Length;
            // Sources are rebuilt only when the clip count differs from the source count, so
            // repeated Reset calls reuse them.
            if (SoundSource.Length != SoundClipLen)
            {
                // Array.Resize keeps existing elements, though the loop below overwrites each slot
                // with a new source.
                Array.Resize(ref IsPlay, SoundClipLen);
                Array.Resize(ref SoundSource, SoundClipLen);
                for (int i = 0; i < SoundClipLen; i++)
                {
                    AudioSource au = gameObject.AddComponent<AudioSource>();
					au.clip = SoundClip[i];
                    au.rolloffMode = AudioRolloffMode.Linear;
                    SoundSource[i] = au;
                    IsPlay[i] = false;
                }

            }
        }
    }
}
