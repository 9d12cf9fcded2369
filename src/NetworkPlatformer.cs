/*
 * Links one player character to Photon networking. InitializePlatformer must run first: it wires
 * the Platformer, physics, animator, catch-up and rigidbody, gives the Platformer its own
 * PlayerInfo, starts everything frozen, and picks collision and sprite layers by whether the
 * PlayerInfo is the client's. StartRacing unfreezes the simulation only on the master client,
 * which also streams velocity through transformView. Platform create and destroy requests go to
 * the master client by RPC. There they are checked, then either broadcast to all clients through
 * the server or refused back to the sender. Power-up RPCs turn a duration into an expiry time
 * using the message timestamp.
 */
using UnityEngine;
using UnityEngine.Animations;

[RequireComponent(typeof(Platformer))]
[RequireComponent(typeof(PlatformerPhysics))]
public class NetworkPlatformer : Photon.MonoBehaviour
{
    PhotonPlayer _player;
    int _playerNumber;

    public PlatformerPhysics Physics { get { return _physics; } }
    public int PlayerNumber { get { return _playerNumber; } }
    public Platformer Platformer { get { return _platformer; } }
    public Rigidbody2D Rigidbody { get { return _body; } }

    public PhotonTransformView transformView;

    public bool hasPopsicle;
    public bool hasFish;
    public bool isFrozen;

    Platformer _platformer;
    PlatformerPhysics _physics;
    Animator _animator;
    MechanicCatchUp _catchUp;
    Rigidbody2D _body;
    PlatformerSounds _sounds = new PlatformerSounds();
    public PlatformerSounds Sounds { get => _sounds; }

    /// <summary>
    /// playerNumber also picks the default animator controller, so it must be a valid index into
    /// ResourceHelper.Instance.animatorControllers.
    /// </summary>
    public void InitializePlatformer(PhotonPlayer controllingPlayer, int playerNumber)
    {
        _playerNumber = playerNumber;
        _player = controllingPlayer;

        _platformer = GetComponent<Platformer>();
        _platformer.networkPlatformer = this;
        PlayerInfo newPlayerInfo;
        // With no PlayerInfo assigned, the "Player/ClientInfo" resource is loaded. Either way a
        // clone is used, so setting photonPlayer leaves the source asset untouched.
        if (_platformer.playerInfo == null)
        {
            newPlayerInfo = Instantiate(Resources.Load<PlayerInfo>("Player/ClientInfo"));
        }
        else
        {
            newPlayerInfo = Instantiate(_platformer.playerInfo);
        }

        newPlayerInfo.photonPlayer = controllingPlayer;
        _platformer.playerInfo = newPlayerInfo;

        _animator = GetComponent<Animator>();
        _physics = GetComponent<PlatformerPhysics>();
        _physics.animator = _animator;
        _physics.player = this;
        _catchUp = GetComponent<MechanicCatchUp>();

        _body = GetComponent<Rigidbody2D>();
        // The body starts frozen, disabled, kinematic and at rest, matching Freeze but without the
        // animator changes; StartRacing reverses this on the master client.
        _physics.Frozen = true;
        _physics.enabled = false;
        _platformer.enabled = false;
        _body.isKinematic = true;


        _catchUp.enabled = false;

        _body.velocity = Vector2.zero;

        // The local player collides with built platforms and its own platforms, and spawns
        // platforms on PlayerPlatform. It may destroy only EnemyPlatform platforms; the other
        // branch mirrors these layers.
        if (_platformer.playerInfo.isClient)
        {
            Physics.setContactFilter(LayerMask.GetMask("BuiltPlatform", "PlayerPlatform"));
            Platformer.platformOverrideLayer = LayerMask.NameToLayer("PlayerPlatform");
            Platformer.platformOverrideLayerMask = LayerMask.GetMask("Player");
            Platformer._destroyPlatformLM = LayerMask.GetMask("EnemyPlatform");
            Platformer.platformSpriteOverrideLayerName = "Player";
        }
        else
        {
            Physics.setContactFilter(LayerMask.GetMask("BuiltPlatform", "EnemyPlatform"));
            Platformer.platformOverrideLayer = LayerMask.NameToLayer("EnemyPlatform");
            Platformer.platformOverrideLayerMask = LayerMask.GetMask("Enemy");
            Platformer.platformSpriteOverrideLayerName = "Enemy";
            Platformer._destroyPlatformLM = LayerMask.GetMask("PlayerPlatform");

            //Give enemies a speed boost
            _catchUp.speedBonus *= 1.1f;
        }

        // This per-number controller is the fallback; UpdateResources replaces it when the
        // player's skin name is found.
        _animator.runtimeAnimatorController = ResourceHelper.Instance.animatorControllers[playerNumber];

        //Update resources to reflect player's selected skins & platforms
        UpdateResources(controllingPlayer);
        Sounds.updatePrefix(controllingPlayer);
    }

    /// <summary>
    /// Relies on InitializePlatformer having run already, since _animator and _platformer are
    /// assigned only there.
    /// </summary>
    public void Start()
    {
        CachedSMB<Platformer>.InitializeAnimator(_animator, _platformer);
    }

    void UpdateResources(PhotonPlayer player)
    {
        GameController.Instance.SetDefaultSkin(player);

        //Update Platformer Skin
        PlayerSkin playerSkin;
        // A skin name missing from playerSkins keeps the controller picked by player number; the
        // same holds for platform skins below.
        if (ResourceHelper.Instance.playerSkins.TryGetValue(player.CustomProperties["PlayerSkin"].ToString(), out playerSkin))
        {
            Platformer.playerInfo.playerSkin = playerSkin;

            _animator.runtimeAnimatorController = playerSkin.controller;
        }

        //Update Platform Skin
        PlatformSkin platformSkin;
        if (ResourceHelper.Instance.platformSkins.TryGetValue(player.CustomProperties["PlatformSkin"].ToString(), out platformSkin))
        {
            _platformer.platformVariations = platformSkin.platformVariations;
        }
    }

    public void StartRacing()
    {
        // Layer 1 holds the frozen pose: weight 0 here hides it on every client, and Freeze sets
        // it back to 1.
        _animator.SetLayerWeight(1, 0);
        // The layer weight above changes on every client, but non-master clients return here and
        // stay frozen and kinematic.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        _physics.Frozen = false;
        _catchUp.enabled = true;
        _body.isKinematic = false;
        _physics.enabled = true;
        _platformer.enabled = true;
    }

    public void Freeze()
    {
        _physics.Frozen = true;
        _physics.enabled = false;
        _platformer.enabled = false;
        _body.isKinematic = true;

        _catchUp.enabled = false;

        _body.velocity = Vector2.zero;
        _animator.SetFloat("HorizontalSpeed", 0);

        // Layer 1 shows the frozen pose; StartRacing sets its weight back to 0.
        _animator.SetLayerWeight(1, 1);
    }

    private void Update()
    {
        if (transformView != null && PhotonNetwork.isMasterClient)
        {
            // Each frame the master client feeds the rigidbody's velocity, with zero turn speed,
            // to the transform view.
            transformView.SetSynchronizedValues(new Vector3(_body.velocity.x, _body.velocity.y, 0), 0);
        }
    }

    public void StartPrediction()
    {
        _animator.ResetTrigger("Idle");
    }

    public void SendCreatePlatform(Vector3 createPosition, bool forced = false)
    {
        // Requests below y = -2.4 are dropped locally without any RPC.
        if (createPosition.y < -2.4f)
        {
            return;
        }

        // The ID is chosen by the requester and sent along, so the later DoCreatePlatform or
        // RejectCreatePlatform names the same key in SpawnedPlatforms.
        int platformID = _platformer.GetUnusedPlatformKey();
        photonView.RPC("TryCreatePlatform", PhotonTargets.MasterClient, createPosition, platformID, forced);
    }

    public void SendDestroyPlatform(Vector3 startPosition, Vector3 endPosition)
    {
        photonView.RPC("TryDestroyPlatform", PhotonTargets.MasterClient, startPosition, endPosition);
    }

    [PunRPC]
    public void TryCreatePlatform(Vector3 createPosition, int platformID, bool forced, PhotonMessageInfo info)
    {
        // Runs on the master client. On success every client is told to create the platform with
        // the sender's timestamp, so all of them share one send time.
        if (_platformer.CanCreatePlatform(createPosition, false, forced))
        {
            photonView.RPC("DoCreatePlatform", PhotonTargets.AllViaServer, createPosition, info.timestamp, platformID);
        } else
        {
            photonView.RPC("RejectCreatePlatform", info.sender, platformID);
        }
    }

    [PunRPC]
    public void TryDestroyPlatform(Vector3 startPosition, Vector3 endPosition, PhotonMessageInfo info)
    {
        PlatformBehavior platformToDestroy;
        if (_platformer.CanDestroyPlatform(startPosition, endPosition, false, out platformToDestroy))
        {
            // The destroy RPC is sent through the platform owner's photonView, because
            // DoDestroyPlatform looks the ID up in that owner's SpawnedPlatforms.
            // lastDestructionTime is then recorded on the requester.
            platformToDestroy.networkedOwner.photonView.RPC("DoDestroyPlatform", PhotonTargets.AllViaServer, info.timestamp, platformToDestroy.platformID);
            _platformer.lastDestructionTime = info.timestamp;
        } else
        {

        }
        
    }

    [PunRPC]
    public void DoJump()
    {
        _platformer.Physics.DoJump();
    }

    //Create a platform on the network
    [PunRPC]
    public void DoCreatePlatform(Vector3 createPosition, double timeSent, int platformID)
    {
        _platformer.DoCreatePlatform(createPosition, timeSent, platformID, false);
    }

    //Destroy a platform on the network
    [PunRPC]
    public void DoDestroyPlatform(double timeSent, int platformID)
    {
        PlatformBehavior platformToDestroy;

        // An unknown ID leaves platformToDestroy null, and the check below skips it.
        _platformer.SpawnedPlatforms.TryGetValue(platformID, out platformToDestroy);

        if (platformToDestroy)
        {
            platformToDestroy.Despawn(true);
        }
    }

    [PunRPC]
    public void RejectCreatePlatform(int platformID)
    {
        PlatformBehavior platformToDestroy;

        // CancelSpawn acts only on a platform that has already spawned.
        if (_platformer.SpawnedPlatforms.TryGetValue(platformID, out platformToDestroy))
        {
            platformToDestroy.CancelSpawn();
        }
    }

    [PunRPC]
    public void GotSnowflaked(double duration, PhotonMessageInfo info)
    {
        // Expiry is the send time plus duration, for example 100.0 + 5 = 105.0, measured on the
        // network clock.
        _platformer.snowFlakeExpires = info.timestamp + duration;
    }

    [PunRPC]
    public void GotIcicle(double duration, PhotonMessageInfo info)
    {
        _platformer.icicleExpires = info.timestamp + duration;
    }

    [PunRPC]
    public void ReceivedPopsicle(double duration, PhotonMessageInfo info)
    {
        _platformer.popsicleExpires = info.timestamp + duration;
    }

    [PunRPC]
    public void ReceivedFish(double duration, PhotonMessageInfo info)
    {
        _platformer.popsicleExpires = info.timestamp + duration;
    }
}
