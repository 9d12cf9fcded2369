using System.Collections;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent connection and matchmaking manager; once a two-player room fills, it loads Level1 and
/// starts the race.
/// </summary>
public class NetworkManager : PunBehaviour
{
    private static NetworkManager s_Instance;

    public byte maxPlayersPerRoom = 2;

    public static NetworkManager Instance
    {
        get
        {
            // Instance is already set
            if (s_Instance != null)
            {
                return s_Instance;
            }

            // The instance doesn't exist in memory/scene. Find any instance present in the scene.
            s_Instance = FindObjectOfType<NetworkManager>();

            // We found an existing instance let's use that
            if (s_Instance != null)
            {
                return s_Instance;
            }

            // Instance doesn't exist anywhere, create a new instance from scratch.
            Create();

            return s_Instance;
        }

        protected set
        {
            s_Instance = value;
        }
    }

    private static void Create()
    {
        var go = new GameObject("Network Manager");
        s_Instance = go.AddComponent<NetworkManager>();
    }

    void Awake()
    {
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Store this object to persist between level reloads
        DontDestroyOnLoad(this);

        // Automatically join the lobby when connected
        PhotonNetwork.autoJoinLobby = true;

        // Keep the loaded scene in sync with the master client
        PhotonNetwork.automaticallySyncScene = true;
    }

    [PunRPC]
    public void LoadLevel(string sceneName)
    {
        // Block incoming messages from being processed
        PhotonNetwork.isMessageQueueRunning = false;

        // Let's load the scene locally
        SceneManager.LoadScene(sceneName);

        // Allow messages to be processed again
        PhotonNetwork.isMessageQueueRunning = true;

        // Let's tell the master we loaded the level
        PhotonNetwork.RPC(photonView, "NetLevelWasLoaded", PhotonNetwork.masterClient, false);
    }

    [PunRPC]
    public void NetLevelWasLoaded(PhotonMessageInfo info)
    {
    }

    /// <summary>
    /// Connects to Photon
    /// </summary>
    public void Connect()
    {
        // Attempt to connect again using the version # defined
        if (!PhotonNetwork.connected)
        {
            // Clients connect only to others with the same game version string.
            PhotonNetwork.ConnectUsingSettings("1.0");
        }
    }

    /// <summary>
    /// Creates a new room
    /// </summary>
    /// <param name="name"></param>
    public void CreateNewRoom(string name)
    {
        if (PhotonNetwork.connected)
        {
            SceneManager.LoadScene("LoadingScreen");
            PhotonNetwork.CreateRoom(name, new RoomOptions { IsVisible = true, IsOpen = true, MaxPlayers = maxPlayersPerRoom }, TypedLobby.Default);
        }
        else
        {
            Connect();
        }
    }

    /// <summary>
    /// Creates a new room with a generated name
    /// </summary>
    public void CreateNewRoom()
    {
        if (PhotonNetwork.connected)
        {
            SceneManager.LoadScene("LoadingScreen");
            RoomOptions options = new RoomOptions();
            options.IsVisible = true;
            options.IsOpen = true;
            options.MaxPlayers = maxPlayersPerRoom;
            // A null name makes Photon generate the room name.
            PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);
        }
        else
        {
            Connect();
        }
    }

    /// <summary>
    /// Join an existing room
    /// </summary>
    /// <param name="name"></param>
    public void JoinExistingRoom(string name)
    {
        if (PhotonNetwork.connected)
        {
            SceneManager.LoadScene("LoadingScreen");
            PhotonNetwork.JoinRoom(name);
        }
        else
        {
            Connect();
        }
    }

    /// <summary>
    /// Join a random room
    /// </summary>
    public void RandomRoom()
    {
        if (PhotonNetwork.connected)
        {
            SceneManager.LoadScene("LoadingScreen");
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            Connect();
        }
    }

    private IEnumerator BeforeRaceCountdown()
    {
        yield return new WaitForSeconds(3);

        // Messages stay paused until Level1 has fully loaded, so buffered spawn and start RPCs run
        // only against the new scene.
        PhotonNetwork.isMessageQueueRunning = false;

        // Keep a reference to the loading scene
        var loadingScene = SceneManager.GetActiveScene();
        var loadOperation = SceneManager.LoadSceneAsync("Level1");
        loadOperation.allowSceneActivation = true;

        while (!loadOperation.isDone)
        {
            yield return null;
        }

        PhotonNetwork.isMessageQueueRunning = true;
        GameController.Instance.FinishedCountdown();
    }

    #region PUN Callbacks

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room.");
        // A player who joins a room that is then full starts the same countdown as the others
        if (PhotonNetwork.room.PlayerCount == maxPlayersPerRoom)
        {
            StartCoroutine("BeforeRaceCountdown");
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Currently limited to only 2 players per level
        // The race countdown starts once the room is full
        if (PhotonNetwork.room.PlayerCount == maxPlayersPerRoom)
        {
            StartCoroutine("BeforeRaceCountdown");
        }
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("Joining a random room failed: " + codeAndMsg[0]);
        // A failed random or named join falls back to a new room with a generated name; a failed
        // create is only logged.
        CreateNewRoom();
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Joining an existing room failed: " + codeAndMsg[0]);
        CreateNewRoom();
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Creating a room failed: " + codeAndMsg[0]);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Any opponent leaving sends this client out of the room and back to the lobby, even
        // mid-race.
        SceneManager.LoadScene("Lobby");
        PhotonNetwork.LeaveRoom();
    }

    public override void OnJoinedLobby()
    {
        Debug.Log("Inside a Lobby");
    }

    public override void OnLeftLobby()
    {
        Debug.Log("Left the Lobby");
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("Cannot connect to Photon" + cause);
    }

    #endregion
}
