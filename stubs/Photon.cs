// Stand-in for Photon PUN as an in-process room. Views with the same view id are the copies of one
// object on each client; an RPC runs its [PunRPC] method on the targeted copies; each frame the
// owner's OnPhotonSerializeView writes a stream that the other copies read. Connecting, joining,
// Instantiate of a registered prefab and Disconnect happen at once and send their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only All exists here; PUN also has targets such as Others and MasterClient.
/// </summary>
public enum PhotonTargets { All }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo { }

public class PhotonStream
{
    readonly List<object> data;
    int next;

    public PhotonStream(bool write, List<object> data) { isWriting = write; this.data = data; }

    public bool isWriting { get; }
    public void SendNext(object value) => data.Add(value);
    public object ReceiveNext() => data[next++];
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public bool isMine;

    static PhotonView() => PlayerLoop.FrameEnded += Serialize;

    IEnumerable<PhotonView> Copies() => Scene.Objects.ToArray().Where(g => g.activeInHierarchy)
        .Select(g => g.GetComponent<PhotonView>()).Where(v => v != null && v.viewID == viewID);

    /// <summary>
    /// The target argument is ignored: every active copy with this view id runs the method at once,
    /// in this process, whereas PUN sends the call to the other clients over the network.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (PhotonView copy in Copies().ToArray())
        {
            foreach (UnityEngine.MonoBehaviour mb in copy.GetComponents<UnityEngine.MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null && m.GetCustomAttribute<PunRPC>() != null) m.Invoke(mb, parameters);
            }
        }
    }

    static void Serialize()
    {
        foreach (PhotonView owner in Scene.Objects.ToArray().Select(g => g.GetComponent<PhotonView>()).Where(v => v != null && v.isMine && v.gameObject.activeInHierarchy))
        {
            var data = new List<object>();
            Observe(owner, new PhotonStream(true, data));
            foreach (PhotonView other in owner.Copies().Where(v => !v.isMine).ToArray())
                Observe(other, new PhotonStream(false, data));
        }
    }

    static void Observe(PhotonView view, PhotonStream stream)
    {
        foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>())
            mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(mb, new object[] { stream, new PhotonMessageInfo() });
    }
}

public class PhotonAnimatorView : UnityEngine.MonoBehaviour
{
    public Animator m_Animator;
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}

namespace Photon.Realtime
{
    public enum DisconnectCause { DisconnectByClientLogic }
}

namespace Photon.Pun
{
    using Photon.Realtime;

    public static class PhotonNetwork
    {
        /// <summary>The host registers the prefabs that Instantiate may copy, inactive.</summary>
        public static readonly Dictionary<string, GameObject> PrefabPool = new Dictionary<string, GameObject>();
        static readonly List<GameObject> instantiated = new List<GameObject>();
        static int lastViewId = 1000;

        public static bool connected { get; private set; }
        public static bool inRoom { get; private set; }

        static void Callback(string name, object arg = null)
        {
            foreach (GameObject go in Scene.Objects.ToArray())
                if (go.activeInHierarchy) go.SendMessage(name, arg);
        }

        public static bool ConnectUsingSettings(string gameVersion)
        {
            connected = true;
            Debug.Log("Photon: connected " + gameVersion);
            Callback("OnConnectedToMaster");
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName)
        {
            if (!connected) return false;
            inRoom = true;
            Debug.Log("Photon: joined room " + roomName);
            Callback("OnJoinedRoom");
            return true;
        }

        /// <summary>
        /// The prefab comes from PrefabPool, where an unregistered name throws
        /// KeyNotFoundException, rather than from a Resources folder as in PUN; the group argument
        /// is ignored.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
        {
            GameObject copy = UnityEngine.Object.Instantiate(PrefabPool[prefabName], position, rotation);
            PhotonView view = copy.GetComponent<PhotonView>();
            view.viewID = ++lastViewId;
            view.isMine = true;
            instantiated.Add(copy);
            copy.SetActive(true);
            return copy;
        }

        /// <summary>Leaves the room: this client's instantiated objects are destroyed.</summary>
        public static void Disconnect()
        {
            connected = inRoom = false;
            foreach (GameObject go in instantiated) UnityEngine.Object.Destroy(go);
            instantiated.Clear();
            Debug.Log("Photon: disconnected");
            Callback("OnDisconnected", DisconnectCause.DisconnectByClientLogic);
        }
    }
}
