/*
 * At Start, fills three TextMeshPro labels from saved PlayerPrefs values, appending to the label
 * text already set. A missing key appends a dash. Wins and losses append the stored integer, and
 * the best time appends minutes, seconds and hundredths.
 */
using UnityEngine;
using TMPro;

public class Statistics : MonoBehaviour
{
    public TextMeshProUGUI winsText;
    public TextMeshProUGUI lossesText;
    public TextMeshProUGUI bestTimeText;
    /// <summary>
    /// Two-digit minutes, seconds and hundredths, shown as mm:ss.hh.
    /// </summary>
    private string timeFormat = "{0:00}:{1:00}.{2:00}";

    // Start is called before the first frame update
    void Start()
    {
        GetWins();
        GetLosses();
        GetBestTime();
    }

    private void GetWins()
    {
        if (!PlayerPrefs.HasKey("Wins"))
        {
            // Text is appended, so the label's existing text becomes the prefix.
            winsText.text += " –";
        }
        else
        {
            int numberOfWins = PlayerPrefs.GetInt("Wins");
            winsText.text += numberOfWins;
        }
    }

    private void GetLosses()
    {
        if (!PlayerPrefs.HasKey("Losses"))
        {
            lossesText.text += " –";
        }
        else
        {
            int numberOfLosses = PlayerPrefs.GetInt("Losses");
            lossesText.text += numberOfLosses;
        }
    }

    private void GetBestTime()
    {
        if (!PlayerPrefs.HasKey("BestTime"))
        {
            bestTimeText.text += " –";
        }
        else
        {
            float time = PlayerPrefs.GetFloat("BestTime");
            // Rounded to hundredths first, so that .995 carries into the seconds.
            time = Mathf.RoundToInt(time * 100) / 100f;
            int mins = Mathf.FloorToInt(time / 60);
            int secs = Mathf.FloorToInt(time % 60);
            // Worked example: a saved 125.678 rounds to 125.68, which gives 2 minutes, 5 seconds
            // and 68 hundredths, shown as 02:05.68.
            int hundredths = Mathf.RoundToInt((time - (int)time) * 100);
            bestTimeText.text += string.Format(timeFormat, mins, secs, hundredths);
        }


    }
}
