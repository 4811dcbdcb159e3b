using System;
using MobileGameDemo;
using UnityEngine;
using Xunit;

// 场景是全局的, 多个脚本有静态状态: 测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComponentTests
{
    [Fact]
    public void LifeTimeCountCallsItsHandleOnceAfterItsLifeTime()
    {
        GameObject go = new GameObject("LifeTime");
        LifeTimeCount count = go.AddComponent<LifeTimeCount>();
        count.lifeTime = 1;
        int calls = 0;
        count.mHandle = () => calls++;
        for (int i = 0; i < 4; i++)
        {
            MonoBehaviour.RunFrame(0.25f);
        }
        Assert.Equal(0, calls);
        for (int i = 0; i < 4; i++)
        {
            MonoBehaviour.RunFrame(0.25f);
        }
        Assert.Equal(1, calls);
        UnityEngine.Object.Destroy(go);
    }
}
