using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;

public class AreaManager : MonoBehaviour
{
    public static AreaManager Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Leaves the room and loads the scene of that name. Portal marks the disconnect as by choice.
    /// </summary>
    public void LoadNewArea(string AreaName)
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        SceneManager.LoadScene(AreaName);
    }
}
