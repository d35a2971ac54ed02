/*
 * Drives the waterpark ride end to end: it loads the park, fires a slide's entry trigger, starts
 * the slide, steps frames and checks the player, slide, mission and gold. Board is the shared
 * setup that puts the player on the blue slide, and the steering test builds on it.
 */
using UnityEngine;
using Xunit;

public class RideTests
{
    /// <summary>
    /// Expression-bodied, so it is read on each use and always returns the player from the most
    /// recent Park.Load.
    /// </summary>
    static PlayerController P => Park.Player;

    static void Board()
    {
        Park.Load();
        // The trigger is sent as a message, the way the physics step would deliver it, so the
        // entrance prompt is up before StartSlide is called.
        P.SendMessage("OnTriggerEnter", Park.Named<BoxCollider>("EnterSlide_Blue"));
        GameManager.Instance.StartSlide();
    }

    [Fact]
    public void ARideCarriesThePlayerIntoThePoolAndCompletesItsMission()
    {
        Park.Load();
        MissionHandler.Instance.SelectMission(new Mission { MissionTitle = "Blue", MissionDescription = "Ride", MissionEnum = MissionHandler.MissionEnum.Waterpark_Ride_Blue, MissionReward = 5 });
        P.SendMessage("OnTriggerEnter", Park.Named<BoxCollider>("EnterSlide_Blue"));
        Assert.True(UIHandler.Instance.UI_EnterSlide.activeSelf);

        GameManager.Instance.StartSlide();
        Slide slide = GameManager.Instance.CurrentSlide;
        Assert.Same(Park.Find<Slide>(), slide);
        Assert.False(UIHandler.Instance.UI_EnterSlide.activeSelf);
        Assert.True(P.SlideObjects.activeSelf && P.Rb.isKinematic);
        Assert.Equal(new Vector3(0, 12, 0), P.Tr.position);

        PlayerLoop.RunFrame(10);
        // Ten frames at 8 units times 0.02 per frame give 10 × 8 × 0.02 = 1.6 units from the start
        // at (0, 12, 0), checked to three decimals.
        Assert.Equal(10 * 8 * 0.02f, Vector3.Distance(new Vector3(0, 12, 0), P.Tr.position), 3);
        Park.Enter("Speedup");
        Assert.Equal(10, slide.speed);

        // The ride ends when the player can move again, within at most 300 frames, detached from
        // the slide and within about a unit of the pool end at (0, 1, 30).
        Assert.True(PlayerLoop.RunUntil(() => P.CanMove, 300));
        Assert.Null(P.Tr.parent);
        Assert.True(Vector3.Distance(new Vector3(0, 1, 30), P.Tr.position) <= 1.01f);

        // Touching the water finishes the ride: the slide is cleared, racing stops, the mission
        // completes and its reward of 5 is stored as gold.
        P.SendMessage("OnTriggerEnter", Park.Named<BoxCollider>("Water"));
        Assert.Null(GameManager.Instance.CurrentSlide);
        Assert.False(GameManager.Instance.IsRacing || P.SlideObjects.activeSelf);
        Assert.False(MissionHandler.Instance.HasMission);
        Assert.Equal(5, PlayerPrefs.GetInt("Gold"));
    }

    [Fact]
    public void RaceSteeringClampsRightWinsAndEasesBack()
    {
        Board();
        P.SetRaceLeft(true);
        // Forty frames of left steering pin local z at the clamp of 1.25. Holding both directions
        // then lets right win and reach -1.25.
        PlayerLoop.RunFrame(40);
        Assert.Equal(1.25f, P.Tr.localPosition.z);

        P.SetRaceRight(true);
        PlayerLoop.RunFrame(80);
        Assert.Equal(-1.25f, P.Tr.localPosition.z);

        P.SetRaceLeft(false);
        P.SetRaceRight(false);
        // After release, z eases back from -1.25 into the -0.6 to -0.5 range over 20 frames
        // instead of snapping to zero.
        PlayerLoop.RunFrame(20);
        Assert.InRange(P.Tr.localPosition.z, -0.6f, -0.5f);
    }

    [Fact]
    public void FinishSlideWithoutARideChangesNothing()
    {
        Park.Load();
        MissionHandler.Instance.SelectMission(MissionHandler.Instance.Missions[1]);
        GameManager.Instance.IsRacing = true;

        // No slide is current, so FinishSlide must leave racing, the selected mission and the gold
        // of 0 untouched.
        GameManager.Instance.FinishSlide();

        Assert.True(GameManager.Instance.IsRacing && MissionHandler.Instance.HasMission);
        Assert.Equal(0, PlayerPrefs.GetInt("Gold"));
    }
}
