/*
 * Drives the city builder scene through scripted input lines and checks what it does: the main
 * menu and blank 6 by 6 map at start, starting a mission, stat texts, build icon availability,
 * info texts and the hover popup, the placement flow, per-turn effects, music and sound effects,
 * reloading and the results screen. Each test starts the scene with Play.Start, which runs its
 * lines in order and returns the GameManager. A test may then run more lines with Play.Run and
 * read the manager's fields and scene objects. Several tests write stats straight into the manager
 * and run a wait line before asserting on what depends on them.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CityBuilderTests
{
    [Fact]
    public void StartShowsTheMainMenuAndLaysTheBlankMap()
    {
        GameManager gm = Play.Start();
        Assert.True(gm.Menu_MainMenu.activeSelf);
        Assert.False(gm.Menu_Gameplay.activeSelf);
        Transform tiles = gm.terrainTiles_Folder.transform;
        // The folder's children and the constructed list both hold one blank tile per cell of the
        // 6 by 6 grid, so both count 36.
        Assert.Equal(36, tiles.childCount);
        Assert.Equal(36, gm.constructedTiles.Count);
        for (int x = 0; x < 6; x++)
        {
            for (int z = 0; z < 6; z++)
            {
                // Tiles are laid in x-major order, so cell (x, z) is child x*6+z. For example,
                // x=2, z=1 is child 13 at (40, 0, 20), the spot later tests build on.
                Transform tile = tiles.GetChild(x * 6 + z);
                Assert.Equal("tile_BLANK(Clone)", tile.name);
                Assert.Equal(new Vector3(x * 20f, 0f, z * 20f), tile.position);
                Assert.Contains(tile.GetComponent<TerrainTile>(), gm.constructedTiles);
            }
        }
    }

    [Fact]
    public void StartMissionShowsTheGameplayMenu()
    {
        GameManager gm = Play.Start("button StartMission farming");
        Assert.True(gm.Menu_Gameplay.activeSelf);
        Assert.False(gm.Menu_MainMenu.activeSelf);
        Assert.Equal(GameState.Gameplay, gm.gameState);
    }

    [Fact]
    public void StatTextsFollowTheStatsEveryFrame()
    {
        GameManager gm = Play.Start("button StartMission farming");
        gm.statsDollars = 12;
        gm.statsPeople = 3;
        gm.statsHappiness = -4;
        gm.statsPollution = 7;
        // The stats are assigned directly, so the wait is what lets the texts refresh before they
        // are read. The negative happiness checks that the sign survives.
        Play.Run("wait 1");
        Assert.Equal(new[] { "12", "3", "-4", "7" }, new[] { gm.textDollars.text, gm.textPeople.text, gm.textHappiness.text, gm.textPollution.text });
    }

    [Fact]
    public void BuildMenuButtonsHideAndShowIt()
    {
        GameManager gm = Play.Start("button StartMission farming", "button HideBuildMenu");
        Assert.False(gm.Menu_BuildMenu.activeSelf);
        Play.Run("button ShowBuildMenu");
        Assert.True(gm.Menu_BuildMenu.activeSelf);
    }

    [Theory]
    [InlineData("", true)]
    [InlineData("dollars", false)]
    [InlineData("people", false)]
    [InlineData("Houses", false)]
    [InlineData("Farm", false)]
    public void IconIsAvailableOnlyWithItsCostsAndEveryRequirement(string lacking, bool available)
    {
        GameManager gm = Play.Start("button StartMission farming");
        // By the info text tested below, Power Station needs $200, 2 people, Houses and Farm, so
        // it is disabled at mission start.
        Button button = Play.Find<Button>("Icon_PowerStation");
        Assert.False(button.interactable);
        foreach (string name in new[] { "Farm", "Houses" })
        {
            // Requirements are met by adding each icon's tile to the constructed list directly,
            // without building. The lacking one is left out.
            if (name != lacking) { gm.constructedTiles.Add(Play.Find<BuildIcon>("Icon_" + name).tile); }
        }
        // 199 dollars and 1 person are each exactly one short of the cost, so every lacking case
        // misses just one condition.
        gm.statsDollars = lacking == "dollars" ? 199 : 200;
        gm.statsPeople = lacking == "people" ? 1 : 2;
        Play.Run("wait 1");
        Assert.Equal(available, button.interactable);
    }

    [Fact]
    public void HoverFillsAndShowsThePopupNearTheCursorAndExitHidesIt()
    {
        GameManager gm = Play.Start("button StartMission farming", "mouse 900 300", "enter Icon_PowerStation");
        Assert.True(gm.popup.activeSelf);
        Assert.Equal("Power Station", Play.Find<Text>("PopupHeading").text);
        Assert.Equal(Play.Find<BuildIcon>("Icon_PowerStation").tileInfo, Play.Find<Text>("PopupInfo").text);
        // With the cursor at x 900 the popup sits 80 to its left. The later test shows x 100 puts
        // it 80 to the right.
        Assert.Equal(new Vector3(820f, 300f, 0f), gm.popup.transform.position);
        Play.Run("exit Icon_PowerStation");
        Assert.False(gm.popup.activeSelf);
    }

    [Theory]
    [InlineData("Farm", "Cost:  $100\n\nEffects per turn:\n+$20\n+2 people\n+1 happiness\n\n")]
    [InlineData("Houses", "Cost:  $150, 1 person\n\nEffects per turn:\n-$5\n+10 people\n+2 happiness\n+1 pollution\n\nRequires: Farm")]
    [InlineData("PowerStation", "Cost:  $200, 2 people\n\nEffects per turn:\n+$60\n-1 people\n-8 happiness\n+5 pollution\n\nRequires: Houses, Farm")]
    public void InfoTextListsCostsSignedEffectsAndRequirements(string icon, string info)
    {
        Play.Start("button StartMission farming");
        Assert.Equal(info, Play.Find<BuildIcon>("Icon_" + icon).tileInfo);
    }

    [Fact]
    public void PopupIsPulledTowardTheCentreAndDocksDuringPlacement()
    {
        GameManager gm = Play.Start("button StartMission farming", "mouse 100 300", "enter Icon_Farm", "wait 1");
        Assert.Equal(new Vector3(180f, 300f, 0f), gm.popup.transform.position);
        // Once placement starts, the popup moves to a fixed point whatever the cursor position.
        Play.Run("press Icon_Farm");
        Assert.Equal(new Vector3(850f, 450f, 0f), gm.popup.transform.position);
    }

    [Fact]
    public void ChoosingABuildingStartsPlacementWithOnePreview()
    {
        // The first press starts placement and hides the menu. Showing it and pressing again must
        // still leave a single preview child.
        GameManager gm = Play.Start("button StartMission farming", "press Icon_Farm", "button ShowBuildMenu", "press Icon_Farm");
        Transform proposed = GameObject.Find("ProposedBuilding").transform;
        Assert.Equal(1, proposed.childCount);
        Assert.Equal("Farm(Clone)", proposed.GetChild(0).name);
        // The preview rides 2.5 units above the placement anchor.
        Assert.Equal(proposed.position + new Vector3(0f, 2.5f, 0f), proposed.GetChild(0).position);
        Assert.True(gm.isInPlacementMode);
        Assert.False(gm.Menu_BuildMenu.activeSelf);
    }

    [Fact]
    public void PressingAnUnavailableIconDoesNothing()
    {
        GameManager gm = Play.Start("button StartMission farming", "press Icon_Houses");
        Assert.False(gm.isInPlacementMode);
        Assert.Equal(0, GameObject.Find("ProposedBuilding").transform.childCount);
        Assert.True(gm.Menu_BuildMenu.activeSelf);
    }

    [Fact]
    public void PreviewFollowsTheCursorOnTheGroundAndStaysOnAMiss()
    {
        // Here screen point (40, 20) hits the ground at world (40, 0, 20), the position of tile
        // x=2, z=1.
        Play.Start("button StartMission farming", "press Icon_Farm", "mouse 40 20");
        Transform proposed = GameObject.Find("ProposedBuilding").transform;
        Assert.Equal(new Vector3(40f, 0f, 20f), proposed.position);
        // This point misses the ground, so the anchor keeps its last hit.
        Play.Run("mouse 700 500");
        Assert.Equal(new Vector3(40f, 0f, 20f), proposed.position);
    }

    [Fact]
    public void PlacingOnABlankTileBuildsPaysAndRunsATurn()
    {
        GameManager gm = Play.Start("button StartMission farming", "enter Icon_Farm", "press Icon_Farm", "mouse 40 20", "click");
        Transform tiles = gm.terrainTiles_Folder.transform;
        // The blank under the click (child 13) is deactivated and the farm appended as child 36.
        // Because the list stays at 36 entries, the farm takes the blank's place in it.
        Assert.False(tiles.GetChild(2 * 6 + 1).gameObject.activeSelf);
        Assert.Equal("Farm(Clone)", tiles.GetChild(36).name);
        Assert.Equal(new Vector3(40f, 0f, 20f), tiles.GetChild(36).position);
        Assert.Equal(36, gm.constructedTiles.Count);
        // From the fresh $500, the farm's $100 cost and then one turn's +$20 give 420. Happiness
        // goes 0+1 and pollution stays 0. People end at 7 after the farm's +2.
        Assert.Equal(new[] { 420, 7, 1, 0 }, new[] { gm.statsDollars, gm.statsPeople, gm.statsHappiness, gm.statsPollution });
        Assert.False(gm.isInPlacementMode);
        Assert.False(gm.popup.activeSelf);
        Assert.True(gm.Menu_BuildMenu.activeSelf);
        Assert.Equal(0, GameObject.Find("ProposedBuilding").transform.childCount);
    }

    [Fact]
    public void EachTurnAddsTheEffectsOfEveryConstructedTile()
    {
        GameManager gm = Play.Start("button StartMission farming", "press Icon_Farm", "mouse 40 20", "click", "press Icon_Houses", "mouse 60 20", "click");
        // Houses cost $150 and 1 person: 420-150=270, then the turn adds +20 and -5 for 285.
        // People go 7-1+2+10=18, happiness 1+1+2=4 and pollution 0+1=1.
        Assert.Equal(new[] { 285, 18, 4, 1 }, new[] { gm.statsDollars, gm.statsPeople, gm.statsHappiness, gm.statsPollution });
    }

    [Fact]
    public void ClickingOnAnythingButABlankTileEndsPlacementWithoutBuilding()
    {
        // The second click lands on the farm just built, not on a blank tile.
        GameManager gm = Play.Start("button StartMission farming", "press Icon_Farm", "mouse 40 20", "click", "press Icon_Farm", "click");
        Assert.False(gm.isInPlacementMode);
        // 37 is the 36 grid tiles, one of them inactive, plus the one farm. No second farm and no
        // second charge.
        Assert.Equal(37, gm.terrainTiles_Folder.transform.childCount);
        Assert.Equal(420, gm.statsDollars);
    }

    [Fact]
    public void EscapeCancelsPlacement()
    {
        GameManager gm = Play.Start("button StartMission farming", "press Icon_Farm", "key Escape");
        Assert.False(gm.isInPlacementMode);
        Assert.Equal(0, GameObject.Find("ProposedBuilding").transform.childCount);
        Assert.True(gm.Menu_BuildMenu.activeSelf);
    }

    [Fact]
    public void MusicLayersFadeToTheirCappedTargets()
    {
        GameManager gm = Play.Start();
        gm.statsDollars = 350;
        gm.statsPeople = 5000;
        gm.statsHappiness = -100;
        gm.statsPollution = 300;
        Play.Run("wait 30");
        // Extreme stats push each layer to its limit, and thirty waits give the fades time to
        // settle there: 0.5, 0.5, 0 and 0.2.
        Assert.Equal(0.5f, gm.audSrc_Prosperity.volume);
        Assert.Equal(0.5f, gm.audSrc_Industriousness.volume);
        Assert.Equal(0f, gm.audSrc_Happiness.volume);
        Assert.Equal(0.2f, gm.audSrc_Pollution.volume);
    }

    [Fact]
    public void SoundEffectsPlayAClipOfTheirArray()
    {
        GameManager gm = Play.Start("button PlayDingSound");
        // Same checks that the first clip of each array is the one loaded, and isPlaying that it
        // was started.
        Assert.Same(gm.sfx_dings[0], gm.audSrc.clip);
        Assert.True(gm.audSrc.isPlaying);
        Play.Run("button PlayRustleSound");
        Assert.Same(gm.sfx_rustles[0], gm.audSrc.clip);
        Play.Run("button PlayApplauseSound");
        Assert.Same(gm.sfx_applause[0], gm.audSrc.clip);
    }

    [Theory]
    [InlineData("Restart")]
    [InlineData("GoToMainMenuFromResults")]
    public void ReloadingBringsBackFreshStatsAndMap(string button)
    {
        Play.Start("button StartMission farming", "press Icon_Farm", "mouse 40 20", "click", "button " + button, "wait 1");
        // The manager is fetched again after the reload instead of reusing the earlier reference.
        // Dollars back at 500 and 36 tiles show that the built farm and the spending were
        // discarded.
        GameManager gm = Play.Find<GameManager>("GameManager");
        Assert.Equal(500, gm.statsDollars);
        Assert.Equal(36, gm.constructedTiles.Count);
        Assert.Equal(36, gm.terrainTiles_Folder.transform.childCount);
        Assert.Equal(GameState.Menu, gm.gameState);
    }

    [Fact]
    public void ResultsSetsItsStateAndQuitEndsTheGame()
    {
        GameManager gm = Play.Start("button GoToResultsScreen");
        Assert.Equal(GameState.Results, gm.gameState);
        Play.Run("button QuitGame");
        // Quitting is observed through Application.hasQuit.
        Assert.True(Application.hasQuit);
    }
}
