/*
 * Orbits and zooms the earth camera around the object this component sits on from mouse or touch
 * input, and picks the object under the pointer so GameManager can scale it while it is pressed.
 * Start picks the input mode once from the platform. Update then runs one of two parallel branches
 * each frame, both gated by GameManager's update flag and by a check on whether the pointer is
 * over UI. A drag yaws or pitches GameManager.earthCameraGo, and the wheel or a pinch steps its
 * zoom. The picked object and a pitch-over flag persist in fields between frames.
 */
using UnityEngine;
using ControlType = ExhibitionInput.ControlType;

namespace ARGlobe
{
    /// <summary>
    /// Update dereferences GameManager.Instance, its earthCameraGo with a Camera component, and
    /// EventSystem.current on every frame the flag allows, so all of them must exist while this
    /// runs.
    /// </summary>
    public class EarthCommonInput : MonoBehaviour
    {
        private Touch oldTouch1;  //上次触摸点1(手指1)
        private Touch oldTouch2;  //上次触摸点2(手指2)
        /// <summary>
        /// Chosen once in Start: touch on iPhone and Android players, mouse everywhere else, the
        /// editor included.
        /// </summary>
        private ControlType controlType;
        /// <summary>
        /// Holds the object picked on press until release, so the same object is passed to
        /// ScaleSelectedGo with false. That object is null when the ray hit nothing.
        /// </summary>
        private GameObject selectedGo;
        /// <summary>
        /// Persists across frames. Only a vertical drag updates it and only a horizontal drag reads
        /// it, so yaw stays inverted until a later vertical drag brings the camera back upright.
        /// </summary>
        private bool reverseFlag;


        // Use this for initialization
        void Start()
        {
            float t1 = Time.realtimeSinceStartup;
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                controlType = ControlType.touchControl;
            }
            else
            {
                controlType = ControlType.mouseControl;
            }
            float t = Time.realtimeSinceStartup- t1;
            Debug.Log(" EarthCommonInput  Start  " + t + " seconds");

        }

        // Update is called once per frame
        void Update()
        {
            // While GameManager's GameUpdateFlag is false, every input is ignored, presses and
            // releases alike, and selectedGo keeps whatever value it had.
            if (!GameManager.Instance.GameUpdateFlag)
            {
                return;
            }

            if (controlType == ControlType.mouseControl)
            {
                // Skipping here stops a click or drag on a UI element from also rotating the globe
                // or selecting an object. A release over the UI still ends the press below.
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() && !Input.GetMouseButtonUp(0))
                {
                    return;
                }
                // Axis readings become degrees of rotation. For example, a Mouse X reading of 1.5
                // gives eulerX 3, which is a 3-degree yaw.
                float speed = 2.0f;

                if (Input.GetMouseButton(0))
                {
                    float eulerX = Input.GetAxis("Mouse X") * speed;
                    float eulerY = Input.GetAxis("Mouse Y") * speed;

                    // Only the dominant axis is applied per frame, so a diagonal drag turns about
                    // one axis. On a tie, such as 2 against -2, the vertical branch wins.
                    if (Mathf.Abs(eulerX) > Mathf.Abs(eulerY))
                    {
                        //改变目标对象的观察角度
                        if (reverseFlag)
                            GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, -Vector3.up, eulerX);
                        else
                            GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, Vector3.up, eulerX);
                    }
                    else
                    {
                        // The pitch turns about the camera's own right axis, negated, through this
                        // object's position. RotateAround about a point keeps the orbit distance
                        // unchanged.
                        GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, -GameManager.Instance.earthCameraGo.transform.right, eulerY);
                        
                        var dir = GameManager.Instance.earthCameraGo.transform.rotation;
                        // As on touch, reverseFlag is set when the camera's up is more than 90
                        // degrees from this object's up, that is when the camera has pitched over
                        // the pole. The flag then inverts the yaw axis for later horizontal drags.
                        float result = Mathf.Acos(Vector3.Dot(dir * Vector3.up, transform.up)) * Mathf.Rad2Deg;
                        if (Mathf.Abs(result) > 90f)
                            reverseFlag = true;
                        else
                            reverseFlag = false;
                    }
                }
                else
                {

                    //设置相机的可视视野
                    Camera mCamera = GameManager.Instance.earthCameraGo.GetComponent<Camera>();

                    //可视视野变大（缩小镜头）
                    if (Input.GetAxis("Mouse ScrollWheel") < 0)
                    {
                        //缩小视野数值设定
                        if (mCamera.fieldOfView <= 90)
                        {
                            // Any negative wheel reading steps the zoom by a fixed 2 degrees per
                            // frame, whatever its size. Because the test is <=90, a view at 90
                            // still grows to 92 and then stops.
                            mCamera.fieldOfView += 2;
                        }
                        // Both settings are stepped so the zoom works whichever projection the
                        // camera uses. Orthographic size climbs by 0.5 to at most 20.5.
                        if (mCamera.orthographicSize <= 20)
                        {
                            mCamera.orthographicSize += 0.5f;
                        }

                    }

                    //可视视野变小（放大镜头）
                    if (Input.GetAxis("Mouse ScrollWheel") > 0)
                    {
                        //放大视野数值设定
                        if (mCamera.fieldOfView > 20)
                        {
                            // From an even start, zooming in stops at 20: 22 becomes 20, and 20
                            // then fails the >20 test.
                            mCamera.fieldOfView -= 2;
                        }
                        if (mCamera.orthographicSize >= 1)
                        {
                            mCamera.orthographicSize -= 0.5f;
                        }
                    }
                }
                // This runs after the drag code, so on the press frame GetMouseButton is already
                // true and a rotation may also apply. A press over UI never gets here, while a
                // release over UI does.
                if (Input.GetMouseButtonDown(0))
                {
                    selectedGo = RayToObject(Input.mousePosition);
                    GameManager.Instance.ScaleSelectedGo(selectedGo,true);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // Releases the same object that was scaled on press, then forgets it, so a
                    // later release with no new pick passes null.
                    GameManager.Instance.ScaleSelectedGo(selectedGo, false);
                    selectedGo = null;
                }

            }
            else if (controlType == ControlType.touchControl)
            {
                if (Input.touchCount <= 0)
                {
                    return;
                }
                // Only the first finger is tested against the UI, so a second finger resting on a
                // button still zooms. A single finger lifted over the UI still ends the press below.
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)
                    && !(Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended))
                {
                    return;
                }
                // deltaPosition is in pixels, so 0.6 maps a 10-pixel horizontal move to a 6-degree
                // yaw.
                float speed = 0.6f;
                //当只有一个触摸点的时候，让摄像机旋转（也就是只能拖一个点）
                if (Input.touchCount == 1)
                {
                    // A touch has one phase per frame, so a single-finger frame rotates, picks or
                    // releases, never more than one of these.
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        // 手指在屏幕上的移动方向
                        Touch finger = Input.GetTouch(0);
                        Vector2 eulerVector = finger.deltaPosition;

                        float eulerX = eulerVector.x * speed;
                        float eulerY = eulerVector.y * speed;
                        if (Mathf.Abs(eulerX) > Mathf.Abs(eulerY))
                        {
                            //改变目标对象的观察角度
                            if (reverseFlag)
                                GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, -Vector3.up, eulerX);
                            else
                                GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, Vector3.up, eulerX);
                        }
                        else
                        {
                            GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, -GameManager.Instance.earthCameraGo.transform.right, eulerY);

                            // This measures the camera's up after the pitch. An angle above 90
                            // degrees to this object's up sets reverseFlag.
                            float dot = Vector3.Dot(GameManager.Instance.earthCameraGo.transform.up, transform.up);
                            float result = Mathf.Acos(dot) * Mathf.Rad2Deg;
                            if (result > 90f)
                                reverseFlag = true;
                            else
                                reverseFlag = false;

                        }
                    }
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        Debug.Log("TouchPhase.Began");
                        selectedGo = RayToObject(Input.GetTouch(0).position);
                        GameManager.Instance.ScaleSelectedGo(selectedGo, true);
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        Debug.Log("TouchPhase.Ended");
                        GameManager.Instance.ScaleSelectedGo(selectedGo, false);
                        selectedGo = null;
                    }
                }
                    //屏幕上有两个手指的时候控制相机的可视视野，来实现放大缩小
                else
                {
                    // Runs for two or more fingers, but only the first two touches are read.
                    Touch newTouch1 = Input.GetTouch(0); //第二个触摸点（第一根手指）
                    Touch newTouch2 = Input.GetTouch(1); //第二个触摸点（第二根手指）

                    // On the frame the second finger lands there is no earlier pair to compare
                    // with. The pair is stored as the baseline and the frame ends without zooming.
                    if (newTouch2.phase == TouchPhase.Began)
                    {
                        oldTouch2 = newTouch2;
                        oldTouch1 = newTouch1;
                        return;
                    }

                    float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position); //得到上次手指之间的距离
                    float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position); //得到当前手指之间的距离

                    //得到可视视野的变化量
                    float offset = newDistance - oldDistance;

                    //获取自身的相机组件

                    Camera mCamera = GameManager.Instance.earthCameraGo.GetComponent<Camera>();

                    //可视视野变大（缩小镜头）
                    if (offset < 0)
                    {
                        //缩小视野数值设定
                        if (mCamera.fieldOfView <= 90)
                        {
                            // Only the sign of the distance change counts. A 1-pixel pinch and a
                            // 50-pixel pinch each step field of view by 2 and orthographic size by
                            // 0.5, within the same limits as the wheel.
                            mCamera.fieldOfView += 2;
                        }
                        if (mCamera.orthographicSize <= 20)
                        {
                            mCamera.orthographicSize += 0.5f;
                        }

                    }

                    //可视视野变小（放大镜头）
                    if (offset > 0)
                    {
                        //放大视野数值设定
                        if (mCamera.fieldOfView > 20)
                        {
                            mCamera.fieldOfView -= 2;
                        }
                        if (mCamera.orthographicSize >= 1)
                        {
                            mCamera.orthographicSize -= 0.5f;
                        }
                    }

                    // The pair is stored after each compared frame, so the next frame measures
                    // only its own change.
                    oldTouch1 = newTouch1;
                    oldTouch2 = newTouch2;
                }

            }
        }

        /// <summary>
        /// Casts through Camera.main while GameManager is attaching a target, and through the earth
        /// camera otherwise. Returns the object of the hit's Transform, which for a collider under
        /// a Rigidbody is the Rigidbody's object, or null when nothing is hit.
        /// </summary>
        GameObject RayToObject(Vector3 screenPos)
        {
            Camera camera = Camera.main;
            if (!GameManager.Instance.isAttachingTarget)
                camera = GameManager.Instance.earthCameraGo.GetComponent<Camera>();

            Ray ray = camera.ScreenPointToRay(screenPos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
                return hit.transform.gameObject;
            else
                return null;
        }
    }
}
