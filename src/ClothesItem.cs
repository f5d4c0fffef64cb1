/*
 * Marks a clothes item with the slot type it fits and the slot it is worn on, which is null while
 * unworn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClothesItem : MonoBehaviour
{
    public SlotType slotType;
    public CharacterSlot slotIAmWornOn;
    public List<string> Qualities = new List<string>();
}
