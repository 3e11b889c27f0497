using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class DragHandler : MonoBehaviour
{
    public static GameObject itemBeginDragged;
    
    public NextCellManager manager;
    
    public Vector3 startPosition;
    private Vector3 screenSpace;
    private Vector3 offset;

    public Vector3 FingerHideOffset = Vector3.zero;
    
    private bool isDragStarted;

    private SpriteRenderer[] targetSprites = new SpriteRenderer[2];

    void Start()
    {
        startPosition = transform.position;
        isDragStarted = false;
    }

    void OnMouseDown()
    {
        if (Singleton<PlayManager>.Instance.gameState != GameState.Playing
            || Singleton<PlayManager>.Instance.IsGameOver)
        {
            return;
        }
        
        
        var pointerId = 0;
#if UNITY_STANDALONE_WIN
        pointerId = -1;
#elif UNITY_IOS || UNITY_ANDROID
			pointerId = 0;
#endif
        
        if (!EventSystem.current.IsPointerOverGameObject(pointerId))
        {
            isDragStarted = true;
            
            itemBeginDragged = gameObject;
            
            screenSpace = Camera.main.WorldToScreenPoint(transform.position);

            offset = transform.position -
                     Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
                         Input.mousePosition.y, screenSpace.z)) + FingerHideOffset;
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.ACTION_CLICK);
        }
    }


    void OnMouseDrag()
    {
        if (Singleton<PlayManager>.Instance.gameState != GameState.Playing
            || Singleton<PlayManager>.Instance.IsGameOver)
        {
            return;
        }
        
        if (!isDragStarted) return;
        
        var curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
        var curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset;

        transform.position = curPosition;
        
        
    }

    void OnMouseUp()
    {
        // Out of play the piece is not placed, but it still goes back and the drag ends.
        if (Singleton<PlayManager>.Instance.gameState != GameState.Playing)
        {
            isDragStarted = false;
        }
        
        var isMovableConnected = false;
        if (isDragStarted)
        {
            var checkTarget = (Vector2)manager.NextCells[0].transform.position;
            var ray = new Ray2D(checkTarget, Vector2.zero);
            var castAll = Physics2D.RaycastAll(ray.origin, ray.direction);
            
            
            for (var i = 0; i < castAll.Length; i++)
            {
                if (castAll[i].collider != null && castAll[i].collider.gameObject.layer == LayerMask.NameToLayer("Cell"))
                {
                    Singleton<PlayManager>.Instance.SelectedCell =
                        castAll[i].collider.gameObject.GetComponent<CellBehaviour>();

                    isMovableConnected = Singleton<PlayManager>.Instance.CheckNextCellMovable();

                    if (isMovableConnected)
                    {
                        Singleton<PlayManager>.Instance.ApplyCellData();
                    }
            
                    break;
                }
            }
            
            
            if (!isMovableConnected)
            {
                Singleton<AudioManager>.Instance.PlaySFX(SFXType.ACTION_ERROR);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlaySFX(SFXType.ACTION_RELEASE);
            }
        }


       
        
        transform.position = startPosition;
        itemBeginDragged = null;
        
        for (var index = 0; index < 2; index++)
        {
            if (targetSprites[index] != null)
            {
                targetSprites[index].color = Color.white;
            }
        }
        
        isDragStarted = false;
    }


    
    
}
