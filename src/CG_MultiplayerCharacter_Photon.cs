/*
 * Keeps a Photon player object in step. The owning view copies its PlayerController pose and
 * animator values each frame and streams the character name and song id to the other copies
 * through OnPhotonSerializeView. Slide, cart and emote changes travel as RPCs to all clients,
 * including the sender. Update on every copy activates the children whose names match the name
 * fields and plays a new song when the song id changes.
 */
using UnityEngine;

public class CG_MultiplayerCharacter_Photon : Photon.MonoBehaviour
{
  public GameObject[] chars;
  public GameObject[] Slides;
  public GameObject[] Carts;
  private Transform Tr;
  public string CharacterName = string.Empty;
  public string SlideName = string.Empty;
  public string CartName = string.Empty;
  public int SongID;
  public Animator CurrentAni;
  public GameObject CurrentSlide;
  public GameObject CurrentCart;
  private string CurrentCharacterName;
  private string CurrentSlideName;
  private string CurrentCartName;
  private int CurrentSongID;
  private PhotonView PV;
  private DiscoHandler DH;

  /// <summary>
  /// PV must be fetched before SpawnPlayer runs, since SpawnPlayer checks ownership. On the owner
  /// it registers this component with PlayerController and copies the character name.
  /// </summary>
  private void Awake()
  {
    Tr = transform;
    DH = FindObjectOfType<DiscoHandler>();
    PV = GetComponent<PhotonView>();
    SpawnPlayer();
  }

  [PunRPC]
  private void SetCharacterName(string name)
  {
  }

  /// <summary>
  /// The trigger is chosen from GameManager's slide position: Sitting fires Slide and Lying fires
  /// SlideFront. It fires even for the empty name that DisableSlide sends, and it needs CurrentAni
  /// set.
  /// </summary>
  [PunRPC]
  private void SetSlideName(string name)
  {
    SlideName = name;
    if (GameManager.Instance.CurrentSlidePosition == GameManager.SlidePositions.Sitting)
      CurrentAni.SetTrigger("Slide");
    if (GameManager.Instance.CurrentSlidePosition == GameManager.SlidePositions.Lying)
      CurrentAni.SetTrigger("SlideFront");
    Debug.Log("SlideName: " + SlideName);
  }

  /// <summary>
  /// Unlike the slide case, this always fires the Slide trigger.
  /// </summary>
  [PunRPC]
  private void SetCartName(string name)
  {
    CartName = name;
    CurrentAni.SetTrigger("Slide");
    Debug.Log("CartName: " + CartName);
  }

  [PunRPC]
  private void ShowEmoteRPC(int ID)
  {
    GetComponent<PopUpEmotes>().ShowEmoteMultiplayer(ID);
    Debug.Log("ShowEmote: " + ID);
  }

  /// <summary>
  /// The owner writes CharacterName and then SongID, and other copies read them in that order. The
  /// casts must match the sent types.
  /// </summary>
  private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    if (stream.isWriting)
    {
      stream.SendNext(CharacterName);
      stream.SendNext(SongID);
    }
    else
    {
      CharacterName = (string) stream.ReceiveNext();
      SongID = (int) stream.ReceiveNext();
    }
  }

  private void Update()
  {
    // Out-of-range ids wrap to 0 before playing: with three songs, id 3 plays song 0. SongID and
    // CurrentSongID then agree, so the song is not restarted next frame.
    if (SongID != CurrentSongID)
    {
      if (SongID >= DH.Music.Length)
        SongID = 0;
      CurrentSongID = SongID;
      DH.PlaySong(SongID);
    }
    // After a match, CurrentCharacterName holds the shown name. The new Animator is handed to
    // PhotonAnimatorView so that it tracks the visible model.
    if (CharacterName != CurrentCharacterName)
    {
      CurrentCharacterName = string.Empty;
      for (int index = 0; index < chars.Length; ++index)
      {
        chars[index].SetActive(false);
        if (chars[index].name == CharacterName)
        {
          chars[index].SetActive(true);
          CurrentCharacterName = chars[index].name;
          DisableAllRenderes(chars[index]);
          CurrentAni = chars[index].GetComponent<Animator>();
          GetComponent<PhotonAnimatorView>().m_Animator = CurrentAni;
        }
      }
    }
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
    // Owner only: follow the controller's pose and mirror three animator parameters. SpawnPlayer
    // re-reads the name when the controller's character changes.
    if (PV.isMine)
    {
      if (PlayerController.Instance.CharacterAnimator.gameObject.name != CharacterName)
        SpawnPlayer();
      if (Tr != null)
      {
        Tr.position = PlayerController.Instance.Tr.position;
        Tr.eulerAngles = PlayerController.Instance.Tr.eulerAngles;
        if (CurrentAni != null)
        {
          CurrentAni.SetFloat("Movement", PlayerController.Instance.CharacterAnimator.GetFloat("Movement"));
          CurrentAni.SetBool("Grounded", PlayerController.Instance.CharacterAnimator.GetBool("Grounded"));
          CurrentAni.SetBool("Swimming", PlayerController.Instance.CharacterAnimator.GetBool("Swimming"));
        }
      }
    }
  }

  /// <summary>
  /// Sent to all targets, so the emote also shows on the sender's own copy.
  /// </summary>
  public void ShowEmote(int ID) => PV.RPC("ShowEmoteRPC", PhotonTargets.All, ID);

  public void SpawnSlide()
  {
    if (!PV.isMine)
      return;
    CurrentSlide = SkinsHandler.Instance.Skins[PlayerPrefs.GetInt("SelectedBoat")].Go[0];
    PV.RPC("SetSlideName", PhotonTargets.All, CurrentSlide.name);
  }

  public void DisableSlide() => PV.RPC("SetSlideName", PhotonTargets.All, string.Empty);

  public void SpawnCart()
  {
    if (!PV.isMine)
      return;
    CurrentCart = SkinsHandler.Instance.CoasterCart[PlayerPrefs.GetInt("SelectedCoasterCart")].Go[0];
    PV.RPC("SetCartName", PhotonTargets.All, CurrentCart.name);
  }

  public void DisableCart() => PV.RPC("SetCartName", PhotonTargets.All, string.Empty);

  /// <summary>
  /// Links PlayerController back to this component and takes the name of its current character
  /// object.
  /// </summary>
  private void SpawnPlayer()
  {
    if (!PV.isMine)
      return;
    PlayerController.Instance.MultiplayerCharacter = this;
    CharacterName = PlayerController.Instance.CharacterAnimator.gameObject.name;
  }

  private void DisableAllRenderes(GameObject GO)
  {
    if (!PV.isMine)
      return;
    Renderer[] componentsInChildren = GO.GetComponentsInChildren<Renderer>();
    for (int index = 0; index < componentsInChildren.Length; ++index)
      componentsInChildren[index].enabled = false;
  }
}
