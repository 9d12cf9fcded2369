/*
 * Runs the tutorial as a chain of steps. A coroutine waits for two platformers, then treats
 * PlayerNumber 0 as the player and the other as the enemy. It turns off the enemy's AI, freezes
 * both, and places the enemy's platform. After that, trigger callbacks freeze the player and show
 * a popup, and button callbacks hide the popup and call StartRacing to resume. prevLocation holds
 * the checkpoint that TryAgain returns the player to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour
{
    private GameController gameController;
    private NetworkPlatformer player;
    private NetworkPlatformer enemy;
    public GameObject welcomePopup;
    public GameObject beforeJumpPopup;
    public GameObject afterJumpPopup;
    public GameObject tryAgainPopup;
    public GameObject afterCreationPopup;
    public GameObject afterDestructionPopup;
    public GameObject swimPopup;
    public GameObject afterSwimPopup;
    public GameObject powerupPopup;
    public GameObject afterPowerupPopup;
    public GameObject finalPopup;
    public SpriteRenderer dodoArrowAnim;
    public SpriteRenderer powerupArrowAnim;
    public SpriteRenderer tapJumpAnim;
    public SpriteRenderer tapCreateAnim;
    public SpriteRenderer swipeDownAnim;
    public Transform enemyPlatform;
    public Transform prePickup;
    /// <summary>
    /// Retry point, saved when several steps resume and replaced by prePickup's position on a
    /// pickup failure.
    /// </summary>
    Vector3 prevLocation;

    public RectTransform dodoArrowPos;
    public RectTransform tapCreatePos;
    /// <summary>
    /// These flags make each step's popup appear only the first time its trigger is reached.
    /// </summary>
    bool beforeJump = false;
    bool didJump = false;
    bool didCreate = false;
    bool didSwim = false;
    bool afterSwim = false;
    bool didPickup = false;
    bool enoughPlayers = false;

    public Camera playerCamera;
    public Canvas scaledCanvas;
    float scaleFactor;

    // Start is called before the first frame update
    void Start()
    {
        gameController = GameController.Instance;
        gameController.isTutorial = true;
        scaleFactor = scaledCanvas.scaleFactor;
        StartCoroutine(StartTutorial());
    }

    IEnumerator StartTutorial()
    {
        // Checks once per frame until the count is exactly 2.
        while (!enoughPlayers)
        {
            if (gameController.platformers.Count == 2)
            {
                enoughPlayers = true;
            }
            yield return new WaitForEndOfFrame();
        }

        // Any platformer whose PlayerNumber is not 0 becomes the enemy.
        foreach (NetworkPlatformer platformer in gameController.platformers)
        {
            if (platformer.PlayerNumber == 0)
            {
                player = platformer;
            }
            else
            {
                enemy = platformer;
            }
        }

        // Disabling the AI and cancelling its pending Invoke calls keeps scheduled AI actions from
        // firing during the tutorial.
        PlatformerAI ai = enemy.GetComponent<PlatformerAI>();
        ai.enabled = false;
        ai.CancelInvoke();

        player.Freeze();
        enemy.Freeze();

        // Creates the enemy's platform at the marker, then makes the enemy's body non-kinematic so
        // physics moves it again.
        enemy.SendCreatePlatform(enemyPlatform.position, true);
        enemy.Rigidbody.isKinematic = false;

        dodoArrowAnim.enabled = true;
    }

    /// <summary>
    /// Shared resume step. Later steps hide their own popup first and then call this.
    /// </summary>
    public void StartRacing()
    {
        welcomePopup.SetActive(false);
        dodoArrowAnim.enabled = false;
        player.StartRacing();
    }

    public void OnBeforeJump()
    {
        if (!beforeJump)
        {
            player.Freeze();
            beforeJumpPopup.SetActive(true);
            tapJumpAnim.enabled = true;
        }
        beforeJump = true;
    }

    public void StartingJump()
    {
        beforeJumpPopup.SetActive(false);
        tapJumpAnim.enabled = false;
        StartRacing();
        // The player's position when the jump step resumes becomes the retry point.
        prevLocation = player.Physics.body.position;
    }

    public void OnAfterJump()
    {
        if (!didJump)
        {
            player.Freeze();
            afterJumpPopup.SetActive(true);
            tapCreateAnim.enabled = true;
        }
        didJump = true;
    }

    public void StartingCreation()
    {
        afterJumpPopup.SetActive(false);
        tapCreateAnim.enabled = false;
        StartRacing();
        prevLocation = player.Physics.body.position;
    }

    public void OnJumpFailure()
    {
        // Once a platform has been created, entering the jump-failure trigger no longer stops the
        // player.
        if (!didCreate)
        {
            player.Freeze();
            tryAgainPopup.SetActive(true);
        }
    }

    public void OnCreateFailure()
    {
        player.Freeze();
        tryAgainPopup.SetActive(true);
    }

    public void TryAgain()
    {
        tryAgainPopup.SetActive(false);
        // Puts the body back at the last checkpoint before resuming.
        player.Physics.body.position = prevLocation;
        StartRacing();
    }

    public void OnAfterCreation()
    {
        if (!didCreate)
        {
            player.Freeze();
            afterCreationPopup.SetActive(true);
            swipeDownAnim.enabled = true;
        }
        didCreate = true;
    }

    public void StartingDestruction()
    {
        afterCreationPopup.SetActive(false);
        swipeDownAnim.enabled = false;
    }

    public void OnAfterDestruction()
    {
        // Reuses StartingDestruction to hide the creation popup and the swipe hint before the next
        // popup appears.
        StartingDestruction();
        player.Freeze();
        afterDestructionPopup.SetActive(true);
    }

    public void StartingSwim()
    {
        prevLocation = player.Physics.body.position;
        afterDestructionPopup.SetActive(false);
        StartRacing();
    }

    public void OnSwim()
    {
        if (!didSwim)
        {
            player.Freeze();
            swimPopup.SetActive(true);
        }
        didSwim = true;
    }

    public void OnBeginSwim()
    {
        swimPopup.SetActive(false);
        StartRacing();
    }

    public void OnSwimFailure()
    {
        player.Freeze();
        tryAgainPopup.SetActive(true);
    }

    public void OnAfterSwim()
    {
        // Reaching this point without having swum counts as a swim failure, and shows the retry
        // popup instead.
        if (!didSwim)
        {
            OnSwimFailure();
            return;
        }
        if (!afterSwim)
        {
            player.Freeze();
            afterSwimPopup.SetActive(true);
            // Saves a checkpoint here; a later pickup failure replaces it with prePickup's
            // position.
            prevLocation = player.Physics.body.position;
        }
        afterSwim = true;
    }

    public void BeforePowerup()
    {
        afterSwimPopup.SetActive(false);
        StartRacing();
    }

    public void OnPickupFailure()
    {
        // Once the powerup has been picked up, pickup-failure triggers are ignored.
        if (!didPickup)
        {
            prevLocation = prePickup.position;
            player.Freeze();
            tryAgainPopup.SetActive(true);
        }
    }

    public void OnPickedPowerup()
    {
        didPickup = true;
        player.Freeze();
        powerupPopup.SetActive(true);
        powerupArrowAnim.enabled = true;
    }

    public void OnBeforeActivate()
    {
        powerupArrowAnim.enabled = false;
        powerupPopup.SetActive(false);
    }

    public void OnStartedPowerup()
    {
        // Hides the powerup popup and arrow through OnBeforeActivate, then resumes.
        OnBeforeActivate();
        StartRacing();
    }

    public void OnAfterPowerup()
    {
        player.Freeze();
        afterPowerupPopup.SetActive(true);
    }

    public void FinalPopup()
    {
        afterPowerupPopup.SetActive(false);
        finalPopup.SetActive(true);
    }

    public void SkipTutorial()
    {
        // Goes straight to StartMenu, without the FirstLoading scene.
        SceneManager.LoadScene("StartMenu");
    }
}
