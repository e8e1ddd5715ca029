/*
 * Shows a particle effect where a touch lands on the world plane z = 0. Create loads the effect
 * prefab once, keeps its component in the static m_Self, and picks the camera whose GameObject
 * layer matches the argument. Later calls to Create only pick the camera again. On a frame with a
 * new key or button press and a touch on screen, Update casts a ray from that camera through the
 * first touch. It then starts CreateEffect, which moves the object to the hit point, replays the
 * particles and stops them five seconds later. m_NeedUpdate stays false while the camera is being
 * chosen, so Update does nothing during that time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
/// <summary>
/// 点击产生点击动画效果类
/// </summary>
public class ClickEffect : MonoBehaviour
{
    /// <summary>
    /// 点击特效
    /// </summary>
    public ParticleSystem m_ClickAnime;
    /// <summary>
    /// Set only inside the load callback in Create, so Self returns null until the prefab has
    /// finished loading.
    /// </summary>
    static ClickEffect m_Self = null;
    static public ClickEffect Self
    {
        get
        {
            return m_Self;
        }
    }
    /// <summary>
    /// 当前点击位置
    /// </summary>
    Vector3 m_CurrentPos = Vector3.zero;
    /// <summary>
    /// 点击触发器
    /// </summary>
    Camera cameraNow;
    /// <summary>
    /// 更新点判定
    /// </summary>
    bool m_NeedUpdate;
    /// <summary>
    /// 触发协程判定
    /// </summary>
    bool m_OnHit = false;
    void Update()
    {

        // Frames where no key or mouse button went down leave before any of the checks below.
        if (!Input.anyKeyDown)
        {
            return;
        }

        // Nothing plays until Create has found a camera and set the flag, while an effect is
        // being placed, or while no touch is on screen.
        if (m_OnHit || false == m_NeedUpdate || null == cameraNow || null == m_ClickAnime || Input.touchCount == 0)
        {
            return;
        }
        // CreateEffect sets this back to true before its first yield, and StartCoroutine runs that
        // part at once, so the next press is accepted straight away.
        m_NeedUpdate = false;
        // Uses the first touch; a key-down with no touch on screen was skipped above.
        Ray ray = cameraNow.ScreenPointToRay(Input.GetTouch(0).position);
        // A plane with normal Vector3.back through the origin is the z = 0 plane; Raycast returns
        // false for a ray parallel to it or pointing away, and then nothing plays.
        Plane plane = new Plane(Vector3.back,Vector3.zero);
        float rayLenth = 0f;
        if (plane.Raycast(ray, out rayLenth))
        {
            // Stored relative to the camera and later applied as localPosition, e.g. a hit at (3,
            // 1, 0) with the camera at (0, 0, -10) gives (3, 1, 10), of which only x and y are
            // used.
            m_CurrentPos = ray.GetPoint(rayLenth) - cameraNow.transform.position;
            // Cancels a previous effect's pending five-second Stop so it cannot cut the new
            // playback short.
            StopAllCoroutines();
            StartCoroutine(CreateEffect());
        }
    }
    IEnumerator CreateEffect()
    {
        if (m_OnHit)
            yield break;
        m_OnHit = true;
        m_ClickAnime.Stop(true);
        gameObject.transform.localPosition = new Vector3(m_CurrentPos.x, m_CurrentPos.y, -10);

        m_ClickAnime.Play(true);

        m_OnHit = false;
        m_NeedUpdate = true;
        // After five seconds the particles stop, unless a newer press has restarted the coroutine
        // first.
        yield return new WaitForSeconds(5f);
        m_ClickAnime.Stop(true);
    }
    static public void Create(int layer)
    {
       
            if (null == m_Self)
            {
                // m_Self is assigned only when this callback runs, so until then another call to
                // Create also takes this branch.
                DownLoadManage.LoadUI(SQLiteManager.self, TargetLayer.BACKGROUND, UOSC.ConstDefine.DownLoadResourceType.System.ToString(), "HitEffect", (GameObject x) =>
                {
                    m_Self = x.GetComponent<ClickEffect>();
                    m_Self.m_NeedUpdate = false;
                    m_Self.m_ClickAnime.Stop(true);
                    // Parked at (2000, 2000) until the first touch moves it.
                    m_Self.transform.localPosition = new Vector3(2000f, 2000f, -10);
                    // If several cameras share the layer, the last one in Camera.allCameras wins;
                    // if none match, cameraNow stays null and Update never plays the effect.
                    foreach (var camera in Camera.allCameras)
                    {
                        if (camera.gameObject.layer == layer)
                        {
                            m_Self.cameraNow = camera;
                        }
                    }
                    m_Self.m_NeedUpdate = true;

                });
                return;
            }
            m_Self.m_NeedUpdate = false;
            foreach (var camera in Camera.allCameras)
            {
                if (camera.gameObject.layer == layer)
                {
                    m_Self.cameraNow = camera;
                }
            }
            m_Self.m_NeedUpdate = true;


        
    }
}
