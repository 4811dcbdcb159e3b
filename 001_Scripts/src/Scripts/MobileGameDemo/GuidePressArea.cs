/*
 * Tells a guide shader which parts of a full-screen texture to leave open for up to two press
 * areas. Reset converts each area's widget rectangle into fractions of the given height and width
 * and writes them to the material as _EmptyFiled1 and _EmptyFiled2, or a zero vector when the area
 * is unset. It then re-enables the texture and assigns the guide shader.
 */
using UnityEngine;
namespace MobileGameDemo
{
    public class GuidePressArea : MonoBehaviour
    {
        public GameObject PressArea1;
        public GameObject PressArea2;
        public UITexture BackTexture;
           
           /// <summary>
           /// Parameters come height first, then width.
           /// </summary>
           public void Reset(float height, float wight)
           {

                if (null != PressArea1)
                {


                    UIWidget windget = PressArea1.GetComponent<UIWidget>();
                    float offsetWight = PressArea1.transform.localPosition.x + (wight / 2) + (windget.width / 2f);
                    // Assumes local coordinates centred on the screen. E.g. with height 640, width
                    // 1136 and an area at (0,0) sized 100×100, x gives (0.456, 0.544) and y gives
                    // (0.422, 0.578), a centred box.
                    float offsetHeight = PressArea1.transform.localPosition.y - (height / 2) + (windget.height / 2f);

                    float offsetXRatio = offsetWight / wight;
                    float offsetYRatio = offsetHeight / height;
                    float widthRatio = windget.width / wight;
                    float heightRatio = windget.height / height;

                    // The vector holds x minimum, x maximum, y minimum and y maximum, in that
                    // order.
                    BackTexture.material.SetVector("_EmptyFiled1", new Vector4(offsetXRatio - widthRatio, offsetXRatio, 1.0f + offsetYRatio - heightRatio, 1.0f + offsetYRatio));
                }
                else
                {
                    BackTexture.material.SetVector("_EmptyFiled1", new Vector4(0, 0, 0, 0));

                }

                if (null != PressArea2)
                {

                    UIWidget windget = PressArea2.GetComponent<UIWidget>();
                    float offsetWight = PressArea2.transform.localPosition.x + (wight / 2) + (windget.width / 2f);
                    float offsetHeight = PressArea2.transform.localPosition.y - (height / 2) + (windget.height / 2f);

                    float offsetXRatio = offsetWight / wight;
                    float offsetYRatio = offsetHeight / height;
                    float widthRatio = windget.width / wight;
                    float heightRatio = windget.height / height;

                    BackTexture.material.SetVector("_EmptyFiled2", new Vector4(offsetXRatio - widthRatio, offsetXRatio, 1.0f + offsetYRatio - heightRatio, 1.0f + offsetYRatio));
                }
                else
                {
                    BackTexture.material.SetVector("_EmptyFiled2", new Vector4(0, 0, 0, 0));
                }

                BackTexture.enabled = false;
                BackTexture.enabled = true;
                // Shader.Find locates shaders by name and returns null if this one isn't included
                // in the build.
                BackTexture.material.shader = Shader.Find("Unlit/Transparent Colored Guide");
           }

           public void Test()
           {
               BackTexture.material.shader = Shader.Find("Unlit/Transparent Colored Guide");
           }
    }
}
