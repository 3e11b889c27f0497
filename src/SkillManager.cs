using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The class has only empty Start and Update.
/// </summary>
public class SkillManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
