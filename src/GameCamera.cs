/*
 * Shakes the game camera in two ways. ProCamera2D presets give either a named one-off shake or a
 * constant earthquake stopped after a set time. A script coroutine instead jitters cam around the
 * position Camera.main had at Awake. onShake keeps only one scripted shake running at a time, and
 * calls made while one runs are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.UI;

public class GameCamera : Singleton<GameCamera>
{
    /// <summary>
    /// ProCamera2D을 통해 카메라를 흔드는 스크립트
    /// </summary>
    public ProCamera2DShake CameraShaker;

    private bool onShake = false;

    public Canvas canvas;
    
    
    public Camera cam;
    private Vector3 camDefPos;

    void Awake()
    {
        CameraShaker = FindObjectOfType<ProCamera2DShake>();
        camDefPos = Camera.main.transform.position;
        if (CameraShaker == null)
        {
            Debug.LogWarning("카메라 Shaker를 찾을수없습니다.");
        }
    }


    public void StartEarthquake(float time)
    {
        // The preset named EarthquakeHard must exist on the shaker. StopEarthquake eases the shake
        // out over 0.3 seconds once time seconds have passed.
        CameraShaker.ConstantShake("EarthquakeHard");
        
        Invoke("StopEarthquake", time);
    }
    
    public void StopEarthquake()
    {
        CameraShaker.StopConstantShaking(0.3f);
        
    }
    
    /// <summary>
    /// 화면을 흔들기 위한 쉐이킹 함수
    /// Shake 애셋이 필요합니다.
    /// </summary>
    public void Shake(string shakeName)
    {
        CameraShaker.Shake(shakeName);
    }

    #region Script 쉐이킹
    
    /// <summary>
    /// 쉐이킹 함수 Script  버전
    /// </summary>
    public void Shake(float time, float sense)
    {
        if (onShake)
        {
            return;
        }
        onShake = true;
        StartCoroutine(ShakeCamera(time, sense));
    }

    public void TestShake()
    {
        Shake(0.5f, 0.05f);
    }

    IEnumerator ShakeCamera(float shakeTime, float shakeSense)
    {
        
        Debug.Log("화면 흔들기! : " + shakeTime + " / " + shakeSense);
        float deltaTime = 0f;

        // Each frame the camera moves by a random offset of up to shakeSense in x and y and is put
        // back at the end of the frame. In other render modes, such as world space, it never
        // moves. TestShake runs this for 0.5 s with 0.05 units.
        while (deltaTime < shakeTime)
        {
            deltaTime += Time.deltaTime;

            Vector3 pos = Vector3.zero;
            pos.x += Random.Range(-shakeSense, shakeSense);
            pos.y += Random.Range(-shakeSense, shakeSense);
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                cam.transform.position = camDefPos + pos;
            }
            else if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                cam.transform.position = camDefPos + pos;
            }
            yield return new WaitForEndOfFrame();
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                cam.transform.position = camDefPos;
            }
            else if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                cam.transform.position = camDefPos;
            }
                
        }
        onShake = false;
        yield return new WaitForEndOfFrame();
    }
    #endregion
   
    
}
