/*
 * Holds one body slot's type and the clothes item it currently wears, if any.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSlot : MonoBehaviour
{
    public SlotType slotType;
    public bool slotIsOccupied;
    public ClothesItem wornItem;
}
