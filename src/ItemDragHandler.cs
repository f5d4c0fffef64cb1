/*
 * Lets a clothes item be dragged around the UI. Starting a drag records the start position and
 * cursor offset, turns off raycast blocking and flags a worn item for unequipping.
 * ItemDropHandler.OnDrop on a slot runs before OnEndDrag and clears that flag when it seats the
 * item. OnEndDrag then bounces off-screen drops back, swaps an unworn item dropped far enough
 * right into an occupied matching slot, or else unequips a still-flagged item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemDragHandler : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameManager gm;
    private Image myImage;

    private Canvas canvas;
    private CanvasGroup canvasGroup;
    [HideInInspector] public Vector3 startDragPos = Vector3.zero;
    [HideInInspector] public Vector3 startDragMouseOffset = Vector3.zero;
    public ClothesItem draggedItem;

    [HideInInspector] public GameObject ItemsParent;
    [HideInInspector] public GameObject Dummy;
    public SlotManager slotManager;

    /// <summary>
    /// Set when a worn item starts dragging; if nothing clears it by the end of the drag, the item
    /// leaves its slot.
    /// </summary>
    public bool flaggedForUnequip = false;

    private void Awake()
    {
        canvas = GetComponentInParent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
        slotManager = GameObject.Find("CharacterSlots").GetComponent<SlotManager>();
        ItemsParent = GameObject.Find("Items");
        Dummy = GameObject.Find("Dummy");
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        //  This forces the item to consistently be above other items in the shop
        transform.parent = Dummy.transform;
        // Passing through Dummy re-adds the item as the last child of ItemsParent, and later UI
        // siblings draw on top.
        transform.parent = ItemsParent.transform;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        draggedItem = GetComponent<ClothesItem>();

        if (draggedItem.slotIAmWornOn != null) { flaggedForUnequip = true; }

        startDragPos = transform.position;
        // Keeping the cursor's offset from the item's pivot stops the item from jumping onto the
        // cursor while it is dragged.
        startDragMouseOffset = Input.mousePosition - transform.position;

        // Otherwise the dragged item would take the drop raycast itself, and the slot beneath
        // would get no OnDrop.
        canvasGroup.blocksRaycasts = false;

        gm.PlayRustleSound();
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Input.mousePosition - startDragMouseOffset;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        canvasGroup.blocksRaycasts = true;

        //  Bounce back function
        if (draggedItem.transform.position.x + startDragMouseOffset.x < 0 || draggedItem.transform.position.x + startDragMouseOffset.x > Screen.width || draggedItem.transform.position.y + startDragMouseOffset.y < 0 || draggedItem.transform.position.y + startDragMouseOffset.y > Screen.height)
        {
            // Item position plus offset is the cursor position at release. With offset 10 and the
            // item at x -30, the cursor was at -20, off screen, so the item returns to its start.
            draggedItem.transform.position = startDragPos;
            transform.parent = Dummy.transform;
            transform.parent = ItemsParent.transform;
            Debug.Log("Item bounced back because player dropped it offscreen.");
            gm.PlayRustleSound();

            //  If this was the change room, put the worn item back onto the child of its slot
            flaggedForUnequip = false;

            if (draggedItem.slotIAmWornOn != null)
            {
                foreach (CharacterSlot slot in slotManager.allSlots)
                {
                    // A worn item goes back under its own slot; its slot links were never changed,
                    // so it stays equipped.
                    if (slot == draggedItem.slotIAmWornOn) { draggedItem.transform.parent = slot.transform; }
                }
            }

            return;
        }

        //  If this was NOT the change room...
        if (draggedItem.slotIAmWornOn == null && draggedItem.GetComponent<RectTransform>().localPosition.x > 390)
        {
            // Only unworn items reach this branch, and OnDrop has already run, so an item it just
            // equipped now has a slot and skips it.
            Debug.Log("Item was dropped in the change room area.");
            int matchingSlotCounter = 0;

            //  Harmonise slots
            foreach (CharacterSlot slot in slotManager.allSlots)
            {
                if (slot.slotType == draggedItem.slotType)
                {
                    Debug.Log("Found matching slot type = " + slot.name);

                    //  Occupied
                    if (slot.slotIsOccupied == true)
                    {
                        // Only an occupied slot of the same type triggers a swap. The worn item
                        // moves to where the dragged one started, the two slot links trade places,
                        // and the method ends on the first match.
                        slot.wornItem.transform.position = startDragPos;
                        slot.wornItem.slotIAmWornOn = null;
                        slot.wornItem = draggedItem;
                        draggedItem.slotIAmWornOn = slot;
                        Debug.Log("Dropped item swapped with previously worn item.");
                        gm.PlayRustleSound();
                        matchingSlotCounter++;

                        return;
                    }
                }
            }

            // Reached when no occupied slot matched; a matching empty slot is passed over, and the
            // item stays where it was dropped.
            if (matchingSlotCounter == 0)
            {
                Debug.Log("WARNING/ERROR!  Slot didn't match any occupied slots!  Code should never end up here!");
            }
        }
        //  Nullify references
        if (flaggedForUnequip)
        {
            // A flag still set means OnDrop did not re-seat the item, so both sides of the slot
            // link are cleared and the item stays where it was dropped.
            draggedItem.slotIAmWornOn.slotIsOccupied = false;
            draggedItem.slotIAmWornOn.wornItem = null;
            draggedItem.slotIAmWornOn = null;
            flaggedForUnequip = false;

            Debug.Log("Clothes Item UNEQUIPPED!  Dropped back into shop.");
            gm.PlayRustleSound();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        myImage = GetComponent<Image>();
        // Clicks and drags register only where the sprite's alpha is at least 0.5, so transparent
        // areas let them pass through.
        myImage.alphaHitTestMinimumThreshold = 0.5f;
    }
}
