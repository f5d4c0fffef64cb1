/*
 * Lists the character slots that drag handling scans for matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotManager : MonoBehaviour
{
    public List<CharacterSlot> allSlots = new List<CharacterSlot>();
}
