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
        Assert.Equal(36, tiles.childCount);
        Assert.Equal(36, gm.constructedTiles.Count);
        for (int x = 0; x < 6; x++)
        {
            for (int z = 0; z < 6; z++)
            {
                Transform tile = tiles.GetChild(x * 6 + z);
                Assert.Equal("tile_BLANK(Clone)", tile.name);
                Assert.Equal(new Vector3(x * 20f, 0f, z * 20f), tile.position);
                Assert.Contains(tile.GetComponent<TerrainTile>(), gm.constructedTiles);
            }
        }
    }
}
