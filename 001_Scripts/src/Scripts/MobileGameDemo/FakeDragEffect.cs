/*
 * Simulates dragging DragObject from one UI region to another with NGUI pointer events. Pressing a
 * region shows DragObject at the pointer and marks a drag active, and dragging moves it. Hovering
 * over a region while the drag is active counts as success, and releasing without that counts as
 * failure. The drag state is static, so every instance on screen shares one drag.
 */
using UnityEngine;
namespace MobileGameDemo
{
    /// <summary>
    /// 假的拖动，特定的界面使用的。需要拽取某个UI节点，然后移动到另外一个UI节点上才能生效。
    /// </summary>
    public class FakeDragEffect : MonoBehaviour
    {
        public GameObject DragObject;
        
        public delegate void VoidDelegate(GameObject container, GameObject dragObject);
        public VoidDelegate BeginDragHandle;
        public VoidDelegate DragingHandle;
        public VoidDelegate DragFailHandle;
        public VoidDelegate EndDragHandle;

        static GameObject CurContanier;
        /// <summary>
        /// Only one drag can be active across all instances; a press on any region is ignored while
        /// one is.
        /// </summary>
        static bool DragActive = false;
        static bool NeedDragFail = false;
        void Start()
        {
            UIEventListener listener = UIEventListener.Get(gameObject);
            listener.onPress += RegionOnPress;
            listener.onDrag += RegionOnDrag;
            listener.onHover += RegionOnHover;
        }


        void Update()
        {
            // Failure is handled a frame late, so a hover on the drop region that arrives first
            // can clear the flag; whichever instance's Update runs first reports it with its own
            // DragFailHandle and DragObject.
            if(NeedDragFail)
            {
                if(null != DragFailHandle)
                {
                    DragFailHandle(CurContanier, DragObject);
                }
                DragActive = false;
                DragObject.SetActive(false);
                NeedDragFail = false;
            }
        }

        void RegionOnPress(GameObject go, bool state)
        {
            if(DragActive == false)
            {
                if (state == true)
                {
                    if(null != BeginDragHandle)
                    {
                        BeginDragHandle(go, DragObject);
                    }

                    Vector3 tempPos = new Vector3();
                    // Maps the pointer to local coordinates centred on the screen: with width
                    // 1280, x 1280 gives 1 × 640 × 1.7777 / 2 ≈ 568.9 and the centre gives 0; with
                    // height 720, y 0 gives -320.
                    tempPos.x = (Input.mousePosition.x - (Screen.width / 2f)) / (Screen.width/2f) * 640 * 1.7777f/2;
                    tempPos.y = (Input.mousePosition.y - (Screen.height / 2f)) / (Screen.height/2f) * 640/2;
                    tempPos.z = 1;

                    DragObject.gameObject.transform.localPosition = tempPos;
                    DragActive = true;


                    CurContanier = go;
                }
            }

            if(DragActive == true)
            {
                if(state == false)
                {// 拖失败了
                    NeedDragFail = true;
                }
            }
        }

        void RegionOnDrag(GameObject go,Vector2 delta)
        {
            // Called for every drag event, whether or not a drag is active.
            if (null != DragingHandle)
            {
                DragingHandle(go, DragObject);
            }

            if(null != DragObject)
            {
                Vector3 tempPos = new Vector3();
                tempPos.x = (Input.mousePosition.x - (Screen.width / 2f)) / (Screen.width/2f) * 640 * 1.7777f/2;
                tempPos.y = (Input.mousePosition.y - (Screen.height / 2f)) / (Screen.height/2f) * 640/2;
                tempPos.z = 1;
                DragObject.gameObject.transform.localPosition = tempPos;
            }
        }

        void RegionOnHover(GameObject go, bool state)
        {
            if (DragActive == true)
            {
                if (state == true)
                {// 拖动成功
                    if(null != EndDragHandle)
                    {
                        EndDragHandle(go, DragObject);
                    }
					DragObject.SetActive(false);
                    DragActive = false;
                    NeedDragFail = false;
                }
            }
        }
    }
}
