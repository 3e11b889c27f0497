/*
 * Builds and shows the one- or two-cell piece the player places next, drawing values from a
 * weighted chance table and from the board's current cells. RandomGenerate clears the old piece
 * and draws values with GetRandomizedNumber until they avoid the given exclusions.
 * GenerateNextCell then lays the cells out, hands the first one to PlayManager and starts
 * GenerateAnimation, which reveals the cells and fires AfterGenerateBlock. Rotate turns a paired
 * piece by 60 degrees per step, guarded by the shared rotating flag. Weights in NumberChance can
 * be overridden per index and restored from the copy taken in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NextCellManager : Singleton<NextCellManager> {

    public NextCellBehaviour[] NextCells;
    public GameObject RotateCircleBody;
    public GameObject Cells;
    private GameObject PortalParticle;
    public GameObject HardmodePortal;
    public GameObject NormalPortal;
    public GameObject SummoningCircle;
    public float[] NumberChance;
    /// <summary>
    /// Highest value on the board, recomputed on each draw.
    /// </summary>
    int MaxNumber;
    public float speed = 5f;
    public bool rotating = false;
    public float curAngle = 0;
    public System.Action<int[]> AfterGenerateBlock;


    private float[] defaultNumberChance;
    /// <summary>
    /// Upper value bound for the draw. It starts at 3 and only rises to the board's highest value,
    /// so it never drops back once raised.
    /// </summary>
    int UnlockNumber = 3;

    int[] currentCellData = new int[2]; //save for status

    void Awake() {
        currentCellData[0] = currentCellData[1] = 0;
    }

    protected override void Start() {
        base.Start();
        // ResetWeightArray restores from this copy, so it needs Start to have run first.
        defaultNumberChance = new float[NumberChance.Length];
        for (int i = 0; i < NumberChance.Length; i++) {
            defaultNumberChance[i] = NumberChance[i];
        }

        NormalPortal.transform.position = transform.position;
        HardmodePortal.transform.position = transform.position;

        SummoningCircle.transform.position = RotateCircleBody.transform.position;

        for (int i = 0; i < NextCells.Length; i++) {
            NextCellBehaviour next = NextCells[i];
            // Every character prefab is instantiated under each next cell's character holder.
            // Canvases get order 100 so they draw above the sprite at 50.
            for (int j = 0; j < SpriteData.Instance.CellCharacters.Length; j++) {
                GameObject obj = Instantiate(SpriteData.Instance.CellCharacters[j]);
                obj.transform.SetParent(next.character.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.GetComponent<SpriteRenderer>().sortingLayerName = "NextCell";
                obj.GetComponent<SpriteRenderer>().sortingOrder = 50;
                if (obj.transform.GetComponentInChildren<Canvas>() != null) {
                    Canvas cv = obj.transform.GetComponentInChildren<Canvas>();
                    cv.sortingLayerName = "NextCell";
                    cv.sortingOrder = 100;
                }

            }

        }

        // The portal is chosen once here, so a change to the hard-mode flag after Start does not
        // switch it.
        if(Singleton<GameParameter>.Instance.HardModeStarted) {
            PortalParticle = HardmodePortal;
        } else {
            PortalParticle = NormalPortal;
        }

    }

    public void ClearCurrent() {

        for (int i = 0; i < NextCells.Length; i++) {
            // Only active cells are reset (data, pairing link, transform and tint) and then
            // hidden; inactive ones keep their state.
            if (NextCells[i].gameObject.activeSelf) {
                NextCells[i].cellData = 0;
                NextCells[i].connectedNextCell = null;
                NextCells[i].transform.localPosition = Vector3.zero;
                NextCells[i].transform.localScale = Vector3.one;
                NextCells[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
                NextCells[i].GetComponent<SpriteRenderer>().color = Color.white;
                if (NextCells[i].character.CurrentCharacter != null) {
                    NextCells[i].character.CurrentCharacter.GetComponent<SpriteRenderer>().color = Color.white;
                }
                NextCells[i].gameObject.SetActive(false);
            }
        }

    }


    public void SetCurrentData(int[] data) {
        // Stores the array reference itself, so later changes by the caller show up here, and
        // GetCurrentData hands out that same array.
        currentCellData = data;
    }

    public int[] GetCurrentData() {
        return currentCellData;
    }

    /// <summary>
    /// 기존값을 가지고 다음 생성값 전달
    /// </summary>
    /// <param name="except1"></param>
    /// <param name="except2"></param>
    public void RandomGenerate(int except1 = 0, int except2 = -1) {
        ClearCurrent();
        int[] curNext = new int[2];

        // When no empty cell has an empty neighbour, a pair could not fit, so only a single cell
        // is produced.
        bool isIsolateMode = CheckAllCellIsIsolate();
        bool isGenerated = false;
        // Redraws until the first value differs from except1 and, for pairs, the second differs
        // from except2. With the defaults 0 and -1 any draw passes, since the first value is never
        // 0.
        while (!isGenerated) {
            GetRandomizedNumber(ref curNext);
            if (isIsolateMode) {
                if (except1 != curNext[0]) {
                    isGenerated = true;
                }
            } else {
                if (except1 != curNext[0] && except2 != curNext[1]) {
                    isGenerated = true;
                }
            }
        }

        if (isIsolateMode) {
            // Dropping the second value makes GenerateNextCell show one cell.
            curNext[1] = 0;
        }

        currentCellData = curNext;

        GenerateNextCell(curNext);
    }


    public void GetRandomizedNumber(ref int[] numArr) {

        int result = 0;

        MaxNumber = 0;
        // Scan every board cell for the highest value.
        for (int i = 0; i < Cells.transform.childCount; i++) {
            CellBehaviour cellBehaviour = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            if (cellBehaviour.cellData > MaxNumber) {
                MaxNumber = cellBehaviour.cellData;
            }
        }

        //상한선 풀려있을 시 기존 상한선 유지
        if (MaxNumber > UnlockNumber) {
            UnlockNumber = MaxNumber;
        }

        for(int i = 0; i < numArr.Length; i++) {
            // Choose gets UnlockNumber + 1 options from the weight table. For example, a board
            // maximum of 5 raises UnlockNumber from 3 to 5, so six options are passed.
            result = RandomChance.Choose(NumberChance, UnlockNumber + 1);
           
            if (i == 0) {
                // Slot 0 may not be 0; i-- together with the loop's i++ retries the same slot.
                if (result == 0) {
                    i--;
                    continue;
                }
            } else {
                // Later slots reject any value already used in an earlier slot, so a pair never
                // holds two equal values. Slot 1 may still be 0, which makes the piece a single
                // cell.
                bool alreadyUsed = false;
                for (int j = 0; j < i;j++) {
                    if (numArr[j] == result) {
                        i--;
                        alreadyUsed = true;
                        break;
                    }
                }

                if (alreadyUsed)
                    continue;
            }
            numArr[i] = result;
        }

    }


    /// <summary>
    /// 다음 넥스트 셀을 지정된 값으로 설정
    /// </summary>
    /// <param name="data"></param>
    public void GenerateNextCell(int[] data) {

        currentCellData = data;

        // Both cells are hidden first so a value of 0 leaves its cell hidden.
        NextCells[0].gameObject.SetActive(false);
        NextCells[1].gameObject.SetActive(false);

        for (int i = 0; i < data.Length; i++) {
            if (data[i] > 0) {
                NextCells[i].gameObject.SetActive(true);
                NextCells[i].SetCellData(data[i]);
                NextCells[i].transform.localPosition = Vector3.zero;

            }
        }

        RotateCircleBody.transform.rotation = Quaternion.Euler(0, 0, 0);

        // Two values make a pair: cell 0 sits at +0.5 x facing Left and cell 1 at -0.5 x facing
        // Right, each linked to the other.
        if (NextCells[1].gameObject.activeSelf && NextCells[1].cellData > 0) {
            NextCells[0].direction = CellDirection.Left;
            NextCells[0].connectedNextCell = NextCells[1];
            NextCells[0].transform.localPosition = new Vector3(0.5f, 0, 0);
            NextCells[1].direction = CellDirection.Right;
            NextCells[1].connectedNextCell = NextCells[0];
            NextCells[1].transform.localPosition = new Vector3(-0.5f, 0, 0);
        }
        else {
            
        }

        // PlayManager receives cell 0 as the current piece. Both cells are hidden again so
        // GenerateAnimation can reveal them.
        Singleton<PlayManager>.Instance.nextCell = NextCells[0];    //current sync
        NextCells[0].gameObject.SetActive(false);
        NextCells[1].gameObject.SetActive(false);

        StartCoroutine(GenerateAnimation(data)); //Animation
        
    }


    IEnumerator GenerateAnimation(int[] data) {
        // The state stays AnimationPlaying until the reveal ends.
        Singleton<PlayManager>.Instance.gameState = GameState.AnimationPlaying;

        PortalParticle.SetActive(true);
        PortalParticle.transform.localScale = Vector3.one;
        iTween.ScaleFrom(PortalParticle, Vector3.zero, 0.3f);
        // The portal scales up over 0.3 s, and the cells appear 0.6 s after the start.
        yield return new WaitForSeconds(0.6f);

        for (int i = 0; i < data.Length; i++) {
            if (data[i] != 0) {
                NextCells[i].gameObject.SetActive(true);        //Invisible -> visible
                iTween.ScaleFrom(NextCells[i].gameObject, Vector3.zero, 0.3f);
            }
        }

        yield return new WaitForSeconds(0.3f);
        iTween.ScaleTo(PortalParticle, Vector3.zero, 0.3f);

        // A Paused or GameOver state set during the animation is kept rather than overwritten.
        if (Singleton<PlayManager>.Instance.gameState != GameState.Paused && Singleton<PlayManager>.Instance.gameState != GameState.GameOver) {
            Singleton<PlayManager>.Instance.gameState = GameState.Playing;
        }

        if(AfterGenerateBlock != null) {
            AfterGenerateBlock(data);
        }
    }

    public void Rotate(bool isRight) {

        // A single cell has nothing to rotate.
        if (NextCells[1].gameObject.activeSelf == false)
            return;

        if (!rotating) {
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.ACTION_ROTATE);
            // StartCoroutine runs StartRotate up to its first yield, which sets rotating, so a
            // second call in the same frame is ignored.
            StartCoroutine(StartRotate(isRight));
            Singleton<AnalyticsManager>.Instance.ReportAppEvent("RotateButtonClick_" + (isRight ? "RIGHT" : "LEFT"));
        }
    }

    IEnumerator StartRotate(bool isRight) {
        float gap = 60f;

        float deltaTime = 0f;

        // Directions change at once, before the turn is animated.
        if (isRight) {
            NextCells[0].direction = CellData.GetNextDirection(NextCells[0].direction);
            NextCells[1].direction = CellData.GetNextDirection(NextCells[1].direction);
        }
        else {
            NextCells[0].direction = CellData.GetPreviousDirection(NextCells[0].direction);
            NextCells[1].direction = CellData.GetPreviousDirection(NextCells[1].direction);
        }


        Quaternion targetRotation = Quaternion.identity;

        // Right subtracts 60 degrees on z (clockwise); left adds it.
        if (isRight) {
            targetRotation.eulerAngles = new Vector3(RotateCircleBody.transform.rotation.eulerAngles.x, RotateCircleBody.transform.rotation.eulerAngles.y, RotateCircleBody.transform.rotation.eulerAngles.z - gap);
        }
        else {
            targetRotation.eulerAngles = new Vector3(RotateCircleBody.transform.rotation.eulerAngles.x, RotateCircleBody.transform.rotation.eulerAngles.y, RotateCircleBody.transform.rotation.eulerAngles.z + gap);
        }

        Quaternion fromQ = RotateCircleBody.transform.rotation;
        rotating = true;
        // The turn lasts 1/speed seconds, 0.2 s at the default of 5, and Slerp clamps its factor
        // at 1 so the last step lands on the target. Each frame, cell 0 follows child 1 of the
        // body and cell 1 follows child 0.
        while (deltaTime < 1f / speed) {
            deltaTime += Time.deltaTime;
            RotateCircleBody.transform.rotation = Quaternion.Slerp(fromQ, targetRotation, deltaTime * speed);
            NextCells[0].gameObject.transform.position = RotateCircleBody.transform.GetChild(1).position;
            NextCells[1].gameObject.transform.position = RotateCircleBody.transform.GetChild(0).position;
            yield return new WaitForEndOfFrame();
        }
        rotating = false;

    }

    static void OffsetAlongAngle(ref Vector3 vector, float theta) {
        // Adds a unit step in direction theta, given in radians.
        vector.x += Mathf.Cos(theta);
        vector.y += Mathf.Sin(theta);
    }

    public bool CheckAllCellIsIsolate() {
        for (int i = 0; i < Cells.transform.childCount; i++) {
            CellBehaviour curStatus = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            // Any empty non-stone cell with at least one connected empty cell means a pair can
            // still fit, so this returns false. A board with no cells returns true.
            if (curStatus.cellData == 0 && !curStatus.HasSpecialCell(BossSkillType.StoneCell) && curStatus.CheckConnectedEmptyCellCount() > 0)
                return false;
        }
        return true;
    }

    public int EmptyBlockCount() {
        int result = 0;
        for (int i = 0; i < Cells.transform.childCount; i++) {
            CellBehaviour curStatus = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            // Stone cells count as filled.
            if (curStatus.cellData == 0 && !curStatus.HasSpecialCell(BossSkillType.StoneCell))
                result++;
        }
        return result;
    }
    public void ResetWeightArray() {
        for (int i = 0; i < NumberChance.Length; i++) {
            NumberChance[i] = defaultNumberChance[i];
        }
    }

    public void UpdateWeightArray(int index, float Value) {
        // Overrides one weight until ResetWeightArray restores the defaults.
        NumberChance[index] = Value;
    }

}
