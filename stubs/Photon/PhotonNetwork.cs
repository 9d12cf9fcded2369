// Stand-in for Photon PUN classic's PhotonNetwork. No game server can be had, so the rooms live in a
// list in this process. ConnectUsingSettings connects at once (OnConnectedToMaster, then
// OnJoinedLobby when autoJoinLobby is set). CreateRoom, JoinRoom, JoinRandomRoom and
// JoinOrCreateRoom follow PUN's rules and raise its callbacks on every active script. Offline mode
// makes this client the master, alone in its room. LeaveRoom leaves at once, and OnLeftRoom, the
// server's answer, comes at the end of the frame. PhotonNetwork.time is Time.time. Stand-in calls
// for the host: OpenRemoteRoom (another client's room), RemotePlayerJoins and RemotePlayerLeaves.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum DisconnectCause { DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, Exception }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public bool isVisible = true, isOpen = true;
    public byte MaxPlayers;
    public bool IsVisible { get { return isVisible; } set { isVisible = value; } }
    public bool IsOpen { get { return isOpen; } set { isOpen = value; } }
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;

    public string Name { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public bool IsOpen { get; internal set; }
    public bool IsVisible { get; internal set; }
    public int PlayerCount { get { return players.Count; } }
}

public class Room : RoomInfo { }

public static class PhotonNetwork
{
    static readonly List<Room> s_Rooms = new List<Room>();
    static bool s_Offline, s_Connected;
    static int s_ViewId, s_ActorId;

    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    public static bool isMessageQueueRunning = true;
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }

    static PhotonNetwork() { Reset(); }

    internal static void Reset()
    {
        s_Rooms.Clear();
        s_Offline = s_Connected = false;
        s_ViewId = 0;
        s_ActorId = 1;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        isMessageQueueRunning = true;
        player = new PhotonPlayer(true, 1, "");
        room = null;
    }

    public static bool offlineMode
    {
        get { return s_Offline; }
        set
        {
            s_Offline = value;
            room = value ? NewRoom("offline", new RoomOptions { MaxPlayers = 1 }, player) : null;
        }
    }

    public static bool connected { get { return s_Offline || s_Connected; } }
    public static double time { get { return Time.time; } }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static PhotonPlayer masterClient { get { return room == null ? null : room.master; } }
    public static bool isMasterClient { get { return player.Equals(masterClient); } }
    public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }

    public static int AllocateSceneViewID() { return ++s_ViewId; }

    public static RoomInfo[] GetRoomList() { return s_Rooms.Where(r => r.IsVisible).ToArray(); }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        s_Connected = true;
        Callback("OnConnectedToMaster");
        if (autoJoinLobby) JoinLobby();
        return true;
    }

    public static bool JoinLobby()
    {
        Callback("OnJoinedLobby");
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        roomName = roomName ?? Guid.NewGuid().ToString();
        if (s_Rooms.Any(r => r.Name == roomName))
        {
            Callback("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
            return true;
        }
        room = NewRoom(roomName, roomOptions, player);
        s_Rooms.Add(room);
        Callback("OnCreatedRoom");
        Callback("OnJoinedRoom");
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        Room found = s_Rooms.FirstOrDefault(r => r.Name == roomName);
        // A room with MaxPlayers 0 counts as full in this stub, unlike PUN, where 0 means no
        // player limit; JoinRandomRoom below skips such rooms the same way.
        if (found == null) Failed("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
        else if (!found.IsOpen) Failed("OnPhotonJoinRoomFailed", 32764, "Game closed");
        else if (found.PlayerCount >= found.MaxPlayers) Failed("OnPhotonJoinRoomFailed", 32765, "Game full");
        else Join(found);
        return true;
    }

    public static bool JoinRandomRoom()
    {
        Room found = s_Rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && r.PlayerCount < r.MaxPlayers);
        if (found == null) Failed("OnPhotonRandomJoinFailed", 32760, "No match found");
        else Join(found);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return s_Rooms.Any(r => r.Name == roomName) ? JoinRoom(roomName) : CreateRoom(roomName, roomOptions, typedLobby);
    }

    public static bool LeaveRoom()
    {
        room.players.Remove(player);
        if (room.PlayerCount == 0) s_Rooms.Remove(room);
        room = null;
        Engine.Answer(() => Callback("OnLeftRoom"));
        return true;
    }

    public static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, bool encrypt, params object[] parameters)
    {
        // The encrypt flag is ignored in this stub, unlike PUN, where it asks for the RPC to be
        // sent encrypted.
        view.RPC(methodName, targetPlayer, parameters);
    }

    /// <summary>Stand-in: another client opens a room, with itself as master.</summary>
    public static Room OpenRemoteRoom(string roomName, byte maxPlayers)
    {
        Room opened = NewRoom(roomName, new RoomOptions { MaxPlayers = maxPlayers }, new PhotonPlayer(false, ++s_ActorId, "Remote"));
        s_Rooms.Add(opened);
        return opened;
    }

    /// <summary>Stand-in: a remote player joins this client's room.</summary>
    public static PhotonPlayer RemotePlayerJoins(string nickName)
    {
        var joined = new PhotonPlayer(false, ++s_ActorId, nickName);
        room.players.Add(joined);
        Callback("OnPhotonPlayerConnected", joined);
        return joined;
    }

    /// <summary>Stand-in: a remote player leaves this client's room.</summary>
    public static void RemotePlayerLeaves(PhotonPlayer left)
    {
        room.players.Remove(left);
        if (left.Equals(room.master)) room.master = room.players.FirstOrDefault();
        Callback("OnPhotonPlayerDisconnected", left);
    }

    static Room NewRoom(string roomName, RoomOptions options, PhotonPlayer master)
    {
        var created = new Room { Name = roomName, MaxPlayers = options.MaxPlayers, IsOpen = options.isOpen, IsVisible = options.isVisible, master = master };
        created.players.Add(master);
        return created;
    }

    static void Join(Room joined)
    {
        joined.players.Add(player);
        room = joined;
        Callback("OnJoinedRoom");
    }

    static void Failed(string callback, short code, string message)
    {
        Callback(callback, (object)new object[] { code, message });
    }

    static void Callback(string name, params object[] args)
    {
        Engine.Broadcast(name, false, args);
    }
}
