/*
 * Builds the hex map in one of two ways: by generating it from a hard-coded layout, or by
 * replaying an encoded map string received over the connection. Either way it then starts periodic
 * item spawning, bakes the navigation mesh and activates the game manager. Generation places
 * player bases, picks other prefabs by a toughness drawn around a target, and writes a token
 * string into mapData that ReadMapData can rebuild cell for cell. Awake sets createWithRead and
 * playerAmount from the connection before Start decides whether to generate. The x, z and h fields
 * are the replay cursor shared by ReadMapData and the Create*Hex helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class MapGenerator : MonoBehaviour
{
    public GameObject gameManager;
    //HexMap = multiple grids used to create larger maps
    HexGrid hexGrid;
    /// <summary>
    /// BuildMap indexes up to the fourth entry here and copies the trimmed list into a four-slot
    /// array.
    /// </summary>
    public List <HexCell> playerCells = new List<HexCell>();

    public int playerAmount;
    List<HexCoordinates> playerPositions = new List<HexCoordinates>();
    List<HexCoordinates> neighbours = new List<HexCoordinates>();

    /// <summary>
    /// Ordinary tile prefabs. mapData stores an index into this array for each normal cell, so a
    /// reader needs the same order.
    /// </summary>
    public HexCell[] Cells;

    //X and Z values mark the translations
    List<HexCoordinates> hexaMap = new List<HexCoordinates>();
    List<HexCoordinates> honeyComb = new List<HexCoordinates>();
    public bool toughMiddle;
    [Range(0, 10)]
    public int mapToughness;
    [Range(0, 10)]
    public int pBProxToughness;
    public string mapData;
    /// <summary>
    /// Length of the current run of empty cells not yet written to mapData.
    /// </summary>
    int emptyCounter;

    public int itemSpawnTime;

    List<ItemSpawner> itemSpawners = new List<ItemSpawner>();
    List<NavMeshSurface> surfaces = new List<NavMeshSurface>();

    /// <summary>
    /// Replay cursor: the column and row that ReadMapData places next.
    /// </summary>
    int x, z;
    int save;
    /// <summary>
    /// Next slot of hexGrid.cells to fill during replay.
    /// </summary>
    int h;
    // One generator for every cell: generators made in the same moment share a clock seed.
    System.Random random = new System.Random();

    WebConnection connection;

    List<HexCell> playersCopy;
    List<int> seed = new List<int>();

    public bool createWithRead;
    public string testRead;
    public GameObject loadingText;

    void Awake()
    {
        try
        {
            // If no object has the tag, FindGameObjectWithTag yields null and GetComponent throws.
            // The catch then leaves connection null, which sends BuildMap down the offline path.
            connection = GameObject.FindGameObjectWithTag("Connection").GetComponent<WebConnection>();
            connection.mapGenerator = this;
            playerAmount = connection.playerCount;
            // Otherwise createWithRead keeps its inspector value.
            if (connection.generatesMap)
            {
                createWithRead = false;
            }
        }
        catch
        {
            Debug.LogWarning("Map generator didn't find webconnection");
            createWithRead = false;
        }
    }

    void Start()
    {
        hexGrid = GetComponentInChildren<HexGrid>();

        InitializeMaps();
        
        // The integer Random.Range excludes its maximum, so this yields 1 and the switch builds
        // honeyComb.
        int select = Random.Range(1, 2);


        if (createWithRead == false)
        {
            switch (select)
            {
                case 0:
                    BuildMap(hexaMap);
                    break;
                case 1:
                    BuildMap(honeyComb);
                    break;
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// Each layout lists the coordinates that get real tiles. Every other cell of the width by
    /// height grid gets the empty prefab.
    /// </summary>
    void InitializeMaps()
    {
        hexaMap.AddRange(new HexCoordinates[]
            {
            HexCoordinates.FromCoordinates(4, 7), HexCoordinates.FromCoordinates(5, 7), HexCoordinates.FromCoordinates(6, 7), //PlayerHex, TeamMiddle, PlayerHex
            HexCoordinates.FromCoordinates(4, 6), HexCoordinates.FromCoordinates(5, 6), HexCoordinates.FromCoordinates(6, 6), HexCoordinates.FromCoordinates(7, 6),
            HexCoordinates.FromCoordinates(3, 5), HexCoordinates.FromCoordinates(4, 5), HexCoordinates.FromCoordinates(5, 5), HexCoordinates.FromCoordinates(6, 5), HexCoordinates.FromCoordinates(7, 5),
            HexCoordinates.FromCoordinates(4, 4), HexCoordinates.FromCoordinates(5, 4), HexCoordinates.FromCoordinates(6, 4), HexCoordinates.FromCoordinates(7, 4),
            HexCoordinates.FromCoordinates(4, 3), HexCoordinates.FromCoordinates(5, 3), HexCoordinates.FromCoordinates(6, 3),
            });

        honeyComb.AddRange(new HexCoordinates[]
            {
            HexCoordinates.FromCoordinates(5, 8), HexCoordinates.FromCoordinates(6, 8),
            HexCoordinates.FromCoordinates(3, 7), HexCoordinates.FromCoordinates(4, 7), HexCoordinates.FromCoordinates(6, 7), HexCoordinates.FromCoordinates(7, 7),
            HexCoordinates.FromCoordinates(3, 6), HexCoordinates.FromCoordinates(5, 6), HexCoordinates.FromCoordinates(6, 6), HexCoordinates.FromCoordinates(8, 6),
            HexCoordinates.FromCoordinates(3, 5), HexCoordinates.FromCoordinates(4, 5), HexCoordinates.FromCoordinates(5, 5), HexCoordinates.FromCoordinates(6, 5), HexCoordinates.FromCoordinates(7, 5),
            HexCoordinates.FromCoordinates(3, 4), HexCoordinates.FromCoordinates(5, 4), HexCoordinates.FromCoordinates(6, 4), HexCoordinates.FromCoordinates(8, 4),
            HexCoordinates.FromCoordinates(3, 3), HexCoordinates.FromCoordinates(4, 3), HexCoordinates.FromCoordinates(6, 3), HexCoordinates.FromCoordinates(7, 3),
            HexCoordinates.FromCoordinates(5, 2), HexCoordinates.FromCoordinates(6, 2),
            });
    }

    void BuildMap(List<HexCoordinates> mapType)
    {

        // Removes trailing player prefabs past playerAmount. With 2 players it removes index 3,
        // then index 2.
        for (int i = 4; i > playerAmount; i--)
        {
            playerCells.Remove(playerCells[i - 1]);
        }
        
        
        GetPlayerPositions(mapType); //Save each real player's position

        GetNeighbours(mapType);      // Save each position next to each player


        // Snapshot of the trimmed list, taken before picks consume it. A P token then records each
        // prefab's position in that order even after removals.
        HexCell[] playerCellOrder = new HexCell[4];
        playerCells.CopyTo(playerCellOrder);


        int mean = 0;

        // i counts cells in row-major order, the same slot order that ReadMapData later fills with
        // h.
        for (int z = 0, i = 0; z < hexGrid.height; z++)
        {
            for (int x = 0; x < hexGrid.width; x++)
            {
                HexCoordinates currentCoordinates = new HexCoordinates(x, z);

                // HexCoordinates is a struct without its own Equals, so Contains compares the x
                // and z fields.
                if (mapType.Contains(currentCoordinates))
                {
                    if (playerPositions.Contains(currentCoordinates))
                    {
                        EmptyTally(isEmpty: false);
                        // Each base position gets a random remaining player prefab, which is then
                        // removed so none repeats.
                        int ind = Random.Range(0, playerCells.Count);
                        HexCell selectedHex = playerCells[ind];
                        mapData += $"P{System.Array.IndexOf(playerCellOrder, selectedHex)},";
                        hexGrid.CreateCell(x, z, i++, selectedHex);
                        playerCells.Remove(playerCells[ind]);
                    }
                    else if (x == 5 && z == 5 && toughMiddle)
                    {
                        EmptyTally(isEmpty: false);
                        // At least one prefab must have toughness 10; otherwise temp is empty and
                        // the indexing throws.
                        HexCell[] temp = System.Array.FindAll(Cells, cell => cell.GetComponent<HexCell>().toughness == 10);
                        HexCell selectedHex = temp[Random.Range(0, temp.Length)];

                        hexGrid.CreateCell(x, z, i++, selectedHex);
                        mean += selectedHex.toughness;
                        mapData += $"{System.Array.IndexOf(Cells, selectedHex)},";
                    }
                    else if(neighbours.Contains(currentCoordinates))
                    {
                        EmptyTally(isEmpty: false);
                        // Cells next to a base use pBProxToughness as the target. Some prefab in
                        // Cells must have the drawn toughness, or the pick below throws.
                        int random = gaussianInt(pBProxToughness);

                        HexCell[] temp = System.Array.FindAll(Cells, cell => cell.GetComponent<HexCell>().toughness == random);
                        HexCell selectedHex = temp[Random.Range(0, temp.Length)];

                        hexGrid.CreateCell(x, z, i++, selectedHex);
                        mean += selectedHex.toughness;
                        mapData += $"{System.Array.IndexOf(Cells, selectedHex)},";


                    }
                    else
                    {
                        EmptyTally(isEmpty: false);
                        int random = gaussianInt(mapToughness);
                        HexCell[] temp = System.Array.FindAll(Cells, cell => cell.GetComponent<HexCell>().toughness == random);
                        HexCell selectedHex = temp[Random.Range(0, temp.Length)];

                        hexGrid.CreateCell(x, z, i++, selectedHex);
                        mean += selectedHex.toughness;
                        mapData += $"{System.Array.IndexOf(Cells, selectedHex)},";
                    }

                    // Array.Find scans from slot 0 and reaches the just-created cell before any
                    // unfilled slot. Its spawners are collected for the map-wide spawn timer.
                    itemSpawners.AddRange(System.Array.Find(hexGrid.cells, cell => cell.coordinates.X == currentCoordinates.X && cell.coordinates.Z == currentCoordinates.Z).GetComponentsInChildren<ItemSpawner>());
                }
                else
                {
                    // Empty cells are not written one by one; EmptyTally folds consecutive ones
                    // into a single E token.
                    EmptyTally(isEmpty: true);
                    hexGrid.CreateCell(x, z, i++, hexGrid.cellPrefab);
                }
            }
        }

        // Flushes any final run of empties so the last cells are encoded too.
        EmptyTally(isEmpty: false);

        // Integer division over non-base cells. For honeyComb with 4 players, this divides by 21.
        print("Mean: " + (mean / (mapType.Count - playerAmount)));

        StartCoroutine(SpawnTimer());

        BuildNavMesh();

        // Online, the encoded map is sent with the current game id. Offline, every camera splits
        // the screen for playerAmount players.
        if (connection != null)
        {
            WorldManager.Instance.FindAllBases();

            MapData data = new MapData(mapData, (int)connection.CurrentGameID);
            connection.SendData(data.GetJson());

            WorldManager.Instance.FindSpawners();
        }
        else
        {
            CamController[] cameras = GameObject.FindObjectsOfType<CamController>();

            foreach (CamController c in cameras)
            {
                c.SetCameraViewports(playerAmount);
            }
        }

        loadingText.SetActive(false);
        gameManager.SetActive(true);

    }

    void PositionPlayerCameras()
    {
        
    }

    /// <summary>
    /// Example: three empty cells followed by a cell using Cells[7] append E3,7, to mapData.
    /// </summary>
    void EmptyTally(bool isEmpty)
    {
        if (isEmpty)
        {
            emptyCounter++;
        }
        else
        {
            if (emptyCounter != 0)
            {
                mapData += $"E{emptyCounter},";
                emptyCounter = 0;
            }
        }
    }

    public void ReadMapData(string data)
    {
        // Tokens are E<n> for n empty cells, P<k> for playerCells[k], or a plain Cells index. The
        // trailing comma yields an empty last token, which is skipped.
        string[] mapTokens = data.Split(new string[] { "," }, System.StringSplitOptions.None);
        foreach (string token in mapTokens)
        {
            if (token.Length > 0)
            {
                if (token[0].ToString() == "E")
                {
                    // A failed parse leaves 0. So an E token with a bad count creates nothing, and
                    // a bad plain token places Cells[0].
                    int.TryParse(token.Remove(0, 1), out int empties);

                    CreateEmptyHex(empties);
                }
                else if (token[0].ToString() == "P")
                {
                    int.TryParse(token.Remove(0, 1), out int playerHex);

                    CreatePlayerHex(playerHex);
                }
                else
                {
                    int.TryParse(token, out int normalHex);

                    CreateNormalHex(normalHex);
                }
            }

            // The player and normal helpers advance x without wrapping, so their row wrap happens
            // here after each token.
            if (x >= hexGrid.width && z <= hexGrid.height)
            {
                x = 0;
                z++;
            }
        }
        StartCoroutine(SpawnTimer());

        BuildNavMesh();

        WorldManager.Instance.FindAllBases();
        WorldManager.Instance.CheckForMissedUpdates();

        loadingText.SetActive(false);
        gameManager.SetActive(true);
    }

    void CreateEmptyHex(int amount)
    {
        // Stops early once every slot of hexGrid.cells is filled, ignoring surplus empties.
        for (int i = 0; i < amount && h < hexGrid.cells.Length; i++)
        {
            hexGrid.CreateCell(x, z, h++, hexGrid.cellPrefab);
            x++;

            if (x >= hexGrid.width && z <= hexGrid.height)
            {
                x = 0;
                z++;
            }
        }
    }

    void CreatePlayerHex(int player)
    {
        // Out-of-range tokens are logged and skipped without advancing x or h, so later cells
        // shift back one place.
        if (player < 0 || player >= playerCells.Count || h >= hexGrid.cells.Length)
        {
            Debug.LogWarning($"Map data contains an invalid player hex: {player}");
            return;
        }
        hexGrid.CreateCell(x, z, h++, playerCells[player]);
        x++;
    }

    void CreateNormalHex(int hex)
    {
        if (hex < 0 || hex >= Cells.Length || h >= hexGrid.cells.Length)
        {
            Debug.LogWarning($"Map data contains an invalid hex: {hex}");
            return;
        }
        hexGrid.CreateCell(x, z, h++, Cells[hex]);
        x++;
    }

    //Finds the map's representative positions of "real players", different for each mode 
    void GetPlayerPositions(List<HexCoordinates> mapType)
    {
        // Hard-coded base positions for 2, 3 or 4 players. Any other count leaves playerPositions
        // empty, so no cell is treated as a base.
        if (playerAmount == 4)
        {
            playerPositions.AddRange(new HexCoordinates[]
            {
            HexCoordinates.FromCoordinates(4, 7), HexCoordinates.FromCoordinates(6, 7),
            HexCoordinates.FromCoordinates(4, 3), HexCoordinates.FromCoordinates(6, 3),
            });
        }
        else if(playerAmount == 3)
        {
            playerPositions.AddRange(new HexCoordinates[]
            {
            HexCoordinates.FromCoordinates(4, 7),
            HexCoordinates.FromCoordinates(4, 3),

            HexCoordinates.FromCoordinates(7, 5),
            });
        }
        else if (playerAmount == 2)
        {
            playerPositions.AddRange(new HexCoordinates[]
            {
            HexCoordinates.FromCoordinates(3, 5), //Not the best way, hard coded
            HexCoordinates.FromCoordinates(7, 5),
            });
        }
        
    }

    //Finds the map positions next to each player position
    void GetNeighbours(List<HexCoordinates> mapType)
    {
        List<HexCoordinates> mapSubstract = new List<HexCoordinates>();
        mapSubstract.AddRange(mapType);

        foreach(HexCoordinates spot in playerPositions)
		{
            mapSubstract.Remove(spot);
		}

        for (int i = 0; i < mapSubstract.Count; i++)
        {
            foreach (HexCoordinates spot in playerPositions)
            {
                // A cell counts as a neighbour if it is in the same row with x±1, or in the row
                // above or below with x or x+1. For example, (4, 7) matches (3, 7), (5, 7), (4,
                // 6), (5, 6), (4, 8) and (5, 8).
                if ((spot.X + 1 == mapSubstract[i].X || spot.X - 1 == mapSubstract[i].X) && spot.Z == mapSubstract[i].Z ||
                    (spot.X + 1 == mapSubstract[i].X || spot.X == mapSubstract[i].X) && (spot.Z + 1 == mapSubstract[i].Z || spot.Z - 1 == mapSubstract[i].Z))
                {
                    // A cell next to two bases is added twice, which Contains treats the same as
                    // once.
                    neighbours.Add(mapSubstract[i]);
                }
            }
        }
    }

    //Gaussian distribution random number
    int gaussianInt(int toughness)
    {
        int pscore = 0;
        // Subtracting from 1 keeps u1 in (0, 1], so Log never sees zero.
        double u1 = 1.0 - random.NextDouble();
        double u2 = 1.0 - random.NextDouble();
        double randStdNormal = System.Math.Sqrt(-2.0 * System.Math.Log(u1)) *
                     System.Math.Sin(2.0 * System.Math.PI * u2); //random normal(0,1)

        // The normal sample is scaled by a random integer in [-mapToughness, mapToughness), added
        // to the target, clamped to 0–10 and rounded. Target 5, spread 3 and sample 0.4 give
        // round(6.2) = 6.
        pscore = Mathf.RoundToInt(Mathf.Clamp((float)(toughness + Random.Range(-mapToughness, mapToughness) * randStdNormal), 0, 10));

        save = pscore;

        return pscore;
    }

    /// <summary>
    /// Collects the surface of every placed cell that has one, but bakes only the first one found.
    /// </summary>
    void BuildNavMesh()
    {
        foreach (HexCell c in hexGrid.cells)
        {
            if (c != null && c.gameObject.GetComponent<NavMeshSurface>() != null)
            {
                surfaces.Add(c.gameObject.GetComponent<NavMeshSurface>());
            }
        }

        if (surfaces.Count > 0)
        {
            surfaces[0].BuildNavMesh();
        }
    }

    /// <summary>
    /// Each pass waits itemSpawnTime seconds, asks one spawner for an item, then starts a fresh
    /// copy of itself. Spawning therefore repeats for as long as the object runs coroutines.
    /// </summary>
    IEnumerator SpawnTimer()
    {
        yield return new WaitForSeconds(itemSpawnTime);
        SpawnItem();
        StartCoroutine(SpawnTimer());
    }

    public void SpawnItem()
    {
        if(itemSpawners.Count != 0)
        {
            int spawnIndex = Random.Range(0, itemSpawners.Count);
            // CreateItem does nothing while networking is active, or while the spawner's previous
            // item is still present and not picked up.
            itemSpawners[spawnIndex].CreateItem();
        }
    }
}
