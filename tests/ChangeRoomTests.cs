/*
 * Tests drive the change room through host input lines: Play.Start begins a scenario with its
 * lines, and Play.Run adds more to it. They then check where items sit, which parent they hang
 * under and what each slot reports as worn. The positions come from the host's scene: items start
 * at y 150 (Cap at x 100, Beanie at x 200), slots at x 600, and the shop lies left of x 390.
 */
using UnityEngine;
using Xunit;

public class ChangeRoomTests
{
    /// <summary>
    /// The head slot's doll position as the host builds it. A worn cap snaps here wherever it was
    /// released.
    /// </summary>
    static readonly Vector3 headDoll = new Vector3(600f, 450f, 0f);

    static ClothesItem Item(string name) => Play.Find<ClothesItem>(name);

    static CharacterSlot Slot(string name) => Play.Find<CharacterSlot>(name);

    [Fact]
    public void DraggingBringsTheItemToTheFrontAndKeepsTheGrabPoint()
    {
        // The pointer grabs Cap 10 right of and 10 above its pivot at (100, 150), so after moving
        // to (150, 250) its pivot is at (140, 240).
        GameManager gm = Play.Start("mouse 110 160", "drag Cap 150 250");
        ItemDragHandler cap = Play.Find<ItemDragHandler>("Cap");
        Transform items = GameObject.Find("Items").transform;
        // The last child is the one drawn in front.
        Assert.Same(cap.transform, items.GetChild(items.childCount - 1));
        Assert.Equal(new Vector3(100f, 150f, 0f), cap.startDragPos);
        Assert.Equal(new Vector3(140f, 240f, 0f), cap.transform.position);
        // sfx_rustles holds one clip, so this is the only one that can play.
        Assert.Same(gm.sfx_rustles[0], gm.audSrc.clip);
    }

    [Fact]
    public void DroppedOnAnEmptySlotOfItsTypeTheItemIsWorn()
    {
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot");
        ClothesItem cap = Item("Cap");
        CharacterSlot head = Slot("HeadSlot");
        Assert.Same(head.transform, cap.transform.parent);
        Assert.Equal(headDoll, cap.transform.position);
        Assert.True(head.slotIsOccupied);
        Assert.Same(cap, head.wornItem);
        Assert.Same(head, cap.slotIAmWornOn);
        // Two slots of one type: a worn item moved to the other one leaves its old slot empty.
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot");
        // Retyping the torso slot after the scene is built lets both slots accept a head item.
        Slot("TorsoSlot").slotType = SlotType.Head;
        // Grabbing the worn cap exactly at its pivot means the drag lands it on the torso slot's
        // position.
        Play.Run("mouse 600 450", "drag Cap 600 300 TorsoSlot");
        Assert.Same(Item("Cap"), Slot("TorsoSlot").wornItem);
        Assert.False(Slot("HeadSlot").slotIsOccupied);
        Assert.Null(Slot("HeadSlot").wornItem);
    }

    [Fact]
    public void DroppedOnASlotOfAnotherTypeTheItemBouncesBack()
    {
        // Cap is a head item and this is a torso slot, so Cap returns to where it was picked up.
        Play.Start("mouse 110 160", "drag Cap 610 310 TorsoSlot");
        Assert.Equal(new Vector3(100f, 150f, 0f), Item("Cap").transform.position);
        Assert.Null(Item("Cap").slotIAmWornOn);
        Assert.False(Slot("TorsoSlot").slotIsOccupied);
    }

    [Fact]
    public void AWornItemThatBouncesStaysOnItsSlot()
    {
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot", "mouse 600 450", "drag Cap 600 300 TorsoSlot");
        Assert.Same(Slot("HeadSlot").transform, Item("Cap").transform.parent);
        Assert.Same(Slot("HeadSlot"), Item("Cap").slotIAmWornOn);
        // Jacket fills the torso slot first, so the second cap drop meets an occupied slot of
        // another type.
        Play.Run("mouse 300 150", "drag Jacket 600 300 TorsoSlot", "mouse 600 450", "drag Cap 600 300 TorsoSlot");
        Assert.Same(Slot("HeadSlot").transform, Item("Cap").transform.parent);
        Assert.Equal(headDoll, Item("Cap").transform.position);
        Assert.Same(Item("Cap"), Slot("HeadSlot").wornItem);
    }

    [Fact]
    public void DroppedOnAnOccupiedSlotTheItemsSwap()
    {
        // Beanie replaces Cap on the head. Cap goes back under Items at (200, 150), the spot
        // Beanie was picked up from.
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot", "mouse 200 150", "drag Beanie 600 450 HeadSlot");
        Assert.Same(Item("Beanie"), Slot("HeadSlot").wornItem);
        Assert.Same(Slot("HeadSlot").transform, Item("Beanie").transform.parent);
        Assert.Equal(headDoll, Item("Beanie").transform.position);
        Assert.Null(Item("Cap").slotIAmWornOn);
        Assert.Equal("Items", Item("Cap").transform.parent.name);
        Assert.Equal(new Vector3(200f, 150f, 0f), Item("Cap").transform.position);
        // Two slots of one type: a worn item dropped on the other, occupied one is worn there.
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot");
        Slot("TorsoSlot").slotType = SlotType.Head;
        Play.Run("mouse 200 150", "drag Beanie 600 300 TorsoSlot", "mouse 600 450", "drag Cap 600 300 TorsoSlot");
        Assert.True(Slot("TorsoSlot").slotIsOccupied);
        Assert.Same(Item("Cap"), Slot("TorsoSlot").wornItem);
        Assert.Same(Slot("TorsoSlot"), Item("Cap").slotIAmWornOn);
        Assert.False(Slot("HeadSlot").slotIsOccupied);
    }

    [Fact]
    public void ReleasedBesideAnOccupiedSlotTheSwappedOutItemGoesToThePickUpSpot()
    {
        // No drop target is given, so no drop handler runs, yet the release at x 500, right of x
        // 390, is expected to put Beanie on the head slot.
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot", "mouse 200 150", "drag Beanie 500 450");
        Assert.Same(Item("Beanie"), Slot("HeadSlot").wornItem);
        Assert.Same(Slot("HeadSlot"), Item("Beanie").slotIAmWornOn);
        Assert.Null(Item("Cap").slotIAmWornOn);
        Assert.Equal(new Vector3(200f, 150f, 0f), Item("Cap").transform.position);
    }

    [Fact]
    public void AWornItemReleasedInTheShopIsTakenOff()
    {
        // The release at x 250 lies in the shop, so the cap comes off and stays at the release
        // point.
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot", "mouse 600 450", "drag Cap 250 100");
        Assert.False(Slot("HeadSlot").slotIsOccupied);
        Assert.Null(Slot("HeadSlot").wornItem);
        Assert.Null(Item("Cap").slotIAmWornOn);
        Assert.Equal(new Vector3(250f, 100f, 0f), Item("Cap").transform.position);
    }

    [Fact]
    public void DroppedBackOnItsOwnSlotTheItemStaysWorn()
    {
        Play.Start("mouse 110 160", "drag Cap 610 460 HeadSlot", "mouse 600 450", "drag Cap 620 470 HeadSlot");
        Assert.Same(Item("Cap"), Slot("HeadSlot").wornItem);
        Assert.False(Play.Find<ItemDragHandler>("Cap").flaggedForUnequip);
        Assert.Equal(headDoll, Item("Cap").transform.position);
    }

    [Fact]
    public void ReleasedOffscreenTheItemGoesBack()
    {
        // x -50 lies left of the 1000-wide screen, and x 1200, later, lies right of it.
        Play.Start("mouse 110 160", "drag Cap -50 300");
        Assert.Equal(new Vector3(100f, 150f, 0f), Item("Cap").transform.position);
        Play.Run("mouse 110 160", "drag Cap 610 460 HeadSlot", "mouse 600 450", "drag Cap 1200 450");
        Assert.Same(Slot("HeadSlot").transform, Item("Cap").transform.parent);
        Assert.Equal(headDoll, Item("Cap").transform.position);
        Assert.Same(Slot("HeadSlot"), Item("Cap").slotIAmWornOn);
    }

    [Fact]
    public void GrabbedRightOfItsPivotAndReleasedNearTheLeftEdgeTheItemStays()
    {
        // Cap is grabbed 50 right of its pivot, so a release at x 30 puts the pivot at 30 - 50 =
        // -20. The pointer is still on screen, so the item stays there.
        Play.Start("mouse 150 150", "drag Cap 30 300");
        Assert.Equal(new Vector3(-20f, 300f, 0f), Item("Cap").transform.position);
    }
}
