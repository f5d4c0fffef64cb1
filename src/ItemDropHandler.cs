/*
 * Lets a character slot accept a dragged clothes item. OnDrop handles four cases: the item returns
 * to the slot it was already on, fills an empty slot of its type, bounces back on a type mismatch,
 * or swaps with the item already worn. Each case that settles a worn item clears its drag
 * handler's flaggedForUnequip, which stops the OnEndDrag that follows from unequipping it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemDropHandler : MonoBehaviour, IDropHandler
{

    public GameManager gm;
    public ClothesItem droppedItem;
    CharacterSlot mySlot;
    /// <summary>
    /// Anchored position an item takes when it is equipped on this slot.
    /// </summary>
    public Vector2 dollPosition;

    // Start is called before the first frame update
    public void Start()
    {
        mySlot = GetComponent<CharacterSlot>();
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log("Item was dropped onto a slot.");
        // pointerDrag is null when the drop did not come from a drag; a dragged object without
        // ClothesItem makes the following lines throw.
        if (eventData.pointerDrag != null)
        {
            droppedItem = eventData.pointerDrag.GetComponent<ClothesItem>();

            // Dropping a worn item on its own slot puts it back at its drag start and under the
            // slot, so it stays equipped.
            if (droppedItem.slotIAmWornOn == mySlot) // This mySlot check fixes all problems
            {
                Debug.Log("Dropped item back on the slot it was already on before.");
                droppedItem.transform.position = droppedItem.GetComponent<ItemDragHandler>().startDragPos;
                droppedItem.transform.parent = mySlot.transform;
                droppedItem.GetComponent<ItemDragHandler>().flaggedForUnequip = false;
                gm.PlayRustleSound();
            }

            else
            {
                //  Good, now we can assign it
                if (mySlot.slotIsOccupied == false)
                {
                    //  Is the dropped item the right type?
                    if (droppedItem.slotType == mySlot.slotType)
                    {
                        Debug.Log("Dropped item matches slotType of doll slot.");
                        eventData.pointerDrag.GetComponent<RectTransform>().anchoredPosition = dollPosition;
                        mySlot.slotIsOccupied = true;
                        mySlot.wornItem = droppedItem;
                        // A worn item moved from another slot leaves that slot empty.
                        if (droppedItem.slotIAmWornOn != null)
                        {
                            droppedItem.slotIAmWornOn.slotIsOccupied = false;
                            droppedItem.slotIAmWornOn.wornItem = null;
                        }
                        droppedItem.slotIAmWornOn = mySlot;
                        droppedItem.transform.parent = mySlot.transform;
                        droppedItem.GetComponent<ItemDragHandler>().flaggedForUnequip = false;
                        gm.PlayRustleSound();
                    }
                    else
                    {
                        Debug.Log("BOUNCE: Slot type doesn't match!");
                        gm.PlayRustleSound();
                        // An unworn item only returns to its drag start; a worn one also goes back
                        // under its slot and keeps its equipped state.
                        droppedItem.transform.position = droppedItem.GetComponent<ItemDragHandler>().startDragPos;
                        if (droppedItem.slotIAmWornOn != null)
                        {
                            droppedItem.transform.parent = droppedItem.slotIAmWornOn.transform;
                            droppedItem.GetComponent<ItemDragHandler>().flaggedForUnequip = false;
                        }
                    }   
                }
                //  If the mySlot was occupied...
                else
                {
                    //  Is the dropped item the right type and NOT the same as the previously worn one?
                    if (mySlot.slotType != droppedItem.slotType)
                    {
                        // Same bounce as the mismatch on an empty slot.
                        Debug.Log("BOUNCE: Slot is occupied, and mismatch of slotType, bounce back!");
                        gm.PlayRustleSound();
                        droppedItem.transform.position = droppedItem.GetComponent<ItemDragHandler>().startDragPos;
                        if (droppedItem.slotIAmWornOn != null)
                        {
                            droppedItem.transform.parent = droppedItem.slotIAmWornOn.transform;
                            droppedItem.GetComponent<ItemDragHandler>().flaggedForUnequip = false;
                        }
                    }
                    else
                    {
                        // Swap: the worn item is unlinked, raised to the top of the items through
                        // Dummy and sent to where the dropped item started. The slot stays
                        // occupied, now by the dropped item.
                        mySlot.wornItem.slotIAmWornOn = null;

                        mySlot.wornItem.transform.parent = droppedItem.GetComponent<ItemDragHandler>().Dummy.transform;
                        mySlot.wornItem.transform.parent = droppedItem.GetComponent<ItemDragHandler>().ItemsParent.transform;
                        mySlot.wornItem.transform.position = droppedItem.GetComponent<ItemDragHandler>().startDragPos;
                        mySlot.wornItem = droppedItem;
                        // A dropped item coming from another slot frees that slot.
                        if (droppedItem.slotIAmWornOn != null)
                        {
                            droppedItem.slotIAmWornOn.slotIsOccupied = false;
                            droppedItem.slotIAmWornOn.wornItem = null;
                        }
                        droppedItem.slotIAmWornOn = mySlot;
                        // Position is set before reparenting; assigning parent afterwards keeps
                        // the world position, so the item ends where this localPosition placed it.
                        droppedItem.transform.localPosition = dollPosition;
                        droppedItem.transform.parent = mySlot.transform;
                        droppedItem.GetComponent<ItemDragHandler>().flaggedForUnequip = false;

                        Debug.Log("Dropped item swapped with previously worn item.");
                        gm.PlayRustleSound();
                    }
                }
            }
        }
    }
}
