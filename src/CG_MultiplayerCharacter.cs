/*
 * Keeps one networked player object in step across a UNet session. The owning client copies its
 * PlayerController pose and animator values onto the object and sends them to the server through
 * commands. The server's synced fields then carry the chosen character, slide and cart names and
 * the last position and rotation to every other copy. Each CallCmd method either runs the command
 * body directly on a host or writes a message that the server decodes through the InvokeCmd
 * handler registered in the static constructor. Update activates the children that match the
 * synced names and places non-owned copies at the synced pose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class CG_MultiplayerCharacter : NetworkBehaviour
{
  /// <summary>
  /// Candidate children. Update activates the one whose GameObject name equals the matching synced
  /// name, so these names must equal what SpawnPlayer, SpawnSlide and SpawnCart send.
  /// </summary>
  public GameObject[] chars;
  public GameObject[] Slides;
  public GameObject[] Carts;
  private Transform Tr;
  /// <summary>
  /// Synced names, flagged by dirty bits 1, 2 and 4 in the Network properties below. An empty name,
  /// as sent by DisableSlide or DisableCart, leaves every slide or cart inactive.
  /// </summary>
  [SyncVar(hook = "OnCharacterChange")]
  public string CharacterName = string.Empty;
  [SyncVar(hook = "OnSlideChange")]
  public string SlideName = string.Empty;
  [SyncVar(hook = "OnCartChange")]
  public string CartName = string.Empty;
  /// <summary>
  /// The owner's pose as the server last stored it (dirty bits 8 and 16).
  /// </summary>
  [SyncVar(hook = "OnPositionChange")]
  public Vector3 LatestPos;
  /// <summary>
  /// Synced rotation as Euler angles. Unlike position, the owner sends it on every
  /// TransmitPositionAndRotation call.
  /// </summary>
  [SyncVar(hook = "OnRotationChange")]
  public Vector3 LatestRot;
  /// <summary>
  /// Position at the last send. TransmitPositionAndRotation compares against it to skip moves of
  /// 0.5 units or less.
  /// </summary>
  private Vector3 LastPos;
  private Vector3 LastRot;
  /// <summary>
  /// Filled by OnPositionChange with each received position, in arrival order.
  /// </summary>
  private List<Vector3> PositionSync;
  private List<Vector3> RotationSync;
  public Animator CurrentAni;
  public GameObject CurrentSlide;
  public GameObject CurrentCart;
  /// <summary>
  /// Names of the slide and cart now shown. Update resets them to empty before searching, so they
  /// stay empty when no child matches.
  /// </summary>
  private string CurrentSlideName;
  private string CurrentCartName;
  /// <summary>
  /// Command ids set in the static constructor. The sender writes them and the server uses them to
  /// find the matching InvokeCmd handler, so both sides must use the same value.
  /// </summary>
  private static int kCmdCmdSetCharacterName;
  private static int kCmdCmdSetSlideName;
  private static int kCmdCmdSetCartName;
  private static int kCmdCmdSendPositionToServer;
  private static int kCmdCmdSendRotationToServer;
  private static int kCmdCmdTeleport;

  /// <summary>
  /// Field initializers already give the names empty strings. The lists are created here so
  /// OnPositionChange can append before any other setup.
  /// </summary>
  public CG_MultiplayerCharacter()
  {
    CharacterName = string.Empty;
    SlideName = string.Empty;
    CartName = string.Empty;
    PositionSync = new List<Vector3>();
    RotationSync = new List<Vector3>();
  }

  private void Awake() => Tr = transform;

  /// <summary>
  /// Runs only on the owning client. It sends the character name and teleports the server copy to
  /// the controller's position.
  /// </summary>
  public override void OnStartLocalPlayer() => SpawnPlayer();

  /// <summary>
  /// Hook for dirty bit 8, called from OnDeserialize and from the NetworkLatestPos setter on a
  /// host. The guard flag in that setter stops the nested assignment here from calling this hook
  /// again. By the time Add runs, LatestPos already holds Pos. On a server with no client it only
  /// logs a warning.
  /// </summary>
  [Client]
  private void OnPositionChange(Vector3 Pos)
  {
    if (!NetworkClient.active)
    {
      Debug.LogWarning("[Client] function 'System.Void CG_MultiplayerCharacter::OnPositionChange(UnityEngine.Vector3)' called on server");
    }
    else
    {
      NetworkLatestPos = Pos;
      PositionSync.Add(LatestPos);
    }
  }

  /// <summary>
  /// Same pattern as OnPositionChange, for bit 16, but nothing is recorded.
  /// </summary>
  [Client]
  private void OnRotationChange(Vector3 Rot)
  {
    if (!NetworkClient.active)
    {
      Debug.LogWarning("[Client] function 'System.Void CG_MultiplayerCharacter::OnRotationChange(UnityEngine.Vector3)' called on server");
    }
    else
    {
      NetworkLatestRot = Rot;
    }
  }

  /// <summary>
  /// Name hooks only store the value through the Network property and log it. The visible swap
  /// happens later in Update, once the name differs from what is shown.
  /// </summary>
  public void OnCartChange(string CName)
  {
    NetworkCartName = CName;
    Debug.Log("CartName: " + CartName);
  }

  public void OnSlideChange(string SLName)
  {
    NetworkSlideName = SLName;
    Debug.Log("SlideName: " + SlideName);
  }

  public void OnCharacterChange(string CharName)
  {
    NetworkCharacterName = CharName;
    Debug.Log("CharacterName: " + CharacterName);
  }

  /// <summary>
  /// Server-side command bodies. Each assigns through a hook or a Network property, so the change
  /// is flagged dirty and sent to the clients.
  /// </summary>
  [Command]
  private void CmdSetCharacterName(string name) => OnCharacterChange(name);

  [Command]
  private void CmdSetSlideName(string name) => OnSlideChange(name);

  [Command]
  private void CmdSetCartName(string name) => OnCartChange(name);

  [Command]
  private void CmdSendPositionToServer(Vector3 Pos) => NetworkLatestPos = Pos;

  [Command]
  private void CmdSendRotationToServer(Vector3 Rot) => NetworkLatestRot = Rot;

  /// <summary>
  /// Moves only the server's transform. Non-owned copies keep following LatestPos.
  /// </summary>
  [Command]
  private void CmdTeleport(Vector3 Pos) => Tr.position = Pos;

  /// <summary>
  /// Only the owning client, with an active network client, may request a teleport.
  /// </summary>
  [ClientCallback]
  private void Teleport(Vector3 TelPos)
  {
    if (!NetworkClient.active || !isLocalPlayer)
      return;
    CallCmdTeleport(TelPos);
  }

  /// <summary>
  /// Rotation goes out on every call, but position only after a move of more than 0.5 units from
  /// LastPos. Example: with LastPos at the origin, (0.3, 0, 0.3) is about 0.42 away and is skipped.
  /// (0.4, 0, 0.4) is about 0.57 away, so it is sent and becomes the new LastPos.
  /// </summary>
  [ClientCallback]
  private void TransmitPositionAndRotation()
  {
    if (!NetworkClient.active || !isLocalPlayer)
      return;
    CallCmdSendRotationToServer(Tr.eulerAngles);
    if (Vector3.Distance(Tr.position, LastPos) <= 0.5)
      return;
    CallCmdSendPositionToServer(Tr.position);
    LastPos = Tr.position;
    LastRot = Tr.eulerAngles;
  }

  /// <summary>
  /// Runs on every copy. It first brings the active character, slide and cart children in line with
  /// the synced names. Then it either drives the object from the local controller (owner) or places
  /// it at the synced pose.
  /// </summary>
  private void Update()
  {
    // CurrentAni must be set before the first frame, since its name is read here. A matched
    // child's Animator sits on that child, so its name then equals CharacterName and the check
    // settles. If no child matches, every character stays inactive and this loop repeats each
    // frame.
    if (CharacterName != CurrentAni.name)
    {
      for (int index = 0; index < chars.Length; ++index)
      {
        chars[index].SetActive(false);
        if (chars[index].name == CharacterName)
        {
          chars[index].SetActive(true);
          DisableAllRenderes(chars[index]);
          CurrentAni = chars[index].GetComponent<Animator>();
          // NetworkAnimator is repointed and auto-send is enabled for parameter indices 0 through
          // 23 only when the animator actually changes.
          if (this.GetComponent<NetworkAnimator>().animator != CurrentAni)
          {
            this.GetComponent<NetworkAnimator>().animator = CurrentAni;
            for (int index1 = 0; index1 < 24; ++index1)
              this.GetComponent<NetworkAnimator>().SetParameterAutoSend(index1, true);
          }
        }
      }
    }
    // Example: after DisableSlide the name is empty, so every slide is deactivated.
    // CurrentSlideName stays empty, now equals SlideName, and the loop stops. A name matching no
    // slide keeps the two unequal, so the loop repeats every frame.
    if (SlideName != CurrentSlideName)
    {
      CurrentSlideName = string.Empty;
      for (int index = 0; index < Slides.Length; ++index)
      {
        Slides[index].SetActive(false);
        if (Slides[index].name == SlideName)
        {
          Slides[index].SetActive(true);
          CurrentSlideName = Slides[index].name;
          DisableAllRenderes(Slides[index]);
        }
      }
    }
    if (CartName != CurrentCartName)
    {
      CurrentCartName = string.Empty;
      for (int index = 0; index < Carts.Length; ++index)
      {
        Carts[index].SetActive(false);
        if (Carts[index].name == CartName)
        {
          Carts[index].SetActive(true);
          CurrentCartName = Carts[index].name;
          DisableAllRenderes(Carts[index]);
        }
      }
    }
    // If the controller's character object has another name, SpawnPlayer resends it. Until the
    // synced CharacterName comes back equal, this check stays true and the name is resent each
    // frame.
    if (isLocalPlayer)
    {
      if (PlayerController.Instance.CharacterAnimator.gameObject.name != CharacterName)
        SpawnPlayer();
      if (Tr != null)
      {
        Tr.position = PlayerController.Instance.Tr.position;
        Tr.eulerAngles = PlayerController.Instance.Tr.eulerAngles;
        NetworkLatestPos = Tr.position;
        if (CurrentAni != null)
        {
          // Mirrors three controller parameters onto the visible copy's animator, whose parameters
          // NetworkAnimator was set to auto-send.
          CurrentAni.SetFloat("Movement", PlayerController.Instance.CharacterAnimator.GetFloat("Movement"));
          CurrentAni.SetBool("Grounded", PlayerController.Instance.CharacterAnimator.GetBool("Grounded"));
          CurrentAni.SetBool("Swimming", PlayerController.Instance.CharacterAnimator.GetBool("Swimming"));
        }
        TransmitPositionAndRotation();
      }
    }
    else
    {
      // Every other copy shows the owner's pose as the server last stored it.
      Tr.position = LatestPos;
      Tr.eulerAngles = LatestRot;
    }
  }

  /// <summary>
  /// Only the owner picks a slide: the first object of the skin at the SelectedBoat preference
  /// index. Only its name crosses the network, so it must match a child in Slides.
  /// </summary>
  public void SpawnSlide()
  {
    if (!isLocalPlayer)
      return;
    CurrentSlide = SkinsHandler.Instance.Skins[PlayerPrefs.GetInt("SelectedBoat")].Go[0];
    CallCmdSetSlideName(CurrentSlide.name);
  }

  /// <summary>
  /// An empty name hides every slide on all copies.
  /// </summary>
  public void DisableSlide() => CallCmdSetSlideName(string.Empty);

  public void SpawnCart()
  {
    if (!isLocalPlayer)
      return;
    CurrentCart = SkinsHandler.Instance.CoasterCart[PlayerPrefs.GetInt("SelectedCoasterCart")].Go[0];
    CallCmdSetCartName(CurrentCart.name);
  }

  public void DisableCart() => CallCmdSetCartName(string.Empty);

  /// <summary>
  /// Both steps act only on the owning client. The name goes first, then the server copy is moved
  /// to the controller's position.
  /// </summary>
  private void SpawnPlayer()
  {
    if (!isLocalPlayer)
      return;
    CallCmdSetCharacterName(PlayerController.Instance.CharacterAnimator.gameObject.name);
    Teleport(PlayerController.Instance.Tr.position);
  }

  /// <summary>
  /// On the owning client, every renderer under the activated child is turned off, so the owner
  /// does not see its networked copy. Other copies keep their renderers on.
  /// </summary>
  private void DisableAllRenderes(GameObject GO)
  {
    if (!isLocalPlayer)
      return;
    Renderer[] componentsInChildren = GO.GetComponentsInChildren<Renderer>();
    for (int index = 0; index < componentsInChildren.Length; ++index)
      componentsInChildren[index].enabled = false;
  }

  private void UNetVersion()
  {
  }

  /// <summary>
  /// Each Network property wraps one SyncVar. On a host (localClientActive), it first runs the hook
  /// with syncVarHookGuard set, because the hook assigns this same property again. The guard makes
  /// that inner assignment skip the hook, which prevents endless recursion. SetSyncVar then stores
  /// the value and flags the property's dirty bit, here 1.
  /// </summary>
  public string NetworkCharacterName
  {
    get => CharacterName;
    set
    {
      uint dirtyBit = 1;
      if (NetworkServer.localClientActive && !syncVarHookGuard)
      {
        syncVarHookGuard = true;
        OnCharacterChange(value);
        syncVarHookGuard = false;
      }
      SetSyncVar(value, ref CharacterName, dirtyBit);
    }
  }

  /// <summary>
  /// Same as NetworkCharacterName, with dirty bit 2.
  /// </summary>
  public string NetworkSlideName
  {
    get => SlideName;
    set
    {
      uint dirtyBit = 2;
      if (NetworkServer.localClientActive && !syncVarHookGuard)
      {
        syncVarHookGuard = true;
        OnSlideChange(value);
        syncVarHookGuard = false;
      }
      SetSyncVar(value, ref SlideName, dirtyBit);
    }
  }

  public string NetworkCartName
  {
    get => CartName;
    set
    {
      uint dirtyBit = 4;
      if (NetworkServer.localClientActive && !syncVarHookGuard)
      {
        syncVarHookGuard = true;
        OnCartChange(value);
        syncVarHookGuard = false;
      }
      SetSyncVar(value, ref CartName, dirtyBit);
    }
  }

  /// <summary>
  /// Same pattern, with bit 8; the hook also appends to PositionSync.
  /// </summary>
  public Vector3 NetworkLatestPos
  {
    get => LatestPos;
    set
    {
      uint dirtyBit = 8;
      if (NetworkServer.localClientActive && !syncVarHookGuard)
      {
        syncVarHookGuard = true;
        OnPositionChange(value);
        syncVarHookGuard = false;
      }
      SetSyncVar(value, ref LatestPos, dirtyBit);
    }
  }

  public Vector3 NetworkLatestRot
  {
    get => LatestRot;
    set
    {
      uint dirtyBit = 16;
      if (NetworkServer.localClientActive && !syncVarHookGuard)
      {
        syncVarHookGuard = true;
        OnRotationChange(value);
        syncVarHookGuard = false;
      }
      SetSyncVar(value, ref LatestRot, dirtyBit);
    }
  }

  /// <summary>
  /// Server-side entry points, registered by id in the static constructor. Each reads the one
  /// argument and runs the command body, but only while a server is active; otherwise it logs an
  /// error.
  /// </summary>
  protected static void InvokeCmdCmdSetCharacterName(NetworkBehaviour obj, NetworkReader reader)
  {
    if (!NetworkServer.active)
      Debug.LogError("Command CmdSetCharacterName called on client.");
    else
      ((CG_MultiplayerCharacter) obj).CmdSetCharacterName(reader.ReadString());
  }

  protected static void InvokeCmdCmdSetSlideName(NetworkBehaviour obj, NetworkReader reader)
  {
    if (!NetworkServer.active)
      Debug.LogError("Command CmdSetSlideName called on client.");
    else
      ((CG_MultiplayerCharacter) obj).CmdSetSlideName(reader.ReadString());
  }

  protected static void InvokeCmdCmdSetCartName(NetworkBehaviour obj, NetworkReader reader)
  {
    if (!NetworkServer.active)
      Debug.LogError("Command CmdSetCartName called on client.");
    else
      ((CG_MultiplayerCharacter) obj).CmdSetCartName(reader.ReadString());
  }

  protected static void InvokeCmdCmdSendPositionToServer(
    NetworkBehaviour obj,
    NetworkReader reader)
  {
    if (!NetworkServer.active)
      Debug.LogError("Command CmdSendPositionToServer called on client.");
    else
      ((CG_MultiplayerCharacter) obj).CmdSendPositionToServer(reader.ReadVector3());
  }

  protected static void InvokeCmdCmdSendRotationToServer(
    NetworkBehaviour obj,
    NetworkReader reader)
  {
    if (!NetworkServer.active)
      Debug.LogError("Command CmdSendRotationToServer called on client.");
    else
      ((CG_MultiplayerCharacter) obj).CmdSendRotationToServer(reader.ReadVector3());
  }

  protected static void InvokeCmdCmdTeleport(NetworkBehaviour obj, NetworkReader reader)
  {
    if (!NetworkServer.active)
      Debug.LogError("Command CmdTeleport called on client.");
    else
      ((CG_MultiplayerCharacter) obj).CmdTeleport(reader.ReadVector3());
  }

  /// <summary>
  /// A host calls the command body directly. A remote client builds the message: two header shorts,
  /// the packed command id, this object's netId, then the argument, sent on channel 0. The matching
  /// InvokeCmd handler reads the argument back with ReadString, so the types must agree. With no
  /// active client, nothing is sent.
  /// </summary>
  public void CallCmdSetCharacterName(string name)
  {
    if (!NetworkClient.active)
    {
      Debug.LogError("Command function CmdSetCharacterName called on server.");
    }
    else
    {
      if (isServer)
      {
        CmdSetCharacterName(name);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSetCharacterName);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(name);
        SendCommandInternal(writer, 0, nameof (CmdSetCharacterName));
      }
    }
  }

  public void CallCmdSetSlideName(string name)
  {
    if (!NetworkClient.active)
    {
      Debug.LogError("Command function CmdSetSlideName called on server.");
    }
    else
    {
      if (isServer)
      {
        CmdSetSlideName(name);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSetSlideName);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(name);
        SendCommandInternal(writer, 0, nameof (CmdSetSlideName));
      }
    }
  }

  public void CallCmdSetCartName(string name)
  {
    if (!NetworkClient.active)
    {
      Debug.LogError("Command function CmdSetCartName called on server.");
    }
    else
    {
      if (isServer)
      {
        CmdSetCartName(name);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSetCartName);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(name);
        SendCommandInternal(writer, 0, nameof (CmdSetCartName));
      }
    }
  }

  /// <summary>
  /// Same layout as CallCmdSetCharacterName, but the argument is a Vector3 read back with
  /// ReadVector3.
  /// </summary>
  public void CallCmdSendPositionToServer(Vector3 Pos)
  {
    if (!NetworkClient.active)
    {
      Debug.LogError("Command function CmdSendPositionToServer called on server.");
    }
    else
    {
      if (isServer)
      {
        CmdSendPositionToServer(Pos);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSendPositionToServer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(Pos);
        SendCommandInternal(writer, 0, nameof (CmdSendPositionToServer));
      }
    }
  }

  public void CallCmdSendRotationToServer(Vector3 Rot)
  {
    if (!NetworkClient.active)
    {
      Debug.LogError("Command function CmdSendRotationToServer called on server.");
    }
    else
    {
      if (isServer)
      {
        CmdSendRotationToServer(Rot);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSendRotationToServer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(Rot);
        SendCommandInternal(writer, 0, nameof (CmdSendRotationToServer));
      }
    }
  }

  public void CallCmdTeleport(Vector3 Pos)
  {
    if (!NetworkClient.active)
    {
      Debug.LogError("Command function CmdTeleport called on server.");
    }
    else
    {
      if (isServer)
      {
        CmdTeleport(Pos);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdTeleport);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(Pos);
        SendCommandInternal(writer, 0, nameof (CmdTeleport));
      }
    }
  }

  /// <summary>
  /// Runs once before the type is first used. It pairs each command id with its InvokeCmd handler.
  /// </summary>
  static CG_MultiplayerCharacter()
  {
    kCmdCmdSetCharacterName = 2080923516;
    RegisterCommandDelegate(typeof (CG_MultiplayerCharacter), kCmdCmdSetCharacterName, InvokeCmdCmdSetCharacterName);
    kCmdCmdSetSlideName = 199143940;
    RegisterCommandDelegate(typeof (CG_MultiplayerCharacter), kCmdCmdSetSlideName, InvokeCmdCmdSetSlideName);
    kCmdCmdSetCartName = -654266717;
    RegisterCommandDelegate(typeof (CG_MultiplayerCharacter), kCmdCmdSetCartName, InvokeCmdCmdSetCartName);
    kCmdCmdSendPositionToServer = -590187527;
    RegisterCommandDelegate(typeof (CG_MultiplayerCharacter), kCmdCmdSendPositionToServer, InvokeCmdCmdSendPositionToServer);
    kCmdCmdSendRotationToServer = 230409550;
    RegisterCommandDelegate(typeof (CG_MultiplayerCharacter), kCmdCmdSendRotationToServer, InvokeCmdCmdSendRotationToServer);
    kCmdCmdTeleport = 780488853;
    RegisterCommandDelegate(typeof (CG_MultiplayerCharacter), kCmdCmdTeleport, InvokeCmdCmdTeleport);
    NetworkCRC.RegisterBehaviour(nameof (CG_MultiplayerCharacter), 0);
  }

  /// <summary>
  /// With forceAll, all five fields are written in declaration order, with no mask. Otherwise the
  /// dirty mask is written once, before the first changed value, then each changed value in bit
  /// order. Example: bits 24 (8 + 16) write mask 24, then LatestPos, then LatestRot. If nothing is
  /// dirty, only the zero mask is written and false reports no change.
  /// </summary>
  public override bool OnSerialize(NetworkWriter writer, bool forceAll)
  {
    if (forceAll)
    {
      writer.Write(CharacterName);
      writer.Write(SlideName);
      writer.Write(CartName);
      writer.Write(LatestPos);
      writer.Write(LatestRot);
      return true;
    }
    bool maskWritten = false;
    if ((syncVarDirtyBits & 1) != 0)
    {
      if (!maskWritten)
      {
        writer.WritePackedUInt32(syncVarDirtyBits);
        maskWritten = true;
      }
      writer.Write(CharacterName);
    }
    if ((syncVarDirtyBits & 2) != 0)
    {
      if (!maskWritten)
      {
        writer.WritePackedUInt32(syncVarDirtyBits);
        maskWritten = true;
      }
      writer.Write(SlideName);
    }
    if ((syncVarDirtyBits & 4) != 0)
    {
      if (!maskWritten)
      {
        writer.WritePackedUInt32(syncVarDirtyBits);
        maskWritten = true;
      }
      writer.Write(CartName);
    }
    if ((syncVarDirtyBits & 8) != 0)
    {
      if (!maskWritten)
      {
        writer.WritePackedUInt32(syncVarDirtyBits);
        maskWritten = true;
      }
      writer.Write(LatestPos);
    }
    if ((syncVarDirtyBits & 16) != 0)
    {
      if (!maskWritten)
      {
        writer.WritePackedUInt32(syncVarDirtyBits);
        maskWritten = true;
      }
      writer.Write(LatestRot);
    }
    if (!maskWritten)
      writer.WritePackedUInt32(syncVarDirtyBits);
    return maskWritten;
  }

  /// <summary>
  /// The initial state assigns the fields directly, without hooks, matching the forceAll layout.
  /// Later updates read the mask, then pass each present value to its hook in the same bit order as
  /// OnSerialize. With bits 8, only a position is read, and OnPositionChange stores and records it.
  /// </summary>
  public override void OnDeserialize(NetworkReader reader, bool initialState)
  {
    if (initialState)
    {
      CharacterName = reader.ReadString();
      SlideName = reader.ReadString();
      CartName = reader.ReadString();
      LatestPos = reader.ReadVector3();
      LatestRot = reader.ReadVector3();
    }
    else
    {
      int bits = (int) reader.ReadPackedUInt32();
      if ((bits & 1) != 0)
        OnCharacterChange(reader.ReadString());
      if ((bits & 2) != 0)
        OnSlideChange(reader.ReadString());
      if ((bits & 4) != 0)
        OnCartChange(reader.ReadString());
      if ((bits & 8) != 0)
        OnPositionChange(reader.ReadVector3());
      if ((bits & 16) == 0)
        return;
      OnRotationChange(reader.ReadVector3());
    }
  }
}
