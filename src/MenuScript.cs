/*
 * Connects menu buttons to the shared WebConnection, which sends them as lobby actions and calls
 * back here when it connects, fails, receives game data or sees a start action. SetGameData swaps
 * the main panel for the game panel and forwards the data to the GameLobyScript on it. StartGame
 * loads the play scene chosen by an inspector flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuScript : MonoBehaviour
{
    public Text errorField;
    public WebConnection connection;
    public GameObject mainPanel;
    public GameObject gamePanel;
    public Button playOnline;
    public bool loadTestScene = false;

    private GameData gameData;

    public void CreateGameBtn()
    {
        LobbyAction lobbyAction = new LobbyAction(LobyActionType.CREATE_GAME);
        connection.SendData(lobbyAction.GetJson());
    }

    public void JoinGameBtn()
    {
        errorField.text = "Not implemented yet :/";
    }

    public void FindGameBtn()
    {
        LobbyAction lobbyAction = new LobbyAction(LobyActionType.FIND_GAME);
        connection.SendData(lobbyAction.GetJson());
    }

    public void StartGameBtn()
    {
        // Before any game data there is no game to start.
        if (gameData != null)
        {
            LobbyAction lobbyAction = new LobbyAction(LobyActionType.START_GAME, gameData.GameID);
            connection.SendData(lobbyAction.GetJson());
        }
    }

    public void ShouldGenerateMap( Button btn )
    {
        // GameLobyScript.SetHost labels this button "Start Game" only for the host (others see
        // "Ready"), so only the host's connection is marked as generating the map.
        if( btn.GetComponentInChildren<Text>().text == "Start Game" )
        {
            connection.generatesMap = true;
        }
    }

    public void StartGame(LobbyAction lobbyAction)
    {
        if (loadTestScene)
        {
            SceneManager.LoadScene("LevelGenerator_test");
        }
        else
        {
            SceneManager.LoadScene("Netgame");
        }
    }

    internal void ShowError(string message)
    {
        errorField.text = message;
    }

    internal void ConnectionEstablished()
    {
        // The client introduces itself as soon as the socket is up, and online play is enabled
        // only after that.
        ClientData connectionEstablished = new ClientData("ST400", "Player");
        connection.SendData(connectionEstablished.GetJson());

        playOnline.interactable = true;
    }

    public void SetGameData(GameData gameData, ClientData clientData)
    {
        this.gameData = gameData;
        // The panels are swapped on the first game data only; later updates just refresh the
        // lobby.
        if(!this.gamePanel.activeInHierarchy)
        {
            this.gamePanel.SetActive(true);
            this.mainPanel.SetActive(false);
        }

        GameLobyScript gameLobyScript = this.gamePanel.GetComponent<GameLobyScript>();
        gameLobyScript.UpdatePlayers(gameData);
        // PlayerData, set by WebConnection from the server's ClientData reply, supplies this
        // client's ID for the host comparison.
        gameLobyScript.SetHost(gameData.GameHost == clientData.UserID);
    }
}
