/*
 * Runs one race between two platformers over Photon, or offline against a bot. StartRace runs on
 * the master client, either straight from Start in offline or tutorial play or from
 * FinishedCountdown once the room is full, and asks every client through a buffered RPC to spawn
 * each player. SpawnPlayer then fills the platformers list and the players dictionary on each
 * client. The finish event of the assigned FinalPlatform feeds OnFinishedRace, which records
 * results in the static GameResult and starts a single countdown. That countdown closes the race,
 * updates stored wins, losses and best time, and loads the FinishLine scene.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : PunBehaviour
{
    /// <summary>
    /// Backing field for Instance; Start overwrites it with the controller of the current scene.
    /// </summary>
    private static GameController s_Instance;

    [Header("Platformer Match Information")]
    [SerializeField]
    [Tooltip("Client's platformer script")]
    public NetworkPlatformer clientPlatformer;

    [SerializeField]
    [Tooltip("Base Player Character Prefab")]
    public GameObject playerPrefab;    

    [SerializeField]
    [Tooltip("Spawnpoint List")]
    public List<Transform> spawnPoints;

    /// <summary>
    /// Filled by SpawnPlayer in spawn order; its count when a spawn is requested picks the spawn
    /// point.
    /// </summary>
    [SerializeField]
    [Tooltip("List of all platformers in match")]
    public List<NetworkPlatformer> platformers = new List<NetworkPlatformer>(2);

    /// <summary>
    /// Per-platformer race state keyed by the spawned Platformer; CurrentlyRacing stops a
    /// platformer from being recorded in GameResult more than once.
    /// </summary>
    private Dictionary<Platformer, RaceData> players = new Dictionary<Platformer, RaceData>();
    public bool isTutorial;
    /// <summary>
    /// First spawned platformer that is not the client's; stays null until such a platformer
    /// exists, and ShowIndicators needs it set.
    /// </summary>
    private NetworkPlatformer enemy;

    [Header("UI Settings")]
    [SerializeField]
    private HUDController _hud;
    [SerializeField]
    private CinemachineVirtualCamera _cinemachine;
    private Camera mainCamera;
    /// <summary>
    /// Handle of the running FinishCountdown; non-null means the end of the race is already
    /// scheduled.
    /// </summary>
    private Coroutine countdownFinished;
    /// <summary>
    /// Seconds between the first finish and the race being closed.
    /// </summary>
    [SerializeField]
    private float finishCountdown = 3f;
    /// <summary>
    /// Time.time when StartRace ran; recorded finish times are differences from it.
    /// </summary>
    private float raceStartTime;
    private List<PlayerInfo> finishOrder = new List<PlayerInfo>(4);
    private FinalPlatform _finalPlatform;  

    /// <summary>
    /// Returns the cached controller, else one found in the scene, else a new GameObject carrying a
    /// fresh controller.
    /// </summary>
    public static GameController Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }

            // The instance doesn't exist in memory/scene.
            // Find any instance present in the scene.
            s_Instance = FindObjectOfType<GameController>();

            // No instance in the scene, continue with the process.
            if (s_Instance != null)
            {
                return s_Instance;
            }

            // Instance doesn't exist anywhere, create a new one from scratch.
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
        var go = new GameObject("GameController");
        s_Instance = go.AddComponent<GameController>();
    }

    public FinalPlatform FinalPlatform
    {
        get { return _finalPlatform; }
        set
        {
            // Detaches the handler from the previous platform, so a replaced platform no longer
            // reports finishes here.
            if (_finalPlatform != null)
            {
                _finalPlatform.playerFinished.RemoveListener(OnFinishedRace);
            }
            _finalPlatform = value;
            // Unity's bool conversion is false for null and for destroyed objects, so those are
            // stored without a listener being added.
            if (value)
            {
                _finalPlatform.playerFinished.AddListener(OnFinishedRace);
            }
        }
    }

    void Start()
    {
        // A controller registered earlier has its component destroyed, so calls through Instance
        // reach only this scene's controller.
        if (s_Instance != null && s_Instance != this)
        {
            Destroy(s_Instance);
        }

        s_Instance = this;

        // Set FPS to 30 for all devices
        Application.targetFrameRate = 30;

        // Reset the results from previous match, important for play again
        GameResult.ResetResults();

        mainCamera = Camera.main;

        // For Tutorial and Offline Mode, Game Starts Immediately instead of waiting for join event to be called
        if (!PhotonNetwork.connected || isTutorial || PhotonNetwork.offlineMode)
        {
            // Forcing offline mode lets the master-client checks in StartRace pass for a lone,
            // unconnected client.
            PhotonNetwork.offlineMode = true;
            StartRace();
        }
    }

    void Update()
    {
        if (PhotonNetwork.connected && !printed)
        {
            printed = true;
        }
    }

    private bool printed;

    /// <summary>
    /// The finisher must have been spawned through SpawnPlayer, or the dictionary lookup throws.
    /// </summary>
    private void OnFinishedRace(Platformer finisher)
    {
        // Example: raceStartTime 12.0 and a finish at 47.5 record 35.5 seconds. A repeated event
        // for the same platformer finds CurrentlyRacing false and records nothing.
        if (players[finisher].CurrentlyRacing)
        {
            GameResult.PlayerFinished(players[finisher].Info, Time.time - raceStartTime);
            players[finisher].CurrentlyRacing = false;
        }

        // Only the local player's input is frozen when its own platformer finishes.
        if (finisher.gameObject == clientPlatformer.gameObject)
        {
            PlayerInput.Instance.InputEnabledPlatformer = false;
        }

        // Only the first finish starts the countdown; later finishes inside the window are
        // recorded and reuse it.
        if (countdownFinished == null)
        {
            countdownFinished = StartCoroutine(FinishCountdown());
        }
    }

    /// <summary>
    /// After finishCountdown seconds, anyone still racing is recorded with a NaN time, so every
    /// spawned platformer gets a result entry, up to GameResult's cap.
    /// </summary>
    private IEnumerator FinishCountdown()
    {
        _hud.Countdown("Race ends in", finishCountdown);
        yield return new WaitForSeconds(finishCountdown);

        foreach (var platformer in platformers)
        {
            if (players[platformer.Platformer].CurrentlyRacing)
            {
                GameResult.PlayerFinished(platformer.Platformer.playerInfo, float.NaN);
                players[platformer.Platformer].CurrentlyRacing = false;
            }
        }

        GameResult.raceEnded = true;
        var result = GameResult.Instance;
        // Index 0 means the client's player is first in finishOrder, which counts as a win; any
        // later place counts as a loss.
        if (result.playerClientIndex == 0)
        {
            GameResult.AddWin();
        }
        else
        {
            GameResult.AddLoss();
        }
        // A NaN time, meaning the client's player did not finish before the countdown ended,
        // leaves the stored best time untouched.
        if (!float.IsNaN(result.finishTimes[result.playerClientIndex]))
        {
            GameResult.BestTime = result.finishTimes[result.playerClientIndex];
        }
        SceneManager.LoadScene("FinishLine");
    }

    /// <summary>
    /// Leaving before the race has ended counts as a loss; the client then returns to the lobby.
    /// </summary>
    public override void OnLeftRoom()
    {
        if (!GameResult.raceEnded)
        {
            GameResult.OnApplicationQuit();
        }
        PhotonNetwork.JoinLobby();
    }

    public override void OnConnectedToMaster()
    {
        // Asks for a hidden room with a fixed name and at most two players; a false return is only
        // logged.
        if (!PhotonNetwork.JoinOrCreateRoom("Test", new RoomOptions() { isVisible = false, isOpen = true, MaxPlayers = 2 }, TypedLobby.Default))
        {
            Debug.LogError("Couldn't join or create room!");
        }
    }

    /// <summary>
    /// Same room request as OnConnectedToMaster, made once the lobby is reached.
    /// </summary>
    public override void OnJoinedLobby()
    {
        if (!PhotonNetwork.JoinOrCreateRoom("Test", new RoomOptions() { isVisible = false, isOpen = true, MaxPlayers = 2 }, TypedLobby.Default))
        {
            Debug.LogError("Couldn't join or create room!");
        }
    }

    /// <summary>
    /// Called by Network Manager after countdown
    /// </summary>
    public void FinishedCountdown()
    {
        Debug.Log("All players in the room");
        StartRace();
    }

    /// <summary>
    /// Called by StartRace on the master client only. One scene view ID is allocated per player, so
    /// every client gives its copy of that character the same PhotonView ID.
    /// </summary>
    private void SpawnPlayerToAll(PhotonPlayer controllingPlayer)
    {
        int playerID = PhotonNetwork.AllocateSceneViewID();
        // assign spawnpoint before adding player to the list to ensure proper placement
        int playerNumber = platformers.Count;

        // The modulo wraps the index: with 2 spawn points and 3 platformers already listed, 3 % 2
        // = 1 selects the second point.
        var spawnPoint = spawnPoints[playerNumber % spawnPoints.Count];

        // playerNumber is reused: after choosing the spawn point it becomes 0 for the master
        // client and 1 for any other player, including the offline bot.
        if (controllingPlayer.IsMasterClient)
        {
            playerNumber = 0;
        }
        else
        {
            playerNumber = 1;
        }
        // AllBuffered runs the spawn on every client and keeps it on the server for clients that
        // join the room later.
        photonView.RPC("SpawnPlayer", PhotonTargets.AllBuffered, spawnPoint.position, playerID, playerNumber, controllingPlayer);
    }

    /// <summary>
    /// Spawns playerPrefab for each client
    /// </summary>
    [PunRPC]
    private void SpawnPlayer(Vector3 position, int playerID, int playerNumber, PhotonPlayer controllingPlayer)
    {
        // Spawn the player
        GameObject player = Instantiate(playerPrefab, position, Quaternion.identity);

        // Get Player Data and type
        var npScript = player.GetComponent<NetworkPlatformer>();
        var playerRenderer = player.GetComponent<SpriteRenderer>();
        var playerView = player.GetComponent<PhotonView>();
        // Every client sets the ID chosen by the master, so network messages for this view reach
        // each copy of the character.
        playerView.viewID = playerID;

        // THIS IS THE MOST REASONABLE SOLUTION TO TIME SYNCING WE COULD FIND
        if (PhotonNetwork.isMasterClient)
        {
            // On the master client, each spawned view, including the other player's, is taken over
            // by the master.
            playerView.TransferOwnership(PhotonNetwork.player);
        }

        npScript.InitializePlatformer(controllingPlayer, playerNumber);

        // The local player's character goes to the Player layer and is wired to input, HUD and
        // camera; every other character uses the Enemy layer.
        if (controllingPlayer.Equals(PhotonNetwork.player))
        {
            player.layer = LayerMask.NameToLayer("Player");
            playerRenderer.sortingLayerName = "Player";
            // This is my player
            PlayerInput.Instance.ControlledPlatformer = npScript;
            // We are paused by default
            PlayerInput.Instance.InputEnabledPlatformer = false;
            // Set script variables
            clientPlatformer = npScript;
            _hud.platformer = npScript.Platformer;
            _hud.enabled = true;

            _cinemachine.Follow = player.transform;
            if (_hud.profile != null)
            {
                // The sprite index is playerNumber, so the master shows sprite 0 and the other
                // player sprite 1; profileSprites needs at least two entries.
                _hud.profile.sprite = ResourceHelper.Instance.profileSprites[playerNumber];
                _hud.profile.enabled = true;
            }
        }
        else
        {
            // This is my enemy's player
            player.layer = LayerMask.NameToLayer("Enemy");
            playerRenderer.sortingLayerName = "Enemy";

            // Offline mode adds a bot that is really a second instance of the client's own platformer
            object botValue = controllingPlayer.CustomProperties["Bot"];
            // A null or non-boolean value counts as not a bot, so only a player flagged with Bot
            // gets its PlatformerAI enabled.
            bool isBot = botValue is bool && (bool)botValue;
            if (isBot)
            {
                PlatformerAI platformerAI = player.GetComponent<PlatformerAI>();
                platformerAI.enabled = true;
            }
        }

        // Adding to players throws if the same Platformer is spawned twice.
        platformers.Add(npScript);
        // Fill dictionary
        players.Add(npScript.Platformer, new RaceData(npScript.Platformer.playerInfo, true));

        // Recomputed after each spawn, so enemy is set as soon as a non-client platformer exists.
        GetEnemy();
    }

    /// <summary>
    /// Fills only missing skin keys: the local player gets dodo and green, any other player mammoth
    /// and red; existing choices are kept.
    /// </summary>
    public void SetDefaultSkin(PhotonPlayer player)
    {
        if (!player.CustomProperties.ContainsKey("PlayerSkin"))
        {
            player.CustomProperties["PlayerSkin"] = player.isLocal ? "dodo" : "mammoth";
        }

        if (!player.CustomProperties.ContainsKey("PlatformSkin"))
        {
            player.CustomProperties["PlatformSkin"] = player.isLocal ? "green" : "red";
        }
    }

    public void PlatformerReceivedPowerUp(Platformer receiver, PickupObject pickup)
    {
        // Only pickups by the client's own platformer start the HUD animation, launched from that
        // platformer's screen position.
        if (receiver.playerInfo.isClient)
        {
            _hud.PowerUpTransition(mainCamera.WorldToScreenPoint(receiver.transform.position), pickup.pickupRenderer.sprite);
        }
    }

    /// <summary>
    /// Only the master client spawns and starts the race; other clients receive the spawns and
    /// RaceStarted through buffered RPCs.
    /// </summary>
    private void StartRace()
    {
        // Finish times are measured from here, not from the scene start.
        raceStartTime = Time.time;
        if (PhotonNetwork.isMasterClient)
        {
            // Spawn local players
            if (PhotonNetwork.offlineMode)
            {
                PhotonNetwork.player.NickName = "Dodo";
            }

            // In offline mode the player list holds only the local player.
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                SpawnPlayerToAll(player);
            }

            if(PhotonNetwork.offlineMode)
            {
                // No actual ID, but this should be ok for a local clone
                PhotonPlayer dummyMirrorPlayer = new PhotonPlayer(false, -1, "Momo");
                // SpawnPlayer reads this Bot flag to enable PlatformerAI on the dummy's character;
                // the dummy is not the master, so it gets player number 1.
                dummyMirrorPlayer.CustomProperties.Add("Bot", true);

                SpawnPlayerToAll(dummyMirrorPlayer);
            }

            PlayerInput.Instance.InputEnabledPlatformer = true;
            // In the tutorial input is enabled, but StartRacing and RaceStarted are skipped.
            if (!isTutorial)
            {
                // Let everyone know
                foreach(var platformer in platformers)
                {
                    platformer.StartRacing();
                }
                // The master started its own platformers just above; OthersBuffered reaches every
                // other client, including ones that load later.
                photonView.RPC("RaceStarted", PhotonTargets.OthersBuffered);
            }
        }
    }

    /// <summary>
    /// Runs on non-master clients: enables local input and starts prediction on every platformer
    /// spawned there so far.
    /// </summary>
    [PunRPC]
    private void RaceStarted()
    {
        PlayerInput.Instance.InputEnabledPlatformer = true;
        foreach (NetworkPlatformer np in platformers)
        {
            np.StartPrediction();
        }
    }

    private void GetEnemy()
    {
        foreach (NetworkPlatformer np in platformers)
        {
            if (np != clientPlatformer)
            {
                enemy = np;
                break;
            }
        }
    }

    /// <summary>
    /// Uses viewport x, where values above 1 lie right of the screen and below 0 left of it. Index
    /// 0 images are used on the master and index 1 on other clients. All four images are turned off
    /// only when the enemy is back in view.
    /// </summary>
    public void ShowIndicators()
    {
        Vector3 enemyScreenPos = Camera.main.WorldToViewportPoint(enemy.Platformer.transform.position);
        if (enemyScreenPos.x > 1)
        {
            if (PhotonNetwork.isMasterClient)
            {
                ResourceHelper.Instance.rightIndicatorImages[0].enabled = true;
                Debug.Log("Showing right indicator for master");
            }
            else
            {
                ResourceHelper.Instance.rightIndicatorImages[1].enabled = true;
                Debug.Log("Showing right indicator for client");
            }
        }
        else if (enemyScreenPos.x < 0)
        {
            if (PhotonNetwork.isMasterClient)
            {
                ResourceHelper.Instance.leftIndicatorImages[0].enabled = true;
                Debug.Log("Showing left indicator for master");
            }
            else
            {
                ResourceHelper.Instance.leftIndicatorImages[1].enabled = true;
                Debug.Log("Showing left indicator for client");
            }

        }
        else
        {
            ResourceHelper.Instance.rightIndicatorImages[0].enabled = false;
            ResourceHelper.Instance.rightIndicatorImages[1].enabled = false;
            ResourceHelper.Instance.leftIndicatorImages[0].enabled = false;
            ResourceHelper.Instance.leftIndicatorImages[1].enabled = false;
        }
    }
}
