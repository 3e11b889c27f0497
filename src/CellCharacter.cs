/*
 * Shows the character for a cell value: value n hides the previous character and activates child n
 * minus 1, while 0 or less leaves none.
 */
using UnityEngine;

public class CellCharacter : MonoBehaviour
{
    public GameObject CurrentCharacter;

    public void SetCharacterByCellData(int data)
    {
        if (CurrentCharacter != null)
        {
            CurrentCharacter.SetActive(false);
        }

        // With no children, the old character is hidden but CurrentCharacter still holds it.
        if (transform.childCount == 0)
            return;

        if (data > 0)
        {
            CurrentCharacter = transform.GetChild(data - 1).gameObject;
            CurrentCharacter.SetActive(true);
        }
        else
        {
            CurrentCharacter = null;
        }
    }
}
