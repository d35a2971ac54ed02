using System.Reflection;
using EZCameraShake;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class PlayerTests
{
    static PlayerController P => Park.Player;
    /// <summary>
    /// Throws if no private instance field has that name, and the cast fails if the field is not a
    /// float.
    /// </summary>
    static float Field(string name) => (float)typeof(PlayerController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(P);

    static float Step()
    {
        Vector3 before = P.Tr.position;
        PlayerLoop.RunFrame();
        return (P.Tr.position - before).magnitude;
    }

    [Fact]
    public void StickTurnsThePlayerAndMovesItAtTheCappedSpeed()
    {
        Park.Load();
        Stick.Hold(1, 0);
        // Thirty frames give the player time to turn to face +x and reach full speed.
        PlayerLoop.RunFrame(30);

        Assert.True(Vector3.Angle(Vector3.right, P.Tr.forward) < 1);
        Assert.Equal(3 * 0.02f, Step(), 4);
        Assert.Equal(1, P.CharacterAnimator.GetFloat("Movement"), 4);
        Assert.True(P.Grounded && P.CharacterAnimator.GetBool("Grounded"));

        Stick.Release();
        PlayerLoop.RunFrame(5);
        Assert.Equal(0, Step());
    }

    [Fact]
    public void HalfStickCapsSpeedAtHalfAndMovesAtAQuarter()
    {
        Park.Load();
        // Half the stick is expected to cap speed at 1.5 and move at half that cap, 0.75 a second,
        // which is 0.015 a frame.
        Stick.Hold(0, 0.5f);
        PlayerLoop.RunFrame(10);

        Assert.Equal(0.5f, P.CharacterAnimator.GetFloat("Movement"), 4);
        Assert.Equal(1.5f * 0.5f * 0.02f, Step(), 4);
    }

    [Fact]
    public void SteepSlopeMakesThePlayerSlide()
    {
        Park.Load();
        // x = -15 at height 2.8 is expected to lie on a steep slope of the loaded scene; two
        // frames let the controller detect it.
        P.Tr.position = new Vector3(-15, 2.8f, 0);
        PlayerLoop.RunFrame(2);

        Assert.True(P.Sliding && P.CharacterAnimator.GetBool("Sliding"));
        Assert.Same(P.PM_Sliding, P.GetComponent<CapsuleCollider>().material);
    }

    [Fact]
    public void GroundJumpWhenReadyWithParticlesSoundAndTutorial()
    {
        Park.Load(tutorials: true);
        TutorialHandler.Instance.CurrentStage = TutorialHandler.TutorialStates.Jump;
        PlayerLoop.RunFrame(15);
        Assert.True(P.JumpReady);

        P.Jump();

        // A jump sets an upward speed of 2; it also ends the Jump tutorial stage and saves
        // TutorialFinished.
        Assert.Equal(2, P.Rb.velocity.y);
        Assert.True(P.CharacterAnimator.GetBool("Jump"));
        Assert.True(Park.Named<ParticleSystem>("PS_JumpAndLand").isPlaying);
        Assert.StartsWith("Jump_", AudioManager.Instance.Source.OneShots[0].name);
        Assert.False(TutorialHandler.Instance.Tutorial);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialFinished"));
    }

    [Fact]
    public void AirJumpOnlyAfterHalfASecondAndOncePerAirborneStretch()
    {
        Park.Load();
        PlayerLoop.RunFrame(15);
        P.Jump();
        P.Tr.position = new Vector3(100, 50, 0);

        // 20 frames are 0.4 s after the jump, too early for an air jump, so the falling speed of
        // -5 stays.
        PlayerLoop.RunFrame(20);
        P.Rb.velocity = new Vector3(0, -5, 0);
        P.Jump();
        Assert.Equal(-5, P.Rb.velocity.y);

        // 10 more frames make 0.6 s, past half a second, so the air jump sets the speed to 2; the
        // one after 40 further frames is refused because it falls in the same airborne stretch.
        PlayerLoop.RunFrame(10);
        P.Jump();
        Assert.Equal(2, P.Rb.velocity.y);

        PlayerLoop.RunFrame(40);
        P.Rb.velocity = new Vector3(0, -5, 0);
        P.Jump();
        Assert.Equal(-5, P.Rb.velocity.y);
    }

    /// <summary>
    /// Loads the park, places the player in the pool at the given height falling at the given
    /// speed, sends it the scene's Water trigger and runs one frame.
    /// </summary>
    static void FallIntoPool(float speed, float y = -1)
    {
        Park.Load();
        P.Tr.position = new Vector3(0, y, 35);
        P.Rb.velocity = new Vector3(0, -speed, 0);
        P.SendMessage("OnTriggerEnter", Park.Named<BoxCollider>("Water"));
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void EnteringWaterSwimsBelowTheSurfaceAndTheAxisRaisesOrDivesToTheFloor()
    {
        FallIntoPool(3);

        Assert.True(P.Swimming && P.CharacterAnimator.GetBool("Swimming"));
        Assert.False(P.Rb.useGravity);
        // The surface is at -0.5; entering at a fall speed of 3 is expected to take the swimmer
        // down to -2.
        Assert.Equal(-0.5f, Field("SwimmingSurfaceHeight"), 4);
        Assert.Equal(-2, Field("SwimmingHeight"), 2);
        Assert.True(P.BreathingBubbles.isPlaying);
        Assert.True(Park.Named<ParticleSystem>("PS_WaterSplash").isPlaying);
        Assert.StartsWith("Splash_", AudioManager.Instance.Source.OneShots[0].name);

        CrossPlatformInputManager.SetAxis("SwimmingHeight", 1);
        // Holding the axis at 1 for 100 frames (2 s) is expected to raise the swimmer near the
        // surface, where the breathing bubbles stop.
        PlayerLoop.RunFrame(100);
        Assert.True(Field("SwimmingHeight") > -0.6f);
        Assert.True(P.Tr.position.y > -0.7f);
        Assert.False(P.BreathingBubbles.isPlaying);

        CrossPlatformInputManager.SetAxis("SwimmingHeight", -1);
        // At -1 the swimmer dives until the floor below stops it, somewhere between -6 and -4, and
        // the bubbles run again.
        PlayerLoop.RunFrame(100);
        Assert.InRange(Field("SwimmingHeight"), -6, -4);
        Assert.True(P.GroundBelow && P.BreathingBubbles.isPlaying);
    }

    [Theory]
    [InlineData(0, -1)]
    [InlineData(6, -3)]
    [InlineData(7, -2)]
    public void SwimEntryDepthFollowsTheFallSpeed(float speed, float height)
    {
        FallIntoPool(speed);
        Assert.Equal(height, Field("SwimmingHeight"), 2);
    }

    [Fact]
    public void JumpFromWaterOnlyNearTheSurface()
    {
        // At -2, 1.5 below the surface, a jump is refused; at -0.6, 0.1 below it, the jump works
        // and gravity returns.
        FallIntoPool(0, -2);
        P.Jump();
        Assert.False(P.JumpReady);
        Assert.Equal(0, P.Rb.velocity.y);

        FallIntoPool(0, -0.6f);
        P.Jump();
        Assert.Equal(2, P.Rb.velocity.y);
        Assert.True(P.Rb.useGravity);
    }

    [Fact]
    public void PickupsPayCountAndMoveThePlayer()
    {
        Park.Load();
        // A mission of kind Boat_Jump_Island_2 is expected to complete only at
        // Checkpoint_Island_2, not at Checkpoint_Island_1.
        MissionHandler.Instance.SelectMission(new Mission { MissionTitle = "Island", MissionDescription = "Jump", MissionEnum = MissionHandler.MissionEnum.Boat_Jump_Island_2 });
        GameObject coin = Park.Named<Transform>("Coin").gameObject;

        P.SendMessage("OnTriggerEnter", coin.GetComponent<BoxCollider>());
        Assert.False(coin.activeSelf);
        // One coin pays 2 gold, plays the Coin clip twice and spawns between 5 and 14 UI
        // particles.
        Assert.Equal(2, PlayerPrefs.GetInt("Gold"));
        Assert.Equal(2, AudioManager.Instance.Source.OneShots.FindAll(c => c.name == "Coin").Count);
        Assert.InRange(Park.Find<UIParticleHandler>().transform.childCount, 5, 14);

        Park.Enter("MissionCheckpoint", "Checkpoint_Island_1");
        Assert.True(MissionHandler.Instance.HasMission);
        Park.Enter("MissionCheckpoint", "Checkpoint_Island_2");
        Assert.False(MissionHandler.Instance.HasMission);

        GameObject portal = new GameObject("Teleport", typeof(BoxCollider), typeof(Teleport)) { tag = "Teleport" };
        portal.GetComponent<Teleport>().Target = new GameObject("Target").transform;
        portal.GetComponent<Teleport>().Target.position = new Vector3(5, 2, 5);
        P.SendMessage("OnTriggerEnter", portal.GetComponent<BoxCollider>());
        Assert.Equal(new Vector3(5, 2, 5), P.Tr.position);
    }

    [Theory]
    [InlineData("EnterSlide", "UI_EnterSlide", "Enter Slide!")]
    [InlineData("EnterCoaster", "UI_EnterCoaster", "Tap to enter the coaster!")]
    [InlineData("EnterBoat", "UI_EnterBoat", "Tap to use the boat!")]
    [InlineData("UnlockEnvironment", "MENU_UnlockNewEnvironment", "Unlock New Environment!")]
    [InlineData("NextDiscoSong", "UI_NextDiscoSong", "Change the song!")]
    public void PromptShowsOnEnterAndHidesOnExit(string tag, string prompt, string info)
    {
        Park.Load();
        GameObject ui = Park.Named<RectTransform>(prompt).gameObject;
        // Each trigger carries an EnterSlide component whatever its tag; entering is expected to
        // show the prompt and info text, and leaving to hide the prompt and empty the text.
        GameObject trigger = new GameObject(tag, typeof(BoxCollider), typeof(EnterSlide)) { tag = tag };
        P.SendMessage("OnTriggerEnter", trigger.GetComponent<BoxCollider>());

        Assert.True(ui.activeSelf);
        Assert.Equal(info, UIHandler.Instance.InfoText.text);

        P.SendMessage("OnTriggerExit", trigger.GetComponent<BoxCollider>());
        Assert.False(ui.activeSelf);
        Assert.Equal("", UIHandler.Instance.InfoText.text);
    }

    [Theory]
    [InlineData("EnterCoaster", "UI_EnterCoaster")]
    [InlineData("EnterBoat", "UI_EnterBoat")]
    public void CoasterAndBoatAreRefusedDuringTheTutorial(string tag, string prompt)
    {
        Park.Load(tutorials: true);
        Park.Enter(tag);

        Assert.False(Park.Named<RectTransform>(prompt).gameObject.activeSelf);
        Assert.Equal("Finish the tutorial first!", UIHandler.Instance.InfoText.text);
    }

    [Theory]
    [InlineData(4, true, false, false)]
    [InlineData(5.5f, true, true, false)]
    [InlineData(7, true, true, true)]
    public void ImpactsSoundThenSplashThenShake(float speed, bool sound, bool particles, bool shake)
    {
        Park.Load();
        // Upward relative speeds of 4, 5.5 and 7 add, in turn, the impact sound, the landing
        // particles and a camera shake, so the particle threshold lies between 4 and 5.5 and the
        // shake threshold between 5.5 and 7.
        P.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, speed, 0) });

        Assert.Equal(sound, AudioManager.Instance.Source.OneShots.Exists(c => c.name == "GroundImpact"));
        Assert.Equal(particles, Park.Named<ParticleSystem>("PS_JumpAndLand").isPlaying);
        Assert.Equal(shake, CameraShaker.Instance.IsShaking);
        if (shake)
        {
            PlayerLoop.RunFrame(5);
            Assert.NotEqual(Vector3.zero, CameraShaker.Instance.transform.localPosition);
            // 55 frames in all, 1.1 s, are expected to outlast the shake, after which the stub
            // shaker drops it.
            PlayerLoop.RunFrame(50);
            Assert.False(CameraShaker.Instance.IsShaking);
        }
    }

    [Fact]
    public void EmotesAndCheersTriggerTheAnimatorAndShowForThreeSeconds()
    {
        Park.Load();
        PlayerPrefs.SetInt("SelectedEmote", 1);
        P.UseEmote();
        P.UseSlideCheer();

        // SelectedEmote 1 is expected to set Emote_2, so the bool names count from 1 while the
        // pref counts from 0.
        Assert.True(P.CharacterAnimator.GetBool("Emote_2"));
        Assert.True(P.CharacterAnimator.GetBool("SlideCheer_1"));
        Assert.True(AudioManager.Instance.Audio_EmoteMusic.isPlaying);
        Assert.Equal(0.5f, AudioManager.Instance.Audio_EmoteMusic.volume);

        PopUpEmotes emotes = P.GetComponent<PopUpEmotes>();
        emotes.ShowEmote(2);
        Assert.Equal("Emote_Heart", emotes.EmoteRenderer.sprite.name);
        // 150 frames are exactly 3 s, with the emote still shown; two more frames pass 3 s and
        // clear it.
        PlayerLoop.RunFrame(150);
        Assert.NotNull(emotes.EmoteRenderer.sprite);
        PlayerLoop.RunFrame(2);
        Assert.Null(emotes.EmoteRenderer.sprite);
    }

    [Fact]
    public void DisableEnableAndResetThePlayer()
    {
        Park.Load();
        P.DisablePlayer(true);
        Assert.True(P.Rb.isKinematic);
        Assert.False(P.CanMove || P.GetComponent<CapsuleCollider>().enabled);
        Stick.Hold(0, 1);
        Assert.Equal(0, Step());

        P.EnablePlayer(true);
        Assert.True(P.CanMove && P.GetComponent<CapsuleCollider>().enabled);
        Assert.False(P.Rb.isKinematic);

        P.DisablePlayer();
        P.ResetPlayer();
        Assert.True(P.CanMove && !P.Grounded && !P.Swimming);
        Assert.False(P.Rb.isKinematic);
        Assert.True(P.CharacterAnimator.GetBool("Reset"));
    }

    [Fact]
    public void ShadowSitsOnTheGroundOrHangsBelowThePlayer()
    {
        Park.Load();
        Transform shadow = Park.Named<Transform>("Shadow");
        PlayerLoop.RunFrame();
        // At the start the shadow is at (0, 0.1, 0); at (100, 40, 0), with no ground expected
        // below, it hangs 1 under the player, at y 39.
        Assert.Equal(new Vector3(0, 0.1f, 0), shadow.position);

        P.Tr.position = new Vector3(100, 40, 0);
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(100, 39, 0), shadow.position);
    }
}
