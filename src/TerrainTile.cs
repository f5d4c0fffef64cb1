/*
 * Describes a map tile: its display name and category, its one-time costs, its per-turn effects
 * and the tiles or categories that must already be built before it.
 */
using UnityEngine;

public class TerrainTile : MonoBehaviour
{
    public bool isBlankTile;

    [Tooltip("This is the display name for the tile, shown to the player.  ie:  Solar Power Station, Highrise Apartments, etc.")]
    public string tileName;

    [Tooltip("If this tile is of a category type, give it that string.  ie: Power, Farm")]
    public string tileType;


    public int costDollars;
    public int costPeople;
    public int effectDollars;
    public int effectPeople;
    public int effectHappiness;
    public int effectPollution;

    /// <summary>
    /// Matched by tileName against constructed tiles, so a prefab here counts as met by any built
    /// tile sharing its name.
    /// </summary>
    [Tooltip("Drag TerrainTile prefab objects into this array to define any required tiles.")]
    public TerrainTile[] requiredTiles;

    [Tooltip("Write in the strings for any required tile types (categories) that are required.  ie: Power, Farm")]
    public string[] requiredTileTypes;

}
