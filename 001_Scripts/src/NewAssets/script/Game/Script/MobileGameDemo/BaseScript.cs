/*
 * Declares empty overridable FixedUpdate, Update and LateUpdate hooks for subclasses.
 */
using UnityEngine;

namespace MobileGameDemo
{
	// 特效基类脚本
	public class BaseScript : MonoBehaviour
	{
		protected virtual void FixedUpdate()							{}
		protected virtual void Update()									{}
		protected virtual void LateUpdate()								{}
	}
}
