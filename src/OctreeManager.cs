/*
 * Distance-culls scenery by putting every direct child of objects tagged "mapzone" into a 250-unit
 * grid on the XZ plane. Start fills the grid and hides every child. Update then visits only the
 * 3x3 block of cells around the player, showing objects within about 122.5 horizontal units (the
 * square root of 15000) and hiding the rest of that block. Because a cell is wider than that
 * radius, any object in range always lies inside the visited block.
 */
using UnityEngine;
using System.Collections.Generic;

public class OctreeManager : MonoBehaviour
{
    private float cellSize = 250f;
    public GameObject[] parents;
    /// <summary>
    /// Maps a cell index (the floor of x and z divided by cellSize) to the objects in that cell.
    /// </summary>
    Dictionary<Vector2Int, List<GameObject>> grid = new Dictionary<Vector2Int, List<GameObject>>();

    void Start()
    {
        parents = GameObject.FindGameObjectsWithTag("mapzone");

        for (int i = 0; i < parents.Length; i++)
        {
            GameObject[] children = getChildren(parents[i]);
            if (children == null) { continue; } 
            for (int j = 0; j < children.Length; j++) {
                // Calculate grid cell for each object
                Vector3 treePosition = children[j].transform.position;
                // FloorToInt keeps negative coordinates in the right cell: x = -10 gives
                // floor(-0.04) = -1, not 0.
                Vector2Int cellIndex = new Vector2Int(
                    Mathf.FloorToInt(treePosition.x / cellSize),
                    Mathf.FloorToInt(treePosition.z / cellSize)
                );

                // Add object to the corresponding grid cell
                if (!grid.ContainsKey(cellIndex))
                {
                    grid[cellIndex] = new List<GameObject>();
                }
                grid[cellIndex].Add(children[j]);

                // Initially hide all objects
                children[j].SetActive(false);
            }
        }
    }

    void Update()
    {
        Vector3 viewerPosition = Player.Instance.transform.position;
        Vector2Int viewerCellIndex = new Vector2Int(
            Mathf.FloorToInt(viewerPosition.x / cellSize),
            Mathf.FloorToInt(viewerPosition.z / cellSize)
        );

        // Define a culling distance in terms of grid cells
        int cullingCellDistance = 1; // Adjust as needed

        // Loop through neighboring cells
        for (int x = viewerCellIndex.x - cullingCellDistance; x <= viewerCellIndex.x + cullingCellDistance; x++)
        {
            // The cell index's second component holds z, so viewerCellIndex.y is the z index.
            for (int z = viewerCellIndex.y - cullingCellDistance; z <= viewerCellIndex.y + cullingCellDistance; z++)
            {
                Vector2Int cellIndex = new Vector2Int(x, z);

                // Check if the cell contains any objects
                if (grid.ContainsKey(cellIndex))
                {
                    foreach (GameObject tree in grid[cellIndex])
                    {
                        // Calculate squared distance
                        float squaredDistance = Vector2.SqrMagnitude(
                            new Vector2(tree.transform.position.x, tree.transform.position.z) -
                            new Vector2(viewerPosition.x, viewerPosition.z)
                        );

                        // Use squared culling distance for comparison
                        float squaredCullingDistance = 15000f; // Adjust as needed
                        // Distances are compared squared to avoid a square root per object; 15000
                        // corresponds to roughly 122.5 units.
                        if (squaredDistance <= squaredCullingDistance)
                        {
                            tree.SetActive(true);
                        }else{
                            tree.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns only direct children, or null when there are none, which Start treats as an empty
    /// zone.
    /// </summary>
    GameObject[] getChildren(GameObject parent){
        int childCount = parent.transform.childCount;
        if(childCount == 0){
            return null;
        }
        GameObject[] children = new GameObject[childCount];
        for(int i = 0; i < childCount; i++){
            children[i] = parent.transform.GetChild(i).gameObject;
        }
        return children;
    }
}
