using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PhotonTests
{
    static CG_MultiplayerCharacter_Photon Mine => Park.Player.MultiplayerCharacter;

    /// <summary>The park with its own avatar and a second player's copy of the same view.</summary>
    static CG_MultiplayerCharacter_Photon Other()
    {
        Park.Load();
        GameObject copy = Object.Instantiate(PhotonNetwork.PrefabPool["PhotonPlayer"]);
        copy.GetComponent<PhotonView>().viewID = Mine.GetComponent<PhotonView>().viewID;
        copy.SetActive(true);
        PlayerLoop.RunFrame(2);
        return copy.GetComponent<CG_MultiplayerCharacter_Photon>();
    }

    [Fact]
    public void TheAvatarStreamsItsNameAndSongAndItsRpcsReachEveryCopy()
    {
        CG_MultiplayerCharacter_Photon other = Other();
        Assert.True(Mine.GetComponent<PhotonView>().isMine);
        Assert.Equal("Boy", other.CharacterName);
        Assert.True(Park.Entry(other, "Boy").activeSelf && !Park.Entry(other, "Girl").activeSelf);
        // The own avatar hides its character's renderer while the copy shows it.
        Assert.False(Park.Entry(Mine, "Boy").GetComponent<Renderer>().enabled);
        Assert.True(Park.Entry(other, "Boy").GetComponent<Renderer>().enabled);

        Park.Find<DiscoHandler>().NextSong();
        PlayerLoop.RunFrame(2);
        // Song ids count from 0 while clip names count from 1, so id 1 plays Song_2.
        Assert.Equal(1, other.SongID);
        Assert.Equal("Song_2", Park.Find<DiscoHandler>().Source.clip.name);

        GameManager.Instance.CurrentSlidePosition = GameManager.SlidePositions.Lying;
        Mine.SpawnSlide();
        Mine.SpawnCart();
        PlayerLoop.RunFrame();
        foreach (CG_MultiplayerCharacter_Photon copy in new[] { Mine, other })
        {
            Assert.True(Park.Entry(copy, "Boat_1").activeSelf && !Park.Entry(copy, "Boat_2").activeSelf && Park.Entry(copy, "Cart_1").activeSelf);
            Assert.True(copy.CurrentAni.GetBool("SlideFront"));
        }

        Park.Player.GetComponent<PopUpEmotes>().ShowEmote(1);
        Assert.Equal("Emote_Laugh", other.GetComponent<PopUpEmotes>().EmoteRenderer.sprite.name);
        Assert.Equal("Emote_Laugh", Mine.GetComponent<PopUpEmotes>().EmoteRenderer.sprite.name);
    }

    [Fact]
    public void ASongPastTheLastFallsBackToTheFirst()
    {
        CG_MultiplayerCharacter_Photon other = Other();
        // 3 is treated as one past the last id, so after two frames both copies and the disco are
        // back at id 0, playing Song_1.
        Mine.SongID = 3;
        PlayerLoop.RunFrame(2);
        Assert.Equal(0, Mine.SongID);
        Assert.Equal(0, other.SongID);
        Assert.Equal("Song_1", Park.Find<DiscoHandler>().Source.clip.name);
    }

    [Fact]
    public void AnUnmatchedSlideNameHidesEverySlide()
    {
        CG_MultiplayerCharacter_Photon other = Other();
        Mine.SpawnSlide();
        PlayerLoop.RunFrame();
        // Raft is a slide name the test expects to match none of the copy's slides.
        Mine.GetComponent<PhotonView>().RPC("SetSlideName", PhotonTargets.All, "Raft");
        PlayerLoop.RunFrame();
        Assert.All(other.Slides, s => Assert.False(s.activeSelf));
    }

    [Fact]
    public void ADisconnectNotByChoiceReconnectsAndSpawnsAgain()
    {
        Park.Load();
        CG_MultiplayerCharacter_Photon first = Mine;
        PhotonNetwork.Disconnect();
        // A destroyed avatar converts to false; within the Disconnect call the manager is expected
        // to reconnect into a room and spawn a new avatar.
        Assert.False(first);
        Assert.True(PhotonNetwork.inRoom);
        Assert.NotNull(Mine);
    }

    [Fact]
    public void ThePortalLeavesTheRoomByChoiceAndLoadsItsArea()
    {
        Park.Load();
        CG_NetworkManager_Photon manager = Park.Find<CG_NetworkManager_Photon>();
        Park.Named<Portal>("Portal").SendMessage("OnTriggerEnter", Park.Player.GetComponent<CapsuleCollider>());

        Assert.True(manager.DisconnectByChoice);
        Assert.False(PhotonNetwork.connected);
        Assert.Equal("Island", SceneManager.ActiveSceneName);
        // Park.Load cleared Debug.Lines, so a single connect line means that leaving through the
        // portal was not followed by a reconnect.
        Assert.Single(Debug.Lines.FindAll(l => l.StartsWith("Photon: connected")));
    }
}
