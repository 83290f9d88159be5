/*
 * Builds a random level at scene start: BuildLevelMap walks a grid from a start cell in the top
 * row to an exit in the bottom row, writing a code into each visited cell. SpawnMap instantiates
 * the room GameManager returns for each code, paints a ground frame and background around the
 * rooms, and fits the camera confiner to that frame. Instance exposes tile painting and
 * camera-group edits to other scripts.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Cinemachine;

public class LevelManager : MonoBehaviour
{
    // Classes
    // Constants
    // Enums
    // Structs

    // Singleton
    public static LevelManager Instance;

    // Serialized Variables
    [SerializeField] private Tilemap _groundTilemap;
    [SerializeField] private Tilemap _backgroundTilemap;
    [SerializeField] private RuleTile _groundTile;
    [SerializeField] private CinemachineTargetGroup _cameraTargetGroup;
    [SerializeField] private PolygonCollider2D _cinemachineConfinerCollider;

    // Variables

    // Properties

    // Methods

    // Unity Functions
    private void Awake()
    {
        // Only the first instance registers; any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
        int[,] map = BuildLevelMap();
        SpawnMap(map);
    }

    public void AddGroundTile(Vector2 position)
    {
        // Flooring picks the containing cell, e.g. (-0.5, 2.3) becomes (-1, 2).
        Vector3Int tilePosition = new Vector3Int(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), 0);
        _groundTilemap.SetTile(tilePosition, _groundTile);
    }

    public void AddToCameraGroup(Transform trans)
    {
        // Cinemachine weight 1 and radius 3 for the added transform.
        _cameraTargetGroup.AddMember(trans, 1f, 3f);
    }

    public void RemoveFromCameraGroup(Transform trans)
    {
        _cameraTargetGroup.RemoveMember(trans);
    }

    private void AddBackgroundTile(Vector2 position)
    {
        Vector3Int tilePosition = new Vector3Int(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), 0);
        _backgroundTilemap.SetTile(tilePosition, _groundTile);
    }

    private int[,] BuildLevelMap()
    {
        int width = GameManager.Instance.levelWidth;
        int height = GameManager.Instance.levelHeight;
        // Int Random.Range excludes its max, so the start column is 1..width-2 and the forced
        // first sideways step stays inside the grid.
        int playerX = Random.Range(1, width - 1);
        int playerY = 0;
        int[,] map = new int[width, height];
        
        // Codes: 4 start, 1 sideways, 2 a cell left downward, 3 the first sideways cell after a
        // drop, 5 the exit on the bottom row; unvisited cells stay 0.
        map[playerX, playerY] = 4;

        int nextMove = Random.Range(0, 2);
        if (nextMove == 0)
        {
            playerX--;
            nextMove = Random.Range(-3, 1);
        }
        else if (nextMove == 1)
        {
            playerX++;
            nextMove = Random.Range(0, 4);
        }

        bool startingFall = false;
        // Negative nextMove steps left, positive right, zero down; a heading only repeats or turns
        // into a drop, and an edge forces a drop. Example, width 4, height 2, start x=2: right to
        // x=3, edge so map[3,0]=2, draw -1 so map[3,1]=3, left to x=2, draw 0 on the last row so
        // map[2,1]=5 and the loop ends.
        while (playerY < height)
        {
            if (nextMove < 0)
            {
                if (playerX == 0)
                {
                    nextMove = 0;
                }
                else
                {
                    if (startingFall)
                    {
                        map[playerX, playerY] = 3;
                        startingFall = false;
                    }
                    else
                    {
                        map[playerX, playerY] = 1;
                    }
                    playerX -= 1;
                    nextMove = Random.Range(-3, 1);
                }
            }
            else if (nextMove > 0)
            {
                if (playerX == width-1)
                {
                    nextMove = 0;
                }
                else
                {
                    if (startingFall)
                    {
                        map[playerX, playerY] = 3;
                        startingFall = false;
                    }
                    else
                    {
                        map[playerX, playerY] = 1;
                    }
                    playerX += 1;
                    nextMove = Random.Range(0, 4);
                }
            }
            else if (nextMove == 0)
            {
                if (playerY == height-1)
                {
                    map[playerX, playerY] = 5;
                    playerY++;
                }
                else
                {
                    map[playerX, playerY] = 2;
                    playerY++;
                    // After a drop the heading can't point into the adjacent wall; mid-grid,
                    // Range(-3, 4) gives left, right and down odds of 3/7, 3/7 and 1/7.
                    if (playerX == 0)
                    {
                        nextMove = Random.Range(0, 4);
                    }
                    else if (playerX == width-1)
                    {
                        nextMove = Random.Range(-3, 1);
                    }
                    else
                    {
                        nextMove = Random.Range(-3, 4);
                    }
                    startingFall = true;
                }
            }
        }

        return map;
    }

    private void SpawnMap(int[,] map)
    {
        int width = map.GetLength(0);
        int height = map.GetLength(1);
        // Row i goes to y = -i * ROOM_HEIGHT, so map row 0, where the walk starts, is the top of
        // the level.
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                int xSpot = j * GameManager.ROOM_WIDTH;
                int ySpot = i * GameManager.ROOM_HEIGHT;
                Instantiate(GameManager.Instance.GetRoom(map[j, i]), new Vector2(xSpot, -ySpot), Quaternion.identity, transform);
            }
        }
        int maxWidth = width * GameManager.ROOM_WIDTH;
        int maxHeight = -height * GameManager.ROOM_HEIGHT;
        // Spans two cells beyond the rooms on every side; ground fills only those outer two cells,
        // background fills all of them.
        for (int i = -2; i <= maxWidth+1; i++)
        {
            for (int j = 1; j >= maxHeight - 2; j--)
            {
                if (j >= 0 || j <= maxHeight - 1 || i <= -1 || i >= maxWidth)
                {
                    AddGroundTile(new Vector2(i, j));
                }
                AddBackgroundTile(new Vector2(i, j));
            }
        }
        // Corners sit one cell in from the frame's outer edge, between its two cell layers.
        Vector2[] points = { 
            new Vector2(-1, 1), 
            new Vector2(maxWidth + 1, 1), 
            new Vector2(maxWidth + 1, maxHeight - 1), 
            new Vector2(-1, maxHeight - 1) 
        };
        _cinemachineConfinerCollider.SetPath(0, points);
    }

    private void DebugMap(int[,] map)
    {
        string visual = "\n";
        for (int i = 0; i < map.GetLength(1); i++)
        {
            for (int j = 0; j < map.GetLength(0); j++)
            {
                visual = visual + map[j, i] + " ";
            }
            visual += "\n";
        }
        Debug.Log(visual);
    }
}
