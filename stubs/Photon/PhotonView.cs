// Stand-in for Photon PUN classic's views, players and RPCs. This client runs an RPC at once, on
// the [PunRPC] method of that name on the view's object, when it is among the targets: All* always,
// MasterClient while it is master, Others* never, a PhotonPlayer when that player is this client. A
// trailing PhotonMessageInfo parameter gets this client as sender and PhotonNetwork.time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a missing key reads null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public readonly int ID;
    public readonly bool isLocal;
    public string NickName;
    public readonly Hashtable CustomProperties = new Hashtable();

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        NickName = name;
    }

    public bool IsMasterClient { get { return Equals(PhotonNetwork.masterClient); } }

    public override bool Equals(object other) { return other is PhotonPlayer p && p.ID == ID; }

    public override int GetHashCode() { return ID; }
}

public class PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        this.timestamp = timestamp;
        photonView = view;
    }
}

public class PhotonStream
{
    readonly bool write;
    readonly Queue<object> data;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = new Queue<object>(incomingData ?? new object[0]);
    }

    public bool isWriting { get { return write; } }
    /// <summary>
    /// In this stub SendNext and ReceiveNext ignore isWriting, unlike PUN, which logs an error and
    /// does nothing for a send on a reading stream or a read on a writing one.
    /// </summary>
    public void SendNext(object obj) { data.Enqueue(obj); }
    public object ReceiveNext() { return data.Dequeue(); }
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;

    public void TransferOwnership(PhotonPlayer newOwner) { owner = newOwner; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool here = target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient
            : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
        if (here) Execute(methodName, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (PhotonNetwork.player.Equals(targetPlayer)) Execute(methodName, parameters);
    }

    void Execute(string methodName, object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true));
            // A name with no [PunRPC] method on any script of the object is dropped silently in
            // this stub, unlike PUN, which logs an error for it.
            if (method == null) continue;
            object[] args = parameters;
            ParameterInfo[] ps = method.GetParameters();
            if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
            {
                args = parameters.Concat(new object[] { new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this) }).ToArray();
            }
            try
            {
                method.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

/// <summary>Holds the values it is given.</summary>
public class PhotonTransformView : Photon.MonoBehaviour
{
    public Vector3 speed;
    public float turnSpeed;

    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
        this.speed = speed;
        this.turnSpeed = turnSpeed;
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    /// <summary>PUN's callbacks, empty until a script overrides them.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}
