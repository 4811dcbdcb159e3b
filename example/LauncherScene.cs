/*
 * Builds in code the launcher screen that the update manager works with: a UI Root tree holding a
 * progress slider and labels, and a MsgBox_Laun prefab registered with Resources so it can be
 * loaded by name. Build has to run before ShownBox or Click. ShownBox looks up UI Root by name,
 * and Click follows the Button3/Background path that Build creates inside the box.
 */
using GameResUpdate;
using UnityEngine;

/// <summary>
/// 启动器画面的场景: UI Root 与 MsgBox_Laun 预设, 如 Unity 场景所持有的
/// </summary>
public static class LauncherScene
{
    // 搭建场景, 放入预设, 加上 GameResUpdateMng (Awake 即时运行)
    public static GameResUpdateMng Build()
    {
        GameObject root = new GameObject("UI Root");
        GameObject progress = AddChild(root, "Progress");
        progress.AddComponent<UISlider>();
        AddLabel(progress, "ProgressText", false);
        AddLabel(root, "BadConnect", false);
        GameObject banBen = AddChild(root, "BanBen");
        AddLabel(banBen, "ZuiXing", true);
        AddLabel(banBen, "DanQian", true);
        AddLabel(root, "TiShi", true);

        GameObject box = new GameObject("MsgBox_Laun");
        box.AddComponent<UIPanel>();
        AddLabel(AddLabel(box, "Title", true), "Shadow", false);
        AddLabel(box, "Msg", false);
        AddLabel(AddChild(AddChild(box, "Button3"), "Background"), "Label", true);
        // Put takes the box out of the scene, so it stays hidden and is not found under UI Root
        // until the manager loads and places an instance.
        Resources.Put("MsgBox_Laun", box);

        // Created last because its Awake runs inside AddComponent and may look up the objects
        // built above.
        return new GameObject("GameResUpdateMng").AddComponent<GameResUpdateMng>();
    }

    // 显示中的消息框 (UI Root 下带 UIPanel 的激活物体), 没有时为 null
    public static GameObject ShownBox()
    {
        // Returns on the first active panel found, so with several boxes shown only one is
        // reported.
        foreach (UIPanel panel in GameObject.Find("UI Root").GetComponentsInChildren<UIPanel>(false))
        {
            return panel.gameObject;
        }
        return null;
    }

    // 如 NGUI 的 UICamera 一样, 向消息框按钮发送点击
    public static void Click(GameObject box)
    {
        box.transform.FindChild("Button3/Background").gameObject.SendMessage("OnClick", null);
    }

    private static GameObject AddChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    private static GameObject AddLabel(GameObject parent, string name, bool shadow)
    {
        GameObject go = AddChild(parent, name);
        go.AddComponent<UILabel>();
        if (shadow)
        {
            AddChild(go, "Shadow").AddComponent<UILabel>();
        }
        return go;
    }
}
