/*
 * Lets a touch drag pan a UISprite and a two-finger pinch scale it, between one and two times its
 * scale at setup. Get attaches the component and a trigger BoxCollider to a GameObject and hooks
 * that object's press event. A press that starts with a touch enters the ScaleSize mode, and
 * Update then pans and scales each frame until release. Touch positions are projected onto a plane
 * through this object's position with normal Vector3.back, using a camera on the sprite's layer.
 */
using UnityEngine;

using ObleFen.Utilities.Common;

/// <summary>
/// 图片缩放与拖动的控制。
/// </summary>
public class ImageSizeController : MonoBehaviour
{
    public enum ImgControlType
    {
        None = 0,
        Move = 1,
        ScaleSize = 2,
    }
    //最大和最小图展示的倍数；

    private float maxSize = 2f;
    /// <summary>
    /// maxSize and minSize are multiples of m_originnalScale, not absolute scales.
    /// </summary>
    private float minSize = 1f;
    //滑动的放大倍数
    private float m_Magnification = 0f;
    //两指触点的初始位置
    private float m_StartRange = 0;
    //两指触点的结束触点
    private float m_EndRange = 0;
    private Camera cameraNow;
    private Vector3 m_originnalScale = Vector3.zero;
    private UIEventListener m_ImgListener;
    //展示的图片
    private UISprite m_Img = null;
    /// <summary>
    /// Update changes the sprite only in ScaleSize mode. OnImgPress sets that mode on a press with
    /// a touch and resets it to None on release.
    /// </summary>
    private ImgControlType m_ImageControlType = ImgControlType.None;
    private Vector3 m_StartPos = Vector3.zero;
    /// <summary>
    /// Holds the factor applied in the last pinch frame, or the clamp multiple when a clamp
    /// happened.
    /// </summary>
    public float Magnification
    {
        get { return m_Magnification; }
    }
    private void OnImgPress(GameObject receivedActive, bool state)
    {
        if (state)
        {
            // The press position starts as this object's position, and is replaced by the first
            // touch's projected point when a touch is present.
            m_StartPos = transform.position;
            if (cameraNow == null)
            {
                m_ImageControlType = ImgControlType.None;
                return;
            }
            if (Input.touchCount > 0)
            {
                Ray ray = cameraNow.ScreenPointToRay(Input.GetTouch(0).position);
                Plane mPlane = new Plane(Vector3.back, transform.position);
                float enter = 0.0f;
                Vector3 point = Vector3.zero;
                if (mPlane.Raycast(ray, out enter))
                {
                    point = ray.GetPoint(enter);
                }
                m_Img.transform.position = new Vector3(m_Img.transform.position.x, m_Img.transform.position.y, m_Img.transform.position.z);
                m_ImageControlType = ImgControlType.ScaleSize;
                // This is the pan reference point. Update moves the sprite by how far touch 0 has
                // moved from it since the last frame.
                m_StartPos = new Vector3(point.x, point.y, m_Img.transform.position.z);
            }
            else
            {
                m_ImageControlType = ImgControlType.None;
            }
        }
        else
        {
            // Clearing the distances makes the next pinch start from a fresh baseline instead of
            // the last finger spread.
            m_ImageControlType = ImgControlType.None;
            m_EndRange = 0;
            m_StartRange = 0;
        }
    }

    void Update()
    {
        if (cameraNow == null)
        {
            return;
        }
        if (m_ImageControlType == ImgControlType.ScaleSize)
        {
            if (Input.touchCount > 0)
            {
                Ray ray = cameraNow.ScreenPointToRay(Input.GetTouch(0).position);
                Plane mPlane = new Plane(Vector3.back, transform.position);
                float enter = 0.0f;
                Vector3 point = Vector3.zero;
                if (mPlane.Raycast(ray, out enter))
                {
                    point = ray.GetPoint(enter);
                }
                Vector3 touchPos = point;
                if (Input.touchCount > 1)
                {
                    enter = 0.0f;
                    Ray ray2 = cameraNow.ScreenPointToRay(Input.GetTouch(1).position);
                    Vector3 point2 = Vector3.zero;
                    if (mPlane.Raycast(ray2, out enter))
                    {
                        point2 = ray2.GetPoint(enter);
                    }
                    touchPos = (point + point2) / 2;
                    m_EndRange = Vector3.Distance(point, point2);
                    // On the first pinch frame the start distance equals the current one, so the
                    // ratio is 1. After that, m_StartRange holds the previous frame's distance, so
                    // the ratio is incremental per frame.
                    m_StartRange = m_StartRange == 0 ? m_EndRange : m_StartRange;
                    m_Magnification = m_EndRange / m_StartRange;
                    if (m_Magnification > 1)
                    {
                        // The change from 1 is cut to 30 percent: a frame ratio of 1.5 becomes
                        // 1.15, and 0.5 becomes 0.85.
                        m_Magnification = 1 + (m_Magnification - 1) * 0.3f;
                    }
                    else if (m_Magnification < 1)
                    {
                        m_Magnification = 1 - (1 - m_Magnification) * 0.3f;
                    }
                    float scale = (m_Img.transform.localScale.x * m_Magnification) / m_originnalScale.x;
                    // Scaling is applied only when the result is strictly between 1x and 2x the
                    // original. Otherwise it snaps to a bound: at 1.9x with factor 1.15 the result
                    // would be 2.185x, so the scale becomes exactly 2x the original.
                    if (scale < maxSize && scale > minSize)
                    {
                        m_Img.transform.localScale = m_Img.transform.localScale * m_Magnification;
                    }
                    else
                    {
                        m_Magnification = scale >= maxSize ? maxSize : minSize;
                        m_Img.transform.localScale = m_originnalScale * m_Magnification;
                    }

                    m_StartRange = m_EndRange;
                }
                // Panning uses touch 0 only, so during a pinch the sprite follows the first
                // finger.
                Vector3 MoveDis = point - m_StartPos;
                m_Img.transform.position = new Vector3(m_Img.transform.position.x + MoveDis.x, m_Img.transform.position.y + MoveDis.y, m_Img.transform.position.z);
                m_StartPos = point;
            }
        }
    }

    /// <summary>
    /// Removes the controller and the BoxCollider from the object. When the object has no
    /// controller, the collider is left in place.
    /// </summary>
    public static void DestroyImageSizeController(GameObject receivedActive)
    {
        if (receivedActive == null)
        {
            return;
        }
        ImageSizeController mImageSizeController = receivedActive.GetComponent<ImageSizeController>();
        BoxCollider mCollider = receivedActive.GetComponent<BoxCollider>();
        if (mImageSizeController != null)
        {
            Unity3DTools.DestroyMonoBehaviour(mImageSizeController);
            Unity3DTools.DestroyMonoBehaviour(mCollider);
        }
    }

    public static ImageSizeController Get(GameObject receivedActive, UISprite ScaleObj)
    {
        if (receivedActive == null)
        {
            return null;
        }
        ImageSizeController _ImageSizeController = receivedActive.GetComponent<ImageSizeController>();
        if (_ImageSizeController == null)
        {
            _ImageSizeController = receivedActive.AddComponent<ImageSizeController>();
        }
        BoxCollider Collider = receivedActive.GetComponent<BoxCollider>();
        if (Collider == null)
        {
            Collider = receivedActive.AddComponent<BoxCollider>();
        }
        Collider.isTrigger = true;
        // A fixed-size trigger on the target object, so presses there reach the UIEventListener.
        Collider.size = new Vector3(1000, 780, 0);
        _ImageSizeController.m_ImgListener = UIEventListener.Get(receivedActive);
        _ImageSizeController.m_ImgListener.onPress = _ImageSizeController.OnImgPress;
        _ImageSizeController.m_Img = ScaleObj;
        _ImageSizeController.m_originnalScale = new Vector3(ScaleObj.transform.localScale.x, ScaleObj.transform.localScale.y, ScaleObj.transform.localScale.z);
        UnityEngine.Camera[] mAllCameras = Camera.allCameras;
        foreach (var c in mAllCameras)
        {
            // If more than one camera shares the sprite's layer, the last one found in
            // Camera.allCameras is used. With none, Update does nothing and presses set the None
            // mode.
            if (c.gameObject.layer == _ImageSizeController.m_Img.gameObject.layer)
            {
                _ImageSizeController.cameraNow = c;
            }
        }
        return _ImageSizeController;
    }
}
