/*
 * Drives one build-menu button for a single TerrainTile. Every frame it disables the button unless
 * the GameManager's dollars and people cover the tile's costs and each required tile name and tile
 * type appears among constructedTiles. At Start it composes the heading and info text that the
 * hover popup shows. A click replaces any preview under the ProposedBuilding object with a fresh
 * copy of myPrefab and puts the GameManager into placement mode with that prefab. The GameManager
 * then places the building on the next valid map click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class BuildIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public TerrainTile tile;
    public GameObject myPrefab;
    public string tileTitle;
    public string tileInfo;

    public GameObject popup;
    public Text headingTextTarget;
    public Text infoTextTarget;

    private GameManager gm;
    private Button button;
    /// <summary>
    /// Lifts the preview copy above the ProposedBuilding anchor, which BuildingPreview keeps at
    /// height 0.
    /// </summary>
    private Vector3 proposedBuildingOffset = new Vector3(0f, 2.5f, 0f);

    private GameObject proposedBuildingParent;
    private BuildingPreview buildingPreview;

    void Start()
    {
        // Needs scene objects named GameManager and ProposedBuilding; Find returns null when one
        // is missing, and the GetComponent calls after it then throw.
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        button = GetComponent<Button>();
        proposedBuildingParent = GameObject.Find("ProposedBuilding");
        buildingPreview = proposedBuildingParent.GetComponent<BuildingPreview>();
        CreateMyInfoText();
    }

    void Update()
    {
        UpdateAvailability();
    }

    /// <summary>
    /// Counts failed conditions and enables the button only while the count stays 0. A required
    /// name or type counts as met once any constructed tile matches it, so one built tile can
    /// satisfy duplicate entries. Blank map tiles sit in constructedTiles too, so their names and
    /// types are matched like any building's. Example: requiredTileTypes {Power, Farm} with only a
    /// Power tile built gives 1 &lt; 2, and the button stays disabled.
    /// </summary>
    public void UpdateAvailability()
    {
        int unavailableMetricsCounter = 0;
        if (gm.statsDollars < tile.costDollars) { unavailableMetricsCounter++; }
        if (gm.statsPeople < tile.costPeople) { unavailableMetricsCounter++; }

        int constructedRequiredTilesFoundCounter = 0;
        foreach (TerrainTile tileToCheck in tile.requiredTiles)
        {
            for (int x = 0; x < gm.constructedTiles.Count; x++)
            {
                if (gm.constructedTiles[x].tileName == tileToCheck.tileName)
                {
                    constructedRequiredTilesFoundCounter++;
                    break;
                }
            }
        }
        // Fewer matches than entries means at least one requirement is missing; an empty array
        // gives 0 < 0, which passes.
        if (constructedRequiredTilesFoundCounter < tile.requiredTiles.Length) { unavailableMetricsCounter++; }

        int constructedRequiredCategoriesCounter = 0;
        foreach (string categoryToCheck in tile.requiredTileTypes)
        {
            for (int x = 0; x < gm.constructedTiles.Count; x++)
            {
                if (gm.constructedTiles[x].tileType == categoryToCheck)
                {
                    constructedRequiredCategoriesCounter++;
                    break;
                }
            }
        }
        if (constructedRequiredCategoriesCounter < tile.requiredTileTypes.Length) { unavailableMetricsCounter++; }

        //  Set button availability
        if (unavailableMetricsCounter >= 1) { button.interactable = false; }
        else { button.interactable = true; }

    }

    /// <summary>
    /// Builds tileInfo from a costs block, a per-turn effects block and a requirements block.
    /// Example: cost $50 and 2 people, effects -10 dollars and +3 happiness, one required tile A
    /// and type Power give "Cost:  $50, 2 people", a blank line, "Effects per turn:" then "-$10"
    /// and "+3 happiness", a blank line, and "Requires: A, Power".
    /// </summary>
    void CreateMyInfoText()
    {
        tileTitle = tile.tileName;

        //  Create costs tab/row
        string costsRow = "Cost:  $" + tile.costDollars;
        if (tile.costPeople != 0)
        {
            if (tile.costPeople == 1) { costsRow = costsRow + ", " + tile.costPeople + " person"; }
            if (tile.costPeople > 1) { costsRow = costsRow + ", " + tile.costPeople + " people"; } 
        }
        costsRow = costsRow + "\n\n";

        //  Create per-turn effects tab/row
        string perTurnEffectsRow = "Effects per turn:";
        if (tile.effectDollars != 0)
        {
            perTurnEffectsRow = perTurnEffectsRow + "\n";
            // The sign is written separately and the amount made absolute, so a loss reads -$10
            // rather than $-10.
            if (tile.effectDollars < 0) { perTurnEffectsRow = perTurnEffectsRow + "-"; }
            if (tile.effectDollars > 0) { perTurnEffectsRow = perTurnEffectsRow + "+"; }
            perTurnEffectsRow = perTurnEffectsRow + "$" + Mathf.Abs(tile.effectDollars);
        }
        if (tile.effectPeople != 0)
        {
            perTurnEffectsRow = perTurnEffectsRow + "\n";
            // Only a plus is added here; a negative value already prints its own minus sign.
            if (tile.effectPeople > 0) { perTurnEffectsRow = perTurnEffectsRow + "+"; }
            perTurnEffectsRow = perTurnEffectsRow + tile.effectPeople + " people";
        }
        if (tile.effectHappiness != 0)
        {
            perTurnEffectsRow = perTurnEffectsRow + "\n";
            if (tile.effectHappiness > 0) { perTurnEffectsRow = perTurnEffectsRow + "+"; }
            perTurnEffectsRow = perTurnEffectsRow + tile.effectHappiness + " happiness";
        }
        if (tile.effectPollution != 0)
        {
            perTurnEffectsRow = perTurnEffectsRow + "\n";
            if (tile.effectPollution > 0) { perTurnEffectsRow = perTurnEffectsRow + "+"; }
            perTurnEffectsRow = perTurnEffectsRow + tile.effectPollution + " pollution";
        }

        perTurnEffectsRow = perTurnEffectsRow + "\n\n";

        //  Create required tiles tab/row
        string requirementsRow = "";
        int totalRequirementCount = tile.requiredTiles.Length + tile.requiredTileTypes.Length;
        int currentRequirementCount = 0;

        if (totalRequirementCount > 0)
        {
            requirementsRow = "Requires: ";
            for (int x = 0; x < tile.requiredTiles.Length; x++)
            {
                requirementsRow = requirementsRow + tile.requiredTiles[x].tileName;
                currentRequirementCount++;
                // The counter runs across both arrays, so a comma follows every entry except the
                // very last one.
                if (currentRequirementCount < totalRequirementCount) { requirementsRow = requirementsRow + ", "; }
            }
            for (int x = 0; x < tile.requiredTileTypes.Length; x++)
            {
                requirementsRow = requirementsRow + tile.requiredTileTypes[x];
                currentRequirementCount++;
                if (currentRequirementCount < totalRequirementCount) { requirementsRow = requirementsRow + ", "; }
            }
        }

        //  Combine rows
        tileInfo = costsRow + perTurnEffectsRow + requirementsRow;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks on a disabled button do nothing, so the availability set by the latest Update
        // gates placement.
        if (button.interactable == true)
        {
            //  Destroy any previous placement mode previews
            foreach (GameObject prefab in buildingPreview.previewObjects)
            {
                // Only one preview may exist at a time.
                Destroy(prefab);
            }
            buildingPreview.previewObjects.Clear();

            //  Create the new placement mode preview and assign it a parent (for sanity sake)
            GameObject clonePreview = Instantiate(myPrefab, proposedBuildingParent.transform.position + proposedBuildingOffset, Quaternion.identity);
            // As a child of the anchor, the copy follows the cursor when BuildingPreview moves its
            // parent.
            clonePreview.transform.parent = proposedBuildingParent.transform;
            buildingPreview.previewObjects.Add(clonePreview);

            //  Activate placement mode
            gm.currentBuildModePrefab = myPrefab;
            gm.isInPlacementMode = true;
            gm.HideBuildMenu();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        headingTextTarget.text = tileTitle;
        infoTextTarget.text = tileInfo;
        // Text is set before Activate, which positions the popup before enabling it.
        popup.GetComponent<BuildTilePopup>().Activate();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        popup.SetActive(false);
    }

}
