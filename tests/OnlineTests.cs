/*
 * Exercises the lobby and room flow against PhotonNetwork: each fact builds a Lobby through
 * OpenLobby, drives its tap handlers, and asserts the resulting room, master-client flag, active
 * scene and PlayerPrefs. The stored name is read and the connection made by the end of OpenLobby,
 * so every fact goes through it before tapping. Later facts register Level1 and make remote
 * players join or leave, moving a full room through the countdown into the race and back to the
 * Lobby scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : EngineTest
{
    /// <summary>
    /// Fills the Lobby's two input fields in the Make callback, then steps one frame so the name
    /// restore and the connection have already happened when the caller asserts.
    /// </summary>
    static Lobby OpenLobby()
    {
        Lobby lobby = Builder.Make<Lobby>("Lobby", l =>
        {
            l.playerNameInput = new GameObject("PlayerName").AddComponent<InputField>();
            l.roomNameInput = new GameObject("RoomName").AddComponent<InputField>();
        });
        Engine.Step(Frame);
        return lobby;
    }

    [Fact]
    public void TheLobbyRestoresAndSavesTheNameAndConnects()
    {
        // The name is stored before the lobby opens, so the assertions below show the lobby copies
        // it from PlayerPrefs into both the input field and PhotonNetwork.playerName.
        PlayerPrefs.SetString("Name", "Ann");
        Lobby lobby = OpenLobby();
        Assert.Equal("Ann", lobby.playerNameInput.text);
        Assert.Equal("Ann", PhotonNetwork.playerName);
        Assert.True(PhotonNetwork.connected);

        lobby.playerNameInput.text = "Bob";
        lobby.SaveName();
        Assert.Equal("Bob", PlayerPrefs.GetString("Name"));
        Assert.Equal("Bob", PhotonNetwork.playerName);

        // The room field gets text first so that the empty concatenation below proves both X taps
        // cleared their own field.
        lobby.roomNameInput.text = "Room";
        lobby.OnPlayerNameXTap();
        lobby.OnRoomNameXTap();
        Assert.Equal("", lobby.playerNameInput.text + lobby.roomNameInput.text);
    }

    [Fact]
    public void ARoomIsCreatedOnlyWithANameAndRandomFallsBackToANewRoom()
    {
        Lobby lobby = OpenLobby();
        // With the room field still empty, the create tap is refused and no room exists.
        lobby.OnCreateRoomTap();
        Assert.Null(PhotonNetwork.room);

        lobby.roomNameInput.text = "Mine";
        lobby.OnCreateRoomTap();
        // One frame after a successful create, LoadingScreen is active and this client is master
        // of the room named Mine.
        Engine.Step(Frame);
        Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
        Assert.Equal("Mine", PhotonNetwork.room.Name);
        Assert.True(PhotonNetwork.isMasterClient);

        // After Reset no room is listed, so the random join has nothing to join and falls back to
        // creating one, leaving a single listed room mastered by this client.
        Engine.Reset();
        OpenLobby().OnRandomRoomTap();
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Single(PhotonNetwork.GetRoomList());
    }

    [Fact]
    public void JoinsOnlyAListedRoomAndFallsBackToANewRoomWhenTheJoinFails()
    {
        // A name that isn't listed (Elsewhere) does nothing, while joining the listed room Full
        // fails and the lobby creates a differently named room of its own instead.
        PhotonNetwork.OpenRemoteRoom("Full", 1);
        Lobby lobby = OpenLobby();
        lobby.roomNameInput.text = "Elsewhere";
        lobby.OnJoinRoomTap();
        Assert.Null(PhotonNetwork.room);

        lobby.roomNameInput.text = "Full";
        lobby.OnJoinRoomTap();
        Assert.NotEqual("Full", PhotonNetwork.room.Name);
        Assert.True(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void AFullRoomCountsDownToTheRaceAndALeavingOpponentEndsIt()
    {
        Level1.Register();
        Lobby lobby = OpenLobby();
        lobby.roomNameInput.text = "Race";
        lobby.OnCreateRoomTap();
        PhotonPlayer guest = PhotonNetwork.RemotePlayerJoins("Guest");
        // 2.9 seconds after the guest joins, the scene is still LoadingScreen, and 0.2 seconds
        // later Level1 is active, so the countdown ends between 2.9 and 3.1 seconds.
        Run(2.9f);
        Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
        Run(0.2f);

        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.Equal(2, GameController.Instance.platformers.Count);
        // Racer 0 is the local client; racer 1 is bound to the guest's PhotonPlayer with its
        // PlatformerAI off, so the bot doesn't drive the remote racer.
        Assert.True(Racer(0).Platformer.playerInfo.isClient);
        Assert.Equal(guest, Racer(1).Platformer.playerInfo.photonPlayer);
        Assert.False(Racer(1).GetComponent<PlatformerAI>().enabled);
        Assert.True(Racer(0).Physics.enabled && Racer(1).Physics.enabled);

        // An opponent leaving mid race returns to Lobby with the room left and unlisted, and
        // records no loss, unlike leaving the room oneself in the fact further down.
        PhotonNetwork.RemotePlayerLeaves(guest);
        Engine.Step(Frame);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        Assert.Null(PhotonNetwork.room);
        Assert.Empty(PhotonNetwork.GetRoomList());
        Assert.False(PlayerPrefs.HasKey("Losses"));
    }

    [Fact]
    public void JoiningARoomThatIsThenFullCountsDownToTheRace()
    {
        Level1.Register();
        // Unlike the room opened with 1 above, this one accepts the join and then counts as full,
        // so the countdown also runs on a client that isn't master.
        PhotonNetwork.OpenRemoteRoom("Race", 2);
        Lobby lobby = OpenLobby();
        lobby.roomNameInput.text = "Race";
        lobby.OnJoinRoomTap();
        Run(3.1f);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void AnOnlineRaceIsTimedFromItsStartNotFromTheSceneLoad()
    {
        // Connecting, creating a two-player room and adding the guest before LoadLevel1 make the
        // race online. Two seconds pass before FinishedCountdown, yet the finish time stays within
        // 0 to 2, so it is measured from FinishedCountdown.
        PhotonNetwork.ConnectUsingSettings("1.0");
        PhotonNetwork.CreateRoom("Race", new RoomOptions { MaxPlayers = 2 }, TypedLobby.Default);
        PhotonNetwork.RemotePlayerJoins("Guest");
        GameController game = LoadLevel1();
        Run(2f);
        game.FinishedCountdown();
        Place(Racer(0), 56f, 3f);
        Run(5f);
        Assert.InRange(GameResult.Instance.finishTimes[0], 0f, 2f);
    }

    [Fact]
    public void LeavingTheRoomBeforeTheRaceEndedCountsALossAndRejoinsTheHiddenRoom()
    {
        GameController game = LoadLevel1();
        // Leaving before raceEnded adds one loss and puts the client in an unlisted room named
        // Test; once raceEnded is set, a second leave keeps Losses at 1.
        game.OnLeftRoom();
        Assert.Equal(1, PlayerPrefs.GetInt("Losses"));
        Assert.Equal("Test", PhotonNetwork.room.Name);
        Assert.Empty(PhotonNetwork.GetRoomList());

        GameResult.raceEnded = true;
        game.OnLeftRoom();
        Assert.Equal(1, PlayerPrefs.GetInt("Losses"));
    }

    [Fact]
    public void TheLoadLevelRpcLoadsTheScene()
    {
        // The PhotonView is added in the Make callback so photonView exists for the RPC; in
        // offline mode the All-targeted call reaches this manager, loads Statistics after one
        // frame and leaves the message queue running.
        NetworkManager manager = Builder.Make<NetworkManager>("Network Manager", m => m.gameObject.AddComponent<PhotonView>());
        PhotonNetwork.offlineMode = true;
        manager.photonView.RPC("LoadLevel", PhotonTargets.All, "Statistics");
        Engine.Step(Frame);
        Assert.Equal("Statistics", SceneManager.GetActiveScene().name);
        Assert.True(PhotonNetwork.isMessageQueueRunning);
    }
}
