using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

/// <summary>
/// Connects, joins or creates the room and spawns the avatar prefab there. A disconnect that is not
/// by choice connects again.
/// </summary>
public class CG_NetworkManager_Photon : MonoBehaviour
{
    public bool DisconnectByChoice;

    public string GameVersion = "1";
    public string RoomName = "Waterpark";
    public string AvatarPrefab = "PhotonPlayer";

    void Start()
    {
        PhotonNetwork.ConnectUsingSettings(GameVersion);
    }

    void OnConnectedToMaster()
    {
        PhotonNetwork.JoinOrCreateRoom(RoomName);
    }

    void OnJoinedRoom()
    {
        PhotonNetwork.Instantiate(AvatarPrefab, PlayerController.Instance.transform.position, Quaternion.identity, 0);
    }

    void OnDisconnected(DisconnectCause Cause)
    {
        if (DisconnectByChoice == false)
        {
            PhotonNetwork.ConnectUsingSettings(GameVersion);
        }
    }
}
