/*
 * Destory destroys the GameObject carrying this component, children included.
 */
using UnityEngine;

namespace MobileGameDemo
{
    public class DestroySelf : MonoBehaviour
    {
        public void Destory()
        {
            GameObject.Destroy(this.gameObject);
        }	
    }
}
