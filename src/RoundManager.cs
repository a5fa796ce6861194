using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the round on the game manager: the clock set by the server's RD0, the players taking part,
/// the end-of-round statistics and the toy factory's prices.
/// </summary>
public class RoundManager : MonoBehaviour
{
    public static RoundManager Instance;

    public StatScreen statScreen;

    [Header("Toy prices")]
    public int thiefCommonPrice = 2;
    public int thiefUncommonPrice = 0;
    public int thiefRarePrice = 0;
    public int smugglerCommonPrice = 2;
    public int smugglerUncommonPrice = 1;
    public int smugglerRarePrice = 0;
    public int highwaymanCommonPrice = 2;
    public int highwaymanUncommonPrice = 1;
    public int highwaymanRarePrice = 1;

    private List<GameObject> players = new List<GameObject>();
    private WebConnection webConnection;
    private float timeLeft;
    private bool roundRunning;
    private bool roundOver;

    void Awake()
    {
        Instance = this;

        try
        {
            webConnection = GameObject.FindGameObjectWithTag("Connection").GetComponent<WebConnection>();
            webConnection.roundManager = this;
        }
        catch
        {
            Debug.LogWarning("Webconnection not found! The round has no server clock");
        }
    }

    void Update()
    {
        if (roundRunning)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                EndRound();
            }
        }
    }

    public void SetTimer(RoundData roundData)
    {
        timeLeft = roundData.timer;
        roundRunning = true;
        roundOver = false;
        SoundHandler.Instance.StartMatch();
    }

    public void AddPlayer(GameObject player)
    {
        if (!players.Contains(player))
        {
            players.Add(player);
        }
    }

    /// <summary>
    /// Player.Death clears alive first, so the dying player no longer counts.
    /// </summary>
    public void PlayerDied()
    {
        if (players.Count(p => p.GetComponent<Player>().alive) <= 1)
        {
            EndRound();
        }
    }

    /// <summary>
    /// In a networked game the own statistics go to the server, whose SD0 fills the screen;
    /// offline the screen shows at once.
    /// </summary>
    void EndRound()
    {
        if (roundOver)
        {
            return;
        }
        roundRunning = false;
        roundOver = true;
        SoundHandler.Instance.StopMatch();

        // The items in each player's base vaults are what it owns at the end.
        foreach (GameObject playerObject in players)
        {
            Player player = playerObject.GetComponent<Player>();
            Vault[] vaults = player.playerBase.GetComponent<PlayerBase>().vaults;
            player.treasuresOwned = vaults.Count(v => v.itemInside);
            player.rareTreasuresOwned = vaults.Count(v => v.itemInside && v.storedItem.GetComponent<Item>().rare > 0);
        }

        if (WorldManager.Instance.IsNetworking())
        {
            foreach (GameObject playerObject in players)
            {
                if (playerObject.GetComponent<MovePosController>().GetPlayerID() == WorldManager.Instance.GetClientID())
                {
                    Player player = playerObject.GetComponent<Player>();
                    StatisticData stats = new StatisticData(WorldManager.Instance.GetGameID(), WorldManager.Instance.GetClientID(), player.points, player.unitsBuilt,
                        player.rareTreasuresOwned, player.treasuresOwned, player.treasuresStolen, player.enemyUnitsDefeated, player.deadUnits);
                    webConnection.SendData(stats.GetJson());
                }
            }
        }
        else
        {
            ShowStats();
        }
    }

    public void ReceivedStats(StatisticData stats)
    {
        foreach (GameObject player in players)
        {
            if (player.GetComponent<MovePosController>().GetPlayerID() == stats.playerID)
            {
                player.GetComponent<Player>().ReceiveHonorics(stats);
            }
        }
        ShowStats();
    }

    void ShowStats()
    {
        statScreen.gameObject.SetActive(true);
        statScreen.SetTextBoxes(players);
    }
}
