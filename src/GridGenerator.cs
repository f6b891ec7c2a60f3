/*
 * Builds a 17 by 17 checkerboard of tiles under gridParent, then cuts a worm-shaped hole in it. A
 * random self-avoiding walk that starts on the bottom row picks pathLength cells, their tiles are
 * destroyed, and a food object goes where the last cell's tile was. CreateCutout fixes the order
 * of these steps. The path, visited and gridTiles fields are shared between the steps and emptied
 * at the start of each build.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridGenerator : MonoBehaviour
{
    public GameObject tileDarkPrefab;
    public GameObject tileLightPrefab;
    public GameObject food;
    private int gridSize = 17;
    public float zamount = 0.01f;
    public Transform gridParent;

    private GameObject[,] gridTiles;
    private List<Vector2Int> path = new List<Vector2Int>();
    private HashSet<Vector2Int> visited = new HashSet<Vector2Int>();
    private Vector2Int[] directions = { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };
    private GameObject burger;


    /// <summary>
    /// The order matters: RemovePathTiles needs both the freshly filled gridTiles and the finished
    /// path, and the old board and burger must be gone before a new one is made.
    /// </summary>
    public void CreateCutout(int pathLength)
    {

        ResetGrid();
        GenerateGrid();
        GeneratePath(pathLength);
        RemovePathTiles();
    }

    private void GenerateGrid()
    {

        gridTiles = new GameObject[gridSize, gridSize];

        for (int x = 0; x < gridSize; x++)
        {
            for (int y = 0; y < gridSize; y++)
            {
                // Cells whose coordinate sum is even get the dark prefab, so (0,0) is dark, (1,0)
                // is light and the colours alternate.
                bool isDark = (x + y) % 2 == 0;

                // Spacing comes from the light prefab's renderer bounds for both tile types. Each
                // row also steps toward negative Z by zamount, so with the default 0.01 row 16
                // sits at z = -0.16.
                Vector3 position = new Vector3(
                    x * GetObjectWidth(tileLightPrefab),
                    y * GetObjectHeight(tileLightPrefab),
                    0 + y * -zamount
                );

                GameObject selectedTile;
                if (isDark)
                {
                    selectedTile = Instantiate(tileDarkPrefab, gridParent.transform);
                }
                else
                {
                    selectedTile = Instantiate(tileLightPrefab, gridParent.transform);
                }

                selectedTile.transform.localPosition = position;
                gridTiles[x, y] = selectedTile;
            }
        }
    }

    /// <summary>
    /// Produces a walk of pathLength distinct cells, each one an up, down, left or right neighbour
    /// of the one before it.
    /// </summary>
    public void GeneratePath(int pathLength)
    {

        path.Clear();
        visited.Clear();

        // Random.Range with ints excludes the upper bound, so the walk starts at x 6 to 11 on row
        // 0.
        Vector2Int startPos = new Vector2Int(Random.Range(6, 12), 0);
        path.Add(startPos);
        visited.Add(startPos);

        // A length of 1 or less becomes 2, so the walk always has at least one step past the start
        // cell.
        if (pathLength <= 1)
        {
            pathLength = 2;
        }
            
        bool success = false;

        while (!success)
        {
            success = true; 

            for (int i = 1; i < pathLength; i++)
            {
                List<Vector2Int> validMoves = new List<Vector2Int>();

                foreach (var dir in directions)
                {
                    Vector2Int next = path[path.Count - 1] + dir;
                    if (IsValidMove(next)) validMoves.Add(next);
                }

                // A dead end wipes the walk back to the start cell and breaks out of the for loop.
                // Because success is false, the while loop runs the for loop again from step 1,
                // and this repeats until a full-length walk fits.
                if (validMoves.Count == 0)
                {
                    Debug.LogWarning("Grid: No valid moves left, restarting generation...");
                    i = 1;
                    path.Clear();
                    visited.Clear();
                    path.Add(startPos);
                    visited.Add(startPos);
                    success = false;
                    break;
                }

                Vector2Int nextMove = validMoves[Random.Range(0, validMoves.Count)];
                path.Add(nextMove);
                visited.Add(nextMove);

                
            }
        }
    }


    /// <summary>
    /// A cell is usable only inside the 0 to 16 range on both axes and only if the walk has not
    /// been there yet, which keeps the walk from crossing itself.
    /// </summary>
    private bool IsValidMove(Vector2Int pos)
    {
        return pos.x >= 0 && pos.x < gridSize && pos.y >= 0 && pos.y < gridSize && !visited.Contains(pos);
    }

    private void RemovePathTiles()
    {

        foreach (var tile in path)
        {
            if (gridTiles[tile.x, tile.y] != null)
            {
                Vector3 pos = gridTiles[tile.x, tile.y].transform.localPosition;
                Destroy(gridTiles[tile.x, tile.y]);
                gridTiles[tile.x, tile.y] = null;

                // The walk never repeats a cell, so IndexOf finds only the final cell here. The
                // burger takes the position of the tile just removed.
                if (path.IndexOf(tile) == path.Count - 1)
                {
                    burger = Instantiate(food, gridParent.transform);
                    burger.transform.localPosition = pos;

                }

            }
        }
    }

    /// <summary>
    /// Clears the previous burger and every remaining tile. The path and visited sets are emptied
    /// here only once a grid exists, and GeneratePath empties them again anyway.
    /// </summary>
    private void ResetGrid()
    {

        Destroy(burger);
        if (gridTiles != null)
        {
            path.Clear();
            visited.Clear();

            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    if (gridTiles[x, y] != null)
                    {
                        Destroy(gridTiles[x, y]);
                        gridTiles[x, y] = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both size helpers need a Renderer on the given object and return its bounds extent on one
    /// axis.
    /// </summary>
    private float GetObjectHeight(GameObject obj)
    {

        return obj.GetComponent<Renderer>().bounds.size.y;
    }

    private float GetObjectWidth(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.size.x;
    }

}
