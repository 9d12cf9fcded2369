/*
 * Drives the lobby screen: restores the saved player name, starts the Photon connection and hands
 * the room buttons to NetworkManager. Each button handler reads the room name field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Lobby : MonoBehaviour
{
    public InputField playerNameInput;
    public InputField roomNameInput;

    private void Start()
    {
        FillExistingPlayerName();
        NetworkManager.Instance.Connect();
    }

    public void SaveName()
    {
        // Stored under Name so FillExistingPlayerName restores it the next time the lobby starts.
        PlayerPrefs.SetString("Name", playerNameInput.text);
        PhotonNetwork.playerName = playerNameInput.text;
        Debug.Log("Saved name in PlayerPrefs and in PhotonNetwork");
    }

    private void FillExistingPlayerName()
    {
        // With no input field or no saved name, the Photon player name is left unchanged.
        if (playerNameInput != null && PlayerPrefs.HasKey("Name"))
        {
            playerNameInput.text = PlayerPrefs.GetString("Name");
            PhotonNetwork.playerName = playerNameInput.text;
        }
    }

    public void OnPlayerNameXTap()
    {
        playerNameInput.text = string.Empty;
    }

    public void OnRoomNameXTap()
    {
        roomNameInput.text = string.Empty;
    }

    public void OnCreateRoomTap()
    {
        // An empty room name only logs; no room is created.
        if (roomNameInput.text == string.Empty)
        {
            Debug.Log("Empty room name");
        }
        else
        {
            NetworkManager.Instance.CreateNewRoom(roomNameInput.text);
        }
    }

    public void OnJoinRoomTap()
    {
        bool roomExists = false;

        // Joins only on an exact, case-sensitive match in Photon's room list; with no match it
        // only logs.
        RoomInfo[] ri = PhotonNetwork.GetRoomList();
        for(int i = 0; i < ri.Length; ++i)
        {
            if(ri[i].Name == roomNameInput.text)
            {
                NetworkManager.Instance.JoinExistingRoom(roomNameInput.text);
                roomExists = true;
                break;
            }
        }

        if (!roomExists)
        {
            Debug.Log("Can't join room because it doesn't exist");
        }
    }

    public void OnRandomRoomTap()
    {
        NetworkManager.Instance.RandomRoom();
    }

}
