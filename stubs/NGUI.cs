// NGUI 替身 (stand-in): 只有工程脚本用到的控件值与 UIEventListener. 不绘制任何东西.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width;
    public int height;
}

public class UILabel : UIWidget
{
    public string text;
}

public class UITexture : UIWidget
{
    public Material material;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIPanel : MonoBehaviour
{
    public int depth;
    public float alpha = 1;
}

// 宿主的输入 (如 NGUI 的 UICamera) 发送 OnClick, OnPress, OnDrag, OnHover 消息
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;
    public BoolDelegate onHover;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }

    void OnHover(bool isOver)
    {
        if (onHover != null)
        {
            onHover(gameObject, isOver);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

public static class NGUITools
{
    private static AudioSource sSource;

    // 在一个 AudioSource 上以给定音量与音调播放
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (sSource == null)
        {
            sSource = new GameObject("PlaySound").AddComponent<AudioSource>();
        }
        sSource.clip = clip;
        sSource.volume = volume;
        sSource.pitch = pitch;
        sSource.Play();
        return sSource;
    }
}
