using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD of the local racer: its profile picture, the off-screen enemy indicators, the
/// countdown text and the flight of a picked-up power-up into the slot. Enabled once the local
/// racer has spawned.
/// </summary>
public class HUDController : MonoBehaviour
{
    public Platformer platformer;
    public Image profile;
    public TextMeshProUGUI countdownText;
    [Tooltip("Image that carries a picked-up power-up to the slot")]
    public Image powerUpImage;
    public Transform powerUpSlot;

    private void Update()
    {
        GameController.Instance.ShowIndicators();
    }

    /// <summary>
    /// Shows "label N" once a second, from seconds down to zero.
    /// </summary>
    public void Countdown(string label, float seconds)
    {
        StartCoroutine(DoCountdown(label, (int)seconds));
    }

    private IEnumerator DoCountdown(string label, int seconds)
    {
        for (int i = seconds; i >= 0; i--)
        {
            countdownText.text = label + " " + i;
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Shows the sprite at the screen point and takes it to the slot in one second.
    /// </summary>
    public void PowerUpTransition(Vector2 screenPoint, Sprite sprite)
    {
        StartCoroutine(DoPowerUpTransition(screenPoint, sprite));
    }

    private IEnumerator DoPowerUpTransition(Vector2 screenPoint, Sprite sprite)
    {
        powerUpImage.sprite = sprite;
        powerUpImage.enabled = true;
        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            powerUpImage.transform.position = Vector3.Lerp(screenPoint, powerUpSlot.position, t);
            yield return null;
        }
        powerUpImage.transform.position = powerUpSlot.position;
    }
}
