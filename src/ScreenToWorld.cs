/*
 * Keeps a UI element over a world object, once in Start and every frame when Always is set. On a
 * screen space overlay canvas the world position is converted with the main camera. Otherwise its
 * x and y are copied with z set to 0.
 */
using UnityEngine;

public class ScreenToWorld : MonoBehaviour
{
    public Canvas canvas;
    public GameObject worldObject;

    public bool Always;

    void Start()
    {
        if (worldObject != null)
        {
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                // Overlay canvases work in pixel coordinates, hence the camera conversion; the
                // depth is dropped.
                var screenPoint = Camera.main.WorldToScreenPoint(worldObject.transform.position);
                transform.position = new Vector3(screenPoint.x, screenPoint.y, 0);
            }
            else
            {
                transform.position = new Vector3(worldObject.transform.position.x, worldObject.transform.position.y, 0);
            }
        }


    }

    void Update()
    {
        if (Always)
        {
            if (worldObject != null)
            {
                if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    var screenPoint = Camera.main.WorldToScreenPoint(worldObject.transform.position);
                    transform.position = new Vector3(screenPoint.x, screenPoint.y, 0);
                }
                else
                {
                    transform.position = new Vector3(worldObject.transform.position.x, worldObject.transform.position.y, 0);
                }
            }
       }
    }
}
