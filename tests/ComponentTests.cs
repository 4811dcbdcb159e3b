using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MobileGameDemo;
using UnityEngine;
using Xunit;

// 场景是全局的, 多个脚本有静态状态: 测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 组件: 由替身引擎的帧运行, 物理与输入以消息送达
public class ComponentTests : IDisposable
{
    List<GameObject> mObjects = new List<GameObject>();

    public void Dispose()
    {
        foreach (GameObject go in mObjects)
        {
            UnityEngine.Object.Destroy(go);
        }
    }

    GameObject New(string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        mObjects.Add(go);
        return go;
    }

    GameObject Child(GameObject parent, string name)
    {
        GameObject go = New(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static void Frames(int count, float delta)
    {
        for (int i = 0; i < count; i++)
        {
            MonoBehaviour.RunFrame(delta);
        }
    }

    static string Logged(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }

    static Mesh MeshOn(GameObject go)
    {
        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.mesh = new Mesh();
        filter.mesh.colors = new Color[1];
        filter.mesh.normals = new Vector3[1];
        return filter.mesh;
    }

    [Fact]
    public void StaticBatchStripsColorsAndNormalsUnlessItKeepsNormals()
    {
        GameObject root = New("Root");
        Mesh rootMesh = MeshOn(root);
        Mesh childMesh = MeshOn(Child(Child(root, "Child"), "GrandChild"));
        root.AddComponent<DStaticBatch>();
        GameObject keep = New("Keep");
        Mesh keepMesh = MeshOn(Child(keep, "Child"));
        keep.AddComponent<DStaticBatchHasNormal>();
        Frames(1, 0.1f);
        Assert.Null(rootMesh.colors);
        Assert.Null(rootMesh.normals);
        Assert.Null(childMesh.colors);
        Assert.Null(childMesh.normals);
        Assert.Null(keepMesh.colors);
        Assert.NotNull(keepMesh.normals);
    }

    [Fact]
    public void CollisionScriptPassesEventsToSubscribersAndSetsCollidability()
    {
        GameObject go = New("Body");
        go.AddComponent<Collider>();
        CollisionScript script = go.AddComponent<CollisionScript>();
        Collider other = New("Other").AddComponent<Collider>();
        List<object> got = new List<object>();
        CollisionScript.CollisionEventDelegate onCollision = c => got.Add(c);
        CollisionScript.TriggerEventDelegate onEnter = c => got.Add("enter");
        CollisionScript.TriggerEventDelegate onExit = c => got.Add("exit");
        script.CollisionEnterEvent += onCollision;
        script.TriggerEnterEvent += onEnter;
        script.TriggerExitEvnet += onExit;
        Collision collision = new Collision();
        go.SendMessage("OnCollisionEnter", collision);
        go.SendMessage("OnTriggerEnter", other);
        go.SendMessage("OnTriggerExit", other);
        Assert.Equal(new object[] { collision, "enter", "exit" }, got);

        script.CollisionEnterEvent -= onCollision;
        script.TriggerEnterEvent -= onEnter;
        script.TriggerExitEvnet -= onExit;
        go.SendMessage("OnCollisionEnter", collision);
        go.SendMessage("OnTriggerEnter", other);
        go.SendMessage("OnTriggerExit", other);
        Assert.Equal(3, got.Count);

        script.SetCollidableWith(other, false);
        Assert.True(Physics.GetIgnoreCollision(go.collider, other));
        script.SetCollidableWith(other, true);
        Assert.False(Physics.GetIgnoreCollision(go.collider, other));
    }

    [Fact]
    public void RegionTriggerPassesEnterStayAndExit()
    {
        GameObject go = New("Region");
        RegionTriggerScripts script = go.AddComponent<RegionTriggerScripts>();
        Collider other = New("Other").AddComponent<Collider>();
        List<string> got = new List<string>();
        script.TriggerEnterEvent += c => got.Add("enter");
        script.TriggerStayEvent += c => got.Add("stay");
        script.TriggerExitEvent += c => got.Add(c == other ? "exit" : "?");
        go.SendMessage("OnTriggerEnter", other);
        go.SendMessage("OnTriggerStay", other);
        go.SendMessage("OnTriggerExit", other);
        Assert.Equal(new[] { "enter", "stay", "exit" }, got);
    }

    [Fact]
    public void LuaInitHelperMakesOneSharedStateWithTheStandardLibraries()
    {
        LuaInitHelper.Lua = null;
        New("Lua1").AddComponent<LuaInitHelper>();
        UniLua.ILuaState first = LuaInitHelper.Lua;
        MoonSharp.Interpreter.Script script = (MoonSharp.Interpreter.Script)first;
        Assert.Equal("A", script.DoString("return string.upper('a')").String);
        Assert.Equal(2.0, script.DoString("return math.floor(2.5)").Number);
        New("Lua2").AddComponent<LuaInitHelper>();
        Assert.Same(first, LuaInitHelper.Lua);
    }

    [Fact]
    public void AutoGrowSliderGrowsWrapsAndStops()
    {
        GameObject go = New("Slider");
        AutoGrowSlider grow = go.AddComponent<AutoGrowSlider>();
        grow.mUISlider = go.AddComponent<UISlider>();
        grow.mGrowTime = 0.1f;
        grow.mGrowValue = 0.25f;
        List<float> updates = new List<float>();
        int finishes = 0;
        grow.mValueUpdateHandle = (value, total) => updates.Add(value);
        grow.mValueFinishHandel = () => finishes++;

        grow.AddValue(0.375f);
        Frames(3, 0.2f);
        Assert.Equal(new[] { 0.25f, 0.375f }, updates);
        Assert.Equal(0.375f, grow.mUISlider.value);

        // 到顶后减 1 并回调
        grow.mUISlider.value = 0.875f;
        grow.AddValue(0.25f);
        Frames(1, 0.2f);
        Assert.Equal(0.125f, grow.mUISlider.value);
        Assert.Equal(1, finishes);

        // 没有剩余值且不需要重置: 停在顶上, 不回调
        grow.mLastZeroValueInTopNeedReset = false;
        grow.mUISlider.value = 0.75f;
        grow.AddValue(0.25f);
        Frames(1, 0.2f);
        Assert.Equal(1f, grow.mUISlider.value);
        Assert.Equal(1, finishes);

        grow.mUISlider.value = 0;
        grow.AddValue(0.5f);
        grow.Reset();
        Frames(3, 0.2f);
        Assert.Equal(0f, grow.mUISlider.value);
    }

    [Fact]
    public void FollowSomeTimeFollowsTheTargetThroughBothCamerasWhileItsTimeLasts()
    {
        Camera gameCamera = New("GameCamera").AddComponent<Camera>();
        gameCamera.transform.localPosition = new Vector3(100, 0, 0);
        gameCamera.orthographicSize = 10;
        gameCamera.aspect = 2;
        Camera uiCamera = New("UICamera").AddComponent<Camera>();
        uiCamera.aspect = 2;
        GameObject uiRoot = New("UI Root");
        uiRoot.transform.localScale = new Vector3(0.0078125f, 0.0078125f, 1);
        Transform target = New("Target").transform;
        target.localPosition = new Vector3(110, 5, 0);

        FollowSomeTime follow = Child(uiRoot, "Follow").AddComponent<FollowSomeTime>();
        follow.GameCamera = gameCamera;
        follow.UICamera = uiCamera;
        follow.Target = target;
        follow.offset = new Vector3(0, 5.5f, 0);
        follow.followTime = 1;
        FollowSomeTime still = Child(uiRoot, "Still").AddComponent<FollowSomeTime>();
        still.GameCamera = gameCamera;
        still.UICamera = uiCamera;
        still.followTime = 1;
        still.transform.localPosition = new Vector3(7, 8, 9);

        Frames(1, 0.5f);
        Assert.True(new Vector3(128, 134, 0) == follow.transform.localPosition);
        Assert.True(new Vector3(7, 8, 9) == still.transform.localPosition);
        Frames(1, 0.5f);
        follow.transform.localPosition = Vector3.zero;
        Frames(1, 0.5f);
        Assert.True(Vector3.zero == follow.transform.localPosition);
    }

    [Fact]
    public void StarTimeCostLogsTheMarkAndBothTimes()
    {
        string log = Logged(() =>
        {
            StarTimeCost.Sample("first");
            Thread.Sleep(100);
            StarTimeCost.Sample("second");
        });
        string[] lines = log.Trim().Split('\n');
        Assert.StartsWith("name : (second)", lines[1]);
        float total = float.Parse(lines[1].Split(new[] { "T : ", "  S : " }, StringSplitOptions.None)[1]);
        float since = float.Parse(lines[1].Split(new[] { "S : " }, StringSplitOptions.None)[1]);
        Assert.InRange(since, 0.09f, 1f);
        Assert.InRange(total, since, Time.realtimeSinceStartup);
    }

    [Fact]
    public void ActiveOtherComponetSetsEnabledAfterEachDelay()
    {
        UILabel first = New("First").AddComponent<UILabel>();
        UILabel second = New("Second").AddComponent<UILabel>();
        second.enabled = false;
        ActiveOtherComponet active = New("Active").AddComponent<ActiveOtherComponet>();
        active.NeedActiveBehaviours = new Behaviour[] { first, null, second };
        active.mActived = new[] { false, true, true };
        active.DelayTime = new[] { 0.5f, 0.1f, 1.5f };
        ActiveOtherComponet unequal = New("Unequal").AddComponent<ActiveOtherComponet>();
        unequal.NeedActiveBehaviours = new Behaviour[] { second };
        unequal.mActived = new[] { false, false };
        unequal.DelayTime = new[] { 0f };

        Frames(3, 0.25f);
        Assert.False(first.enabled);
        Assert.False(second.enabled);
        Frames(4, 0.25f);
        Assert.True(second.enabled);

        first.enabled = true;
        active.Reset();
        Frames(1, 0.25f);
        Assert.True(first.enabled);
        Frames(2, 0.25f);
        Assert.False(first.enabled);
    }

    [Fact]
    public void ActiveOtherGameObjectSetsActiveAfterItsDelayOrLogsItsPath()
    {
        GameObject target = New("Target");
        ActiveOtherGameObject active = New("Active").AddComponent<ActiveOtherGameObject>();
        active.NeedActiveObjects = new[] { target };
        active.mActived = new[] { false };
        active.DelayTime = new[] { 0.5f };
        GameObject parent = New("Parent");
        ActiveOtherGameObject unequal = Child(parent, "Child").AddComponent<ActiveOtherGameObject>();
        unequal.NeedActiveObjects = new[] { target };
        unequal.mActived = new[] { true, true };
        unequal.DelayTime = new[] { 0f };
        ActiveOtherGameObject nullEntry = Child(parent, "Null").AddComponent<ActiveOtherGameObject>();
        nullEntry.NeedActiveObjects = new GameObject[] { null };
        nullEntry.mActived = new[] { true };
        nullEntry.DelayTime = new[] { 0f };

        string log = Logged(() => Frames(1, 0.25f));
        Assert.Contains("ActiveOtherGameObject 参数错误,节点信息是: Parent|-|Child|-|", log);
        Assert.Contains("ActiveOtherGameObject 参数错误,节点信息是: Parent|-|Null|-|", log);
        Assert.True(target.activeInHierarchy);
        Frames(2, 0.25f);
        Assert.False(target.activeInHierarchy);

        target.SetActive(true);
        active.Reset();
        Frames(1, 0.25f);
        Assert.True(target.activeInHierarchy);
    }

    [Fact]
    public void DelayPlaySoundPlaysOnceAfterItsDelay()
    {
        AudioClip clip = new AudioClip();
        DelayPlaySound sound = New("Sound").AddComponent<DelayPlaySound>();
        sound.audioClip = clip;
        sound.volume = 0.5f;
        sound.pitch = 0.75f;
        sound.delay = 1;
        Frames(1, 0.5f);
        GameObject player = GameObject.Find("PlaySound");
        Assert.True(player == null || player.GetComponent<AudioSource>().clip != clip);
        Frames(1, 0.5f);
        AudioSource source = GameObject.Find("PlaySound").GetComponent<AudioSource>();
        Assert.Same(clip, source.clip);
        Assert.Equal(0.5f, source.volume);
        Assert.Equal(0.75f, source.pitch);
        Assert.True(source.isPlaying);
        Assert.False(sound.enabled);
        source.Stop();
        Frames(2, 0.5f);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void EffectSoundPlaysEachClipOnceAtItsTimeUntilReset()
    {
        GameObject go = New("Effect");
        AudioClip first = new AudioClip();
        AudioClip second = new AudioClip();
        EffectSoundScript effect = go.AddComponent<EffectSoundScript>();
        effect.SoundClip = new[] { first, second };
        effect.PlayTime = new[] { 0.5f, 1.5f };
        Frames(3, 0.25f);
        AudioSource[] sources = go.GetComponentsInChildren<AudioSource>(true);
        Assert.Equal(2, sources.Length);
        Assert.Same(first, sources[0].clip);
        Assert.Same(second, sources[1].clip);
        Assert.All(sources, s => Assert.Equal(AudioRolloffMode.Linear, s.rolloffMode));
        Assert.True(sources[0].isPlaying);
        Assert.False(sources[1].isPlaying);
        sources[0].Stop();
        Frames(4, 0.25f);
        Assert.False(sources[0].isPlaying);
        Assert.True(sources[1].isPlaying);

        effect.Reset();
        Assert.False(sources[1].isPlaying);
        Assert.Equal(2, go.GetComponentsInChildren<AudioSource>(true).Length);
        effect.EditorUpdate(0.6f);
        Assert.True(sources[0].isPlaying);
        Assert.False(sources[1].isPlaying);
    }

    [Fact]
    public void DestroySelfDestroysItsObject()
    {
        GameObject go = New("Self");
        go.AddComponent<DestroySelf>().Destory();
        Assert.True(go == null);
        Assert.Null(GameObject.Find("Self"));
    }

    [Fact]
    public void FakeDragBeginsFollowsAndEndsOnHoverOrFailsOnRelease()
    {
        GameObject region = New("Region");
        GameObject drag = New("Drag");
        FakeDragEffect effect = region.AddComponent<FakeDragEffect>();
        effect.DragObject = drag;
        List<string> got = new List<string>();
        effect.BeginDragHandle = (container, dragObject) => got.Add("begin " + container.name + " " + dragObject.name);
        effect.DragingHandle = (container, dragObject) => got.Add("drag");
        effect.EndDragHandle = (container, dragObject) => got.Add("end " + container.name);
        effect.DragFailHandle = (container, dragObject) => got.Add("fail " + container.name);
        Frames(1, 0.1f);

        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        region.SendMessage("OnPress", true);
        Assert.True(new Vector3(0, 0, 1) == drag.transform.localPosition);
        Input.mousePosition = new Vector3(Screen.width, Screen.height, 0);
        region.SendMessage("OnDrag", new Vector2());
        Assert.Equal(640 * 1.7777f / 2, drag.transform.localPosition.x, 3);
        Assert.Equal(320f, drag.transform.localPosition.y, 3);
        region.SendMessage("OnHover", true);
        Assert.False(drag.activeInHierarchy);
        Assert.Equal(new[] { "begin Region Drag", "drag", "end Region" }, got);

        drag.SetActive(true);
        region.SendMessage("OnPress", true);
        region.SendMessage("OnPress", false);
        Assert.True(drag.activeInHierarchy);
        Frames(1, 0.1f);
        Assert.False(drag.activeInHierarchy);
        Assert.Equal("fail Region", got[got.Count - 1]);
    }

    [Fact]
    public void FullScreenUIControlShowsOnlyTheLastEnabledWhenUsed()
    {
        FullScreenUIControl.mUse = true;
        GameObject first = New("First");
        UIPanel firstPanel = Child(first, "Panel").AddComponent<UIPanel>();
        FullScreenUIControl firstControl = first.AddComponent<FullScreenUIControl>();
        GameObject second = New("Second");
        UIPanel secondPanel = second.AddComponent<UIPanel>();
        FullScreenUIControl secondControl = second.AddComponent<FullScreenUIControl>();
        Assert.Equal(0f, firstPanel.alpha);
        Assert.Equal(1f, secondPanel.alpha);
        secondControl.enabled = false;
        Assert.Equal(0f, secondPanel.alpha);
        Assert.Equal(1f, firstPanel.alpha);
        UnityEngine.Object.Destroy(first);
        UnityEngine.Object.Destroy(second);

        FullScreenUIControl.mUse = false;
        GameObject unused = New("Unused");
        UIPanel unusedPanel = unused.AddComponent<UIPanel>();
        unusedPanel.alpha = 0.5f;
        FullScreenUIControl unusedControl = unused.AddComponent<FullScreenUIControl>();
        unusedControl.enabled = false;
        unusedControl.enabled = true;
        Assert.Equal(0.5f, unusedPanel.alpha);
    }

    [Fact]
    public void GreyBackScreenShowsOnlyTheLastEnabledBackSprite()
    {
        int enables = 0;
        int disables = 0;
        GreyBackScreenControl.mOnEnableHandle = () => enables++;
        GreyBackScreenControl.mOnDisableHandle = () => disables++;
        int count = GreyBackScreenControl.AllNeedActiveCount();
        int blurCount = GreyBackScreenControl.AllNeedActiveUsedBackBlurCount();

        GameObject first = New("First", false);
        GreyBackScreenControl firstControl = first.AddComponent<GreyBackScreenControl>();
        UIWidget firstBack = Child(first, "Back").AddComponent<UIWidget>();
        firstControl.mSpecifiedBackSprite = firstBack;
        first.SetActive(true);
        GameObject second = New("Second", false);
        GreyBackScreenControl secondControl = second.AddComponent<GreyBackScreenControl>();
        UIWidget secondBack = Child(second, "Back").AddComponent<UIWidget>();
        secondControl.mSpecifiedBackSprite = secondBack;
        secondControl.mUseBackBlurEffect = false;
        second.SetActive(true);
        Assert.False(firstBack.enabled);
        Assert.True(secondBack.enabled);
        Assert.Equal(count + 2, GreyBackScreenControl.AllNeedActiveCount());
        Assert.Equal(blurCount + 1, GreyBackScreenControl.AllNeedActiveUsedBackBlurCount());
        Assert.Equal(2, enables);

        secondControl.enabled = false;
        Assert.False(secondBack.enabled);
        Assert.True(firstBack.enabled);
        Assert.Equal(count + 1, GreyBackScreenControl.AllNeedActiveCount());
        Assert.Equal(1, disables);
        GreyBackScreenControl.mOnEnableHandle = null;
        GreyBackScreenControl.mOnDisableHandle = null;
    }

    [Fact]
    public void GuidePressAreaSetsTheHolesFromThePressAreas()
    {
        GameObject area = New("Area");
        area.transform.localPosition = new Vector3(10, 20, 0);
        UIWidget widget = area.AddComponent<UIWidget>();
        widget.width = 100;
        widget.height = 50;
        GuidePressArea guide = New("Guide").AddComponent<GuidePressArea>();
        guide.PressArea1 = area;
        guide.BackTexture = New("Back").AddComponent<UITexture>();
        guide.BackTexture.material = new Material();
        guide.BackTexture.enabled = false;

        guide.Reset(640, 960);
        Vector4 hole = guide.BackTexture.material.GetVector("_EmptyFiled1");
        Assert.Equal(0.5625f - 100 / 960f, hole.x, 5);
        Assert.Equal(0.5625f, hole.y, 5);
        Assert.Equal(1 - 0.4296875f - 0.078125f, hole.z, 5);
        Assert.Equal(1 - 0.4296875f, hole.w, 5);
        Vector4 none = guide.BackTexture.material.GetVector("_EmptyFiled2");
        Assert.Equal(0f, none.x + none.y + none.z + none.w);
        Assert.True(guide.BackTexture.enabled);
        Assert.Equal("Unlit/Transparent Colored Guide", guide.BackTexture.material.shader.name);

        guide.BackTexture.material.shader = null;
        guide.Test();
        Assert.Equal("Unlit/Transparent Colored Guide", guide.BackTexture.material.shader.name);
    }

    [Fact]
    public void LifeTimeCountCallsItsHandleOnceAfterItsLifeTime()
    {
        LifeTimeCount count = New("LifeTime").AddComponent<LifeTimeCount>();
        count.lifeTime = 1;
        int calls = 0;
        count.mHandle = () => calls++;
        Frames(4, 0.25f);
        Assert.Equal(0, calls);
        Frames(4, 0.25f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void LightmapAssistPutsItsLightmapAtItsIndex()
    {
        LightmapData old = new LightmapData();
        LightmapSettings.lightmaps = new[] { old };
        Texture2D lightmap = new Texture2D();
        LightmapAssist grow = New("Grow").AddComponent<LightmapAssist>();
        grow.lightmap = lightmap;
        Frames(1, 0.1f);
        Assert.Equal(3, LightmapSettings.lightmaps.Length);
        Assert.Same(old, LightmapSettings.lightmaps[0]);
        Assert.Null(LightmapSettings.lightmaps[1].lightmapFar);
        Assert.Same(lightmap, LightmapSettings.lightmaps[2].lightmapFar);

        LightmapAssist replace = New("Replace").AddComponent<LightmapAssist>();
        replace.LightmapIndexs = 0;
        replace.lightmap = new Texture2D();
        Frames(1, 0.1f);
        Assert.Equal(3, LightmapSettings.lightmaps.Length);
        Assert.Same(replace.lightmap, LightmapSettings.lightmaps[0].lightmapFar);
        Assert.Same(lightmap, LightmapSettings.lightmaps[2].lightmapFar);

        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        New("None").AddComponent<LightmapAssist>();
        Frames(1, 0.1f);
        Assert.Same(lightmaps, LightmapSettings.lightmaps);
    }
}
