/*
 * Places this object over a world target. It converts the target to screen space with WorldCamera,
 * then back to world space with UICamera, and keeps its own z. It pins in Start and SetTarget, and
 * every frame only when PinOnStartOnce is false.
 */
using UnityEngine;

public class UI_WorldPin : MonoBehaviour
{
    public Camera WorldCamera;
    public Camera UICamera;

    public Transform worldTarget;

    public bool PinOnStartOnce = true;
    // Start is called before the first frame update
    void Start()
    {
        UpdatePosition();
    }

    void Update()
    {
        if (!PinOnStartOnce)
        {

            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        // The Vector2 cast drops the screen depth, so the UI camera converts at z 0.
        Vector2 pos = WorldCamera.WorldToScreenPoint(worldTarget.position);
        Vector3 toPos = UICamera.ScreenToWorldPoint(pos);


        transform.SetPositionAndRotation(new Vector3(toPos.x, toPos.y, transform.position.z), transform.rotation);
    }

    public void SetTarget(Transform target)
    {
        worldTarget = target;
        UpdatePosition();
    }
}
