/*
 * Holds the central game state: it builds the grid of blank tiles, keeps the four stats and the
 * list of constructed tiles, and runs placement mode. Each frame it refreshes the stat labels and
 * handles Escape and map clicks while placement mode is on. Every musicSystemUpdateFrequency
 * seconds it fades four music layers toward volumes derived from the stats. BuildIcon enters
 * placement mode by setting currentBuildModePrefab and isInPlacementMode. A left click on a blank
 * tile then swaps it for the building, deducts its costs and applies one round of per-turn effects
 * from every constructed tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public GameState gameState;
    public GameObject Menu_MainMenu;
    public GameObject Menu_Gameplay;
    public GameObject Menu_BuildMenu;

    [Header("World Map")]
    public int tileSize = 20;
    public int worldSize = 6;
    /// <summary>
    /// Holds every tile currently on the map, blank ones included; placement replaces a blank's
    /// entry with the new building's.
    /// </summary>
    public List<TerrainTile> constructedTiles = new List<TerrainTile>(); 

    [Header("Stats")]
    public int statsDollars = 0;
    public int statsPeople = 0;
    public int statsHappiness = 0;
    public int statsPollution = 0;
    public Text textDollars;
    public Text textPeople;
    public Text textHappiness;
    public Text textPollution;
    public GameObject terrainTiles_Folder;
    public TerrainTile tile_blank;

    [Header("Build Menu")]
    public bool isInPlacementMode = false;
    public GameObject currentBuildModePrefab;

    private GameObject proposedBuildingParent;
    private BuildingPreview buildingPreview;
    public GameObject popup;

    public LayerMask layerMask;
    private Ray ray;
    private RaycastHit hitData;
    private Vector3 worldPosition;

    //  Music System
    [Header("Music System")]
    public float musicSystemUpdateFrequency = 1f;
    public float crossFadeDuration = 1f;
    public float music_prosperity_quotient = 700f;
    public float music_population_quotient = 1600f;
    public float music_happiness_quotient = 1800f;
    public float music_pollution_quotient = 1500f;
    public float music_prosperity_maxVol = 0.6f;
    public float music_population_maxVol = 0.5f;
    public float music_happiness_maxVol = 0.45f;
    public float music_pollution_maxVol = 0.8f;

    [Header("DELETE ANY UNEEDED STUFF!")]
    public AudioSource audSrc;
    public AudioClip[] sfx_dings;
    public AudioClip[] sfx_rustles;
    public AudioClip[] sfx_applause;
    private float timer_music = 0f;
    public AudioSource audSrc_Prosperity;
    public AudioSource audSrc_Industriousness;
    public AudioSource audSrc_Happiness;
    public AudioSource audSrc_Pollution;
    private float targetVol_prosperity;
    private float targetVol_population;
    private float targetVol_happiness;
    private float targetVol_pollution;

    /// <summary>
    /// Each target is the stat divided by its quotient, capped at the layer's maximum. Example: 350
    /// dollars / 700 gives 0.5, under the 0.6 cap; 1400 dollars gives 2, which is capped to 0.6.
    /// Dividing the int stat by a float quotient keeps the fraction.
    /// </summary>
    private void UpdateMusicMix()
    {
        targetVol_prosperity = Mathf.Min(statsDollars / music_prosperity_quotient, music_prosperity_maxVol);
        targetVol_population = Mathf.Min(statsPeople / music_population_quotient, music_population_maxVol);
        targetVol_happiness = Mathf.Min(statsHappiness / music_happiness_quotient, music_happiness_maxVol);
        targetVol_pollution = Mathf.Min(statsPollution / music_pollution_quotient, music_pollution_maxVol);

        // Four fades start together, one per music layer, each lasting crossFadeDuration.
        StartCoroutine(CrossfadeAudioSourceVolume(audSrc_Prosperity, targetVol_prosperity, crossFadeDuration));
        StartCoroutine(CrossfadeAudioSourceVolume(audSrc_Industriousness, targetVol_population, crossFadeDuration));
        StartCoroutine(CrossfadeAudioSourceVolume(audSrc_Happiness, targetVol_happiness, crossFadeDuration));
        StartCoroutine(CrossfadeAudioSourceVolume(audSrc_Pollution, targetVol_pollution, crossFadeDuration));
    }

    /// <summary>
    /// Linear fade from the current volume that ends on the target.
    /// </summary>
    public IEnumerator CrossfadeAudioSourceVolume(AudioSource audSrc, float targetVolume, float duration)
    {
        // Interpolates by the fraction of the duration elapsed, stepping once per frame; a
        // duration of 0 skips the loop and sets the target at once.
        float elapsed = 0f;
        float oldVol = audSrc.volume;
        while (elapsed < duration)
        {
            audSrc.volume = Mathf.Lerp(oldVol, targetVolume, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        audSrc.volume = targetVolume;
    }

    private void UpdateDynamicMusicSystem()
    {
        timer_music = timer_music + Time.deltaTime;
        // Resetting to 0 drops any overshoot, so with the default of 1 second the mix refreshes
        // slightly less often than once per second.
        if (timer_music > musicSystemUpdateFrequency)
        {
            timer_music = 0f;
            UpdateMusicMix();
        }
    }

    public void Restart()
    {
        // Reloads the first scene in the build list, which discards all state held here.
        SceneManager.LoadScene(0);
    }


    //  Set up
    void Start()
    {
        // The main menu shows first; StartMission swaps it for the gameplay menu.
        gameState = GameState.Menu;

        Menu_MainMenu.SetActive(true);
        Menu_Gameplay.SetActive(false);

        InitialisePrefsAndMenus();
        audSrc = GetComponent<AudioSource>();

        // Needs an object named ProposedBuilding carrying BuildingPreview, whose preview list is
        // cleared when placement mode ends.
        proposedBuildingParent = GameObject.Find("ProposedBuilding");
        buildingPreview = proposedBuildingParent.GetComponent<BuildingPreview>();
        BuildWorldMap();
    }

    /// <summary>
    /// Adds every constructed tile's effects to the stats once. Placement calls this after adding
    /// the new building, so that building's effects apply in the same round.
    /// </summary>
    public void ProcessTurnEffects()
    {
        for (int x = 0; x < constructedTiles.Count; x++)
        {
            statsDollars = statsDollars + constructedTiles[x].effectDollars;
            statsPeople = statsPeople + constructedTiles[x].effectPeople;
            statsHappiness = statsHappiness + constructedTiles[x].effectHappiness;
            statsPollution = statsPollution + constructedTiles[x].effectPollution;


        }
    }

    /// <summary>
    /// Lays out worldSize by worldSize blanks spaced tileSize apart on the x-z plane. The defaults
    /// give 36 tiles at 0 to 100 on each axis, all under terrainTiles_Folder and all added to
    /// constructedTiles.
    /// </summary>
    public void BuildWorldMap()
    {
        for (int x = 0; x < worldSize; x++)
        {
            for (int z = 0; z < worldSize; z++)
            {
                TerrainTile newTile = Instantiate(tile_blank, new Vector3(x * tileSize, 0f, z * tileSize), Quaternion.identity);
                newTile.gameObject.transform.parent = terrainTiles_Folder.transform;
                constructedTiles.Add(newTile);
            }
        }
    }

    public void HideBuildMenu()
    {
        Menu_BuildMenu.SetActive(false);
    }

    public void ShowBuildMenu()
    {
        Menu_BuildMenu.SetActive(true);
    }


    public void InitialisePrefsAndMenus()
    {

    }

    //  Loop
    void Update()
    {
        // Escape is checked before clicks, so a frame with both leaves placement mode without
        // placing anything.
        UpdateStatsText();
        ProcessPlacementModeLogic();
        UpdateDynamicMusicSystem();
    }

    void ProcessPlacementModeLogic()
    {
        CheckIfExitPlacementMode();
        CheckForPlacementModeClick();
    }

    void CheckForPlacementModeClick()
    {
        if (isInPlacementMode)
        {
            //  Use a raycast to try to find a GridTile
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Input.GetMouseButtonDown(0))
            {
                // A click whose ray hits nothing in layerMask leaves placement mode on; a hit on
                // anything other than a blank tile clone cancels it.
                if (Physics.Raycast(ray, out hitData, 1000f, layerMask))
                {
                    // Blank tiles are recognised by the name Unity gives clones of the blank
                    // prefab.
                    if (hitData.collider.gameObject.name == "tile_BLANK(Clone)")
                    {
                        GameObject gridTileToReplace = hitData.collider.gameObject;

                        GameObject clone = Instantiate(currentBuildModePrefab, gridTileToReplace.transform.position, Quaternion.identity);
                        clone.transform.parent = terrainTiles_Folder.transform;
                        // The blank is hidden, not destroyed, and the building takes its place in
                        // constructedTiles.
                        gridTileToReplace.SetActive(false);
                        // Removing the blank's TerrainTile keeps one entry per map cell.
                        constructedTiles.Remove(gridTileToReplace.GetComponent<TerrainTile>());
                        TerrainTile newTile = clone.GetComponent<TerrainTile>();
                        constructedTiles.Add(newTile);


                        // Costs come off only here, once per placement; BuildIcon enables its
                        // button only when the stats cover them.
                        statsDollars = statsDollars - newTile.costDollars;
                        statsPeople = statsPeople - newTile.costPeople;
                        DeactivatePlacementMode();

                        ProcessTurnEffects();
                    }
                    else
                    {
                        DeactivatePlacementMode();
                    }

                }
            }
        }
    }
    
    void CheckIfExitPlacementMode()
    {
        if (isInPlacementMode)
        {
            // GetKey is true for every frame the key is held, not just the frame it is pressed.
            if (Input.GetKey(KeyCode.Escape))
            {
                DeactivatePlacementMode();
            }
        }
    }

    /// <summary>
    /// Destroys every preview, then hides the popup and reopens the build menu that BuildIcon hid.
    /// </summary>
    void DeactivatePlacementMode()
    {
        isInPlacementMode = false;

        foreach (GameObject prefab in buildingPreview.previewObjects)
        {
            Destroy(prefab);
        }
        buildingPreview.previewObjects.Clear();

        popup.SetActive(false);
        Menu_BuildMenu.SetActive(true);
    }

    public void UpdateStatsText()
    {
        textDollars.text = "" + statsDollars;
        textPeople.text = "" + statsPeople;
        textHappiness.text = "" + statsHappiness;
        textPollution.text = "" + statsPollution;
    }

    public void CheckObjectiveCompleteness()
    {

    }

    public void StartMission(string objectiveKeyword)
    {

        Menu_Gameplay.SetActive(true);
        Menu_MainMenu.SetActive(false);
        gameState = GameState.Gameplay;
    }

    public void GoToResultsScreen()
    {
        gameState = GameState.Results;
        Debug.Log("To Do:  Implement Results state.");
    }

    public void GoToMainMenuFromResults()
    {
        SceneManager.LoadScene(0);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// The int overload of Random.Range excludes the upper bound, so every clip can be picked; the
    /// array must hold at least one clip or the index throws.
    /// </summary>
    public void PlayRustleSound()
    {
        audSrc.clip = sfx_rustles[Random.Range(0, sfx_rustles.Length)];
        audSrc.Play();
    }

    public void PlayDingSound()
    {
        audSrc.clip = sfx_dings[Random.Range(0, sfx_dings.Length)];
        audSrc.Play();
    }

    public void PlayApplauseSound()
    {
        audSrc.clip = sfx_applause[Random.Range(0, sfx_applause.Length)];
        audSrc.Play();
    }
    
}

/// <summary>
/// The state is set to Menu at Start, Gameplay by StartMission and Results by GoToResultsScreen.
/// </summary>
public enum GameState
{
    None,
    Menu,
    Gameplay,
    Results
}
