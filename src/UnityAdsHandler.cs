using UnityEngine;

/// <summary>
/// Holds no behaviour; its Start and Update do nothing.
/// </summary>
public class UnityAdsHandler : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
