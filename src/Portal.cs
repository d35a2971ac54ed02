/*
 * When an object tagged Player enters this trigger, it loads the area named by AreaName, first
 * marking the network disconnect as chosen if a multiplayer character exists.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class Portal : MonoBehaviour
{
    public string AreaName;

    void Start()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (PlayerController.Instance.MultiplayerCharacter != null)
            {
                FindObjectOfType<CG_NetworkManager_Photon>().DisconnectByChoice = true;
            }

            AreaManager.Instance.LoadNewArea(AreaName);
        }
    }
}
