/*
 * Holds one pooled next cell per value: GetNextCell(n) returns child n-1, and Release reparents a
 * cell here and hides it.
 */
using UnityEngine;

public class NextCellPool : MonoBehaviour {


    public void Release(NextCellBehaviour nextCell) {

        nextCell.transform.SetParent(this.transform);

        nextCell.gameObject.SetActive(false);

    }

    public NextCellBehaviour GetNextCell(int data) {

        return transform.GetChild(data - 1).gameObject.GetComponent<NextCellBehaviour>();

    }

}
