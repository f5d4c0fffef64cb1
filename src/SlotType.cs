/*
 * Names the body slots that items and slots are matched on; None is the default value.
 */
using UnityEngine;

public enum SlotType
{
    None,
    Head,
    Face,
    Torso,
    Legs,
    Feet
}
