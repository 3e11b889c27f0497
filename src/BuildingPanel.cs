/*
 * Singleton dialog that lists BuildingItems. Awake hooks the canvas pair's OnAdded, so each
 * showing refreshes every item's button and, once Start has collected the items, reapplies the
 * filter. While the toggle is on, ApplyFilter hides owned buildings; otherwise it shows all of
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingPanel : Singleton<BuildingPanel>
{
    public UI_CanvasCameraPair pair;

    private void Awake()
    {
        pair.OnAdded += OnDialogShow;
    }

    protected override void Start()
    {
        base.Start();
        // Collected once from the grid; GetComponentsInChildren without includeInactive skips
        // inactive objects, so items must be active at this point.
        items = grid.transform.GetComponentsInChildren<BuildingItem>();
        ApplyFilter();
        ItemInited = true;
    }

    public Toggle FilterToggle;

    public VerticalLayoutGroup grid;

    /// <summary>
    /// Keeps OnDialogShow from filtering before Start has filled items, since OnAdded may fire
    /// first.
    /// </summary>
    private bool ItemInited = false;
    private BuildingItem[] items;

    private void OnDialogShow()
    {
        CheckPurchasable();

        if (ItemInited)
        {
            ApplyFilter();
        }
    }

    private void CheckPurchasable()
    {
        // Searches afresh without includeInactive, so items the filter has hidden are not
        // refreshed.
        BuildingItem[] items = this.GetComponentsInChildren<BuildingItem>();

        foreach (BuildingItem item in items)
        {
            item.UpdateItemState();
        }
    }

    public void ApplyFilter()
    {
        bool filterOn = FilterToggle.isOn;

        if (filterOn)
        {
            foreach (BuildingItem item in items)
            {
                if (DungeonDataManager.Instance.IsPurchased((int)item.id) == true)
                {
                    item.gameObject.SetActive(false);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            foreach (BuildingItem item in items)
            {
                item.gameObject.SetActive(true);
            }
        }
    }
}
