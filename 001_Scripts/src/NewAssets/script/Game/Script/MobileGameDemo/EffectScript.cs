using UnityEngine;

namespace MobileGameDemo
{
    /// <summary>
    /// 特效使用的脚本, 后续可根据这个用作 特效行为的添加
    /// </summary>
    public class EffectScript : MonoBehaviour
    {
        /// <summary>
        /// Public, so it can be set in the Inspector on each effect instance.
        /// </summary>
        public float lifeTime = 2;
       // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
          
        }
    }
}
