using UnityEngine;

public class DevTestObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
		// Removes the test object outside test mode; it stays when no DevTestingFunctions exists.
		if (DevTestingFunctions.Instance !=null &&  !DevTestingFunctions.Instance.IsTestMode)
		{
            Debug.Log("TestObject : " + gameObject.name + " Destroyed");
            DestroyImmediate(gameObject);
		}
    }
}
