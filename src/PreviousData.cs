/*
 * Holds a previous score, a gold amount, cell values and a reserved two-slot cell snapshot.
 */
using UnityEngine;

public class PreviousData {

	public int prevScore;
	public int prevEarnGold;

	public int[] prevCellDatas = new int[19];
	public int[] prevNextCells = new int[2];

	public bool reserved = false;

	public int[] reservedCellData = new int[2];
}
