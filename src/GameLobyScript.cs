/*
 * Drives the lobby panel. Game data from the server sets the player count and maximum, and the
 * host gets the configuration buttons. Each change to the maximum or the world sends a config
 * LobbyAction carrying the cached game's ID. Until UpdatePlayers has stored game data, these
 * changes only update local state and labels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameLobyScript : MonoBehaviour
{
    public WebConnection connection;
    public Text errorField;
    public Text connectedField;
    bool playerIsHost = false;

    public Button startGameButton;
    public Text startGameButtonLabel;

    public Button addPlayerButton;
    public Button removePlayerButton;

    public Text worldMapLabel;

    /// <summary>
    /// UpdateGameConfig lower-cases these names and turns spaces into hyphens, so "Flooded Woods"
    /// is sent as "flooded-woods".
    /// </summary>
    private string[] worldMapList = new string[] { "Fire Sanctuary", "Pirate Stronghold", "Flooded Woods", "Fun Fun Island" };

    public Button[] hostButtons;
    public MenuSelection menuSelection;

    /// <summary>
    /// The add and remove buttons are disabled at 4 and 2, which is what bounds this value when it
    /// is changed from the UI.
    /// </summary>
    private int maxPlayers = 4;

    private GameData gameData;
    private int worldMapId = 0;

    public void UpdatePlayers(GameData gameData)
    {
        this.gameData = gameData;
        this.maxPlayers = gameData.GetMaxPlayers();
        // The connection keeps its own copy of the player count, refreshed with each game data
        // message.
        connection.playerCount = gameData.GetConnectedPlayers().Length;
        connectedField.text = string.Format("{0}/{1} Players", gameData.GetConnectedPlayers().Length, gameData.GetMaxPlayers());
    }

    public void SetHost(bool playerIsHost)
    {
        this.playerIsHost = playerIsHost;

        // Different UI for player and host
        if (playerIsHost)
        {
            startGameButtonLabel.text = "Start Game";

            foreach(Button btn in hostButtons)
            {
                btn.interactable = true;
            }

            // maxPlayers here is the value from the last UpdatePlayers. MenuScript.SetGameData
            // calls UpdatePlayers before SetHost, which keeps these button states current.
            addPlayerButton.interactable = maxPlayers != 4;
            removePlayerButton.interactable = maxPlayers != 2;
        }
        else
        {
            startGameButtonLabel.text = "Ready";

            foreach (Button btn in hostButtons)
            {
                btn.interactable = false;
            }
        }
    }

    public void StartGameBtn()
    {
    }

    public void ExitGameBtn()
    {
        // Before any game data there is no game to quit.
        if (gameData != null)
        {
            LobbyAction lobbyAction = new LobbyAction(LobyActionType.QUIT_GAME, gameData.GameID);
            connection.SendData(lobbyAction.GetJson());
        }

        // The local host and map flags are cleared whether or not a quit message was sent.
        playerIsHost = false;

        connection.generatesMap = false;
        menuSelection.GoBack();
    }

    public void AddPlayer()
    {
        Debug.Log("add'"+ maxPlayers);
        this.maxPlayers++;
        // Example: going from 3 to 4 disables add and leaves remove enabled.
        addPlayerButton.interactable = maxPlayers != 4;
        removePlayerButton.interactable = maxPlayers != 2;

        UpdateGameConfig();
    }

    public void RemovePlayer()
    {
        this.maxPlayers--;
        removePlayerButton.interactable = maxPlayers != 2;
        addPlayerButton.interactable = maxPlayers != 4;

        UpdateGameConfig();
    }

    public void NextWorld()
    {
        // Wraps forward, so index 3 of the four names goes back to 0.
        this.worldMapId = (this.worldMapId + 1) % worldMapList.Length;
        this.worldMapLabel.text = worldMapList[this.worldMapId];

        UpdateGameConfig();
    }

    public void PrevWorld()
    {
        // Adding the length first keeps the value non-negative, because C# % keeps the sign of the
        // left operand: from 0 this gives (4 + 0 - 1) % 4 = 3.
        this.worldMapId = (worldMapList.Length + this.worldMapId - 1) % worldMapList.Length;
        this.worldMapLabel.text = worldMapList[this.worldMapId];

        UpdateGameConfig();
    }

    private void UpdateGameConfig()
    {
        if (gameData != null)
        {
            string worldMap = worldMapList[this.worldMapId].ToLower().Replace(' ', '-');
            GameConfig gameConfig = new GameConfig(this.maxPlayers, worldMap);
            LobbyAction lobbyAction = new LobbyAction(gameData.GameID, gameConfig);
            connection.SendData(lobbyAction.GetJson());
        }
    }
}
