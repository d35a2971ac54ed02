/*
 * Builds the scenes in code: Register binds each index and name to a builder method, and the
 * builders assemble objects from small helpers that create, parent, tag, hide and wire them.
 * Private serialized fields are filled by reflection, and public fields are assigned directly.
 * Some names given here are looked up elsewhere, such as LoadingText, which the host finds by
 * name, and the PhotonPlayer prefab key, which the network manager instantiates. Park builds the
 * world, player, camera, managers and UI in one pass and adds a fader last.
 */
using System;
using System.Reflection;
using EZCameraShake;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes, built in code with their fields wired as the scene files would wire them. Art is
/// blank: sprites, clips and meshes are empty placeholders.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Indices 1 and 2 share the Park builder, so loading Island gives the same layout under
        // another name.
        SceneManager.Register(0, "Loading", LoadingScreen);
        SceneManager.Register(1, "Waterpark", Park);
        SceneManager.Register(2, "Island", Park);
    }

    /// <summary>
    /// The object is parented without keeping its world position, and then its local position is
    /// set. With no parent, the local position is the world position, and it defaults to the
    /// origin.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// RectTransform is placed ahead of the given components in the list that GameObject receives.
    /// </summary>
    static GameObject UI(string name, Transform parent, params Type[] components) =>
        Make(name, parent, default, Prepend(typeof(RectTransform), components));

    /// <summary>
    /// Returns a new array one longer than rest, with first at index 0. An empty rest yields an
    /// array holding only first.
    /// </summary>
    static Type[] Prepend(Type first, Type[] rest)
    {
        Type[] all = new Type[rest.Length + 1];
        all[0] = first;
        rest.CopyTo(all, 1);
        return all;
    }

    /// <summary>
    /// A BoxCollider is prepended, the tag is set and the collider becomes a trigger, so it reports
    /// overlaps without blocking movement.
    /// </summary>
    static GameObject Trigger(string name, Transform parent, Vector3 position, string tag, params Type[] components)
    {
        GameObject go = Make(name, parent, position, Prepend(typeof(BoxCollider), components));
        go.tag = tag;
        go.GetComponent<BoxCollider>().isTrigger = true;
        return go;
    }

    static Text Label(string name, Transform parent) => UI(name, parent, typeof(Text)).GetComponent<Text>();

    /// <summary>
    /// Deactivates the object and returns the same object, so the call can wrap a creation call.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>Sets a private [SerializeField] field, as the scene file does.</summary>
    static void Wire(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>
    /// These are placeholder assets that carry only a name.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Image and ScreenFader share one object; the image becomes the fader's Fader and starts
    /// black.
    /// </summary>
    static ScreenFader Fader(Transform canvas)
    {
        GameObject go = UI("ScreenFader", canvas, typeof(Image), typeof(ScreenFader));
        ScreenFader fader = go.GetComponent<ScreenFader>();
        fader.Fader = go.GetComponent<Image>();
        fader.Fader.color = Color.black;
        return fader;
    }

    public static void LoadingScreen()
    {
        // Here the fader is made before the other canvas children, so it is the first sibling.
        Transform canvas = Make("Canvas").transform;
        Fader(canvas);

        GameObject loader = UI("Loader", canvas, typeof(MoveToGameScene));
        MoveToGameScene move = loader.GetComponent<MoveToGameScene>();
        // Wire reaches private fields by their exact names. A misspelt name makes GetField return
        // null, and then SetValue throws.
        Wire(move, "loadingProgbar", UI("LoadingBar", canvas, typeof(Slider)).GetComponent<Slider>());
        // The label is named LoadingText because the host looks it up by that name.
        Wire(move, "loadingText", Label("LoadingText", canvas));
        // The pop-up starts inactive, and the host waits for it to turn active before calling
        // GivePermission.
        move.PermissionPopUp = Hidden(UI("PermissionPopUp", canvas));

        UI("ContinueButton", canvas, typeof(Continue));
    }

    public static void Park()
    {
        Transform canvas = Make("Canvas").transform;
        Transform world = Make("World").transform;

        // GROUND, SLOPE AND POOL
        BoxCollider ground = Make("Ground", world, new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>();
        // With its centre at y -0.5, a height of 1 puts the ground's top at y 0, spanning x and z
        // from -20 to 20.
        ground.size = new Vector3(40, 1, 40);
        GameObject slope = Make("Slope", world, new Vector3(-15, 1, 0), typeof(BoxCollider));
        // A 50-degree turn about z tilts the slope block.
        slope.transform.rotation = Quaternion.Euler(0, 0, 50);
        slope.GetComponent<BoxCollider>().size = new Vector3(6, 1, 6);
        // A centre at y -6.5 and a height of 1 put the pool floor's top at y -6. At z 35 and 30
        // units deep, it spans z 20 to 50, meeting the ground's edge at z 20.
        BoxCollider poolFloor = Make("PoolFloor", world, new Vector3(0, -6.5f, 35), typeof(BoxCollider)).GetComponent<BoxCollider>();
        poolFloor.size = new Vector3(30, 1, 30);

        // Centred at y -3 with a height of 6, the water trigger fills y -6 to 0 above the pool
        // floor.
        GameObject water = Trigger("Water", world, new Vector3(0, -3, 35), "Water", typeof(MeshFilter));
        water.GetComponent<BoxCollider>().size = new Vector3(30, 6, 30);
        // Vertex heights -3 and 2.5, offset by the object's y of -3, give world y -6 to -0.5,
        // which runs from the pool floor up to the water plane. The x and z span of ±15 matches
        // the collider.
        water.GetComponent<MeshFilter>().sharedMesh = new Mesh
        {
            name = "WaterVolume",
            vertices = new[] { new Vector3(-15, -3, -15), new Vector3(15, -3, 15), new Vector3(-15, 2.5f, -15), new Vector3(15, 2.5f, 15) },
        };
        // This plane at y -0.5 is handed to CameraEffects as the water surface.
        Transform waterPlane = Make("WaterPlane", world, new Vector3(0, -0.5f, 35)).transform;

        // A RACING SLIDE FROM THE TOWER INTO THE POOL
        Slide slide = Make("BlueSlide", world, default, typeof(Slide)).GetComponent<Slide>();
        // Path points are local to the slide at the origin, running from (0,12,0) down to
        // (0,1,30), which lies inside the pool's z range of 20 to 50.
        slide.Path = new[] { Make("SlideTop", slide.transform, new Vector3(0, 12, 0)).transform, Make("SlideEnd", slide.transform, new Vector3(0, 1, 30)).transform };
        slide.Rider = Make("Rider", slide.transform).transform;
        // GameManager.FinishSlide passes this value to MissionHandler.CheckMission, and it is the
        // same enum as the Blue slide mission below.
        slide.Mission = MissionHandler.MissionEnum.Waterpark_Ride_Blue;
        EnterSlide entry = Trigger("EnterSlide_Blue", world, new Vector3(5, 1, 5), "EnterSlide", typeof(EnterSlide)).GetComponent<EnterSlide>();
        entry.TargetSlide = slide;
        entry.IsRacingSlide = true;
        entry.FinishDistance = 1;

        // PLAYER
        GameObject player = Make("Player", null, new Vector3(0, 1, 0), typeof(Rigidbody), typeof(CapsuleCollider), typeof(PlayerController));
        player.tag = "Player";
        PlayerController pc = player.GetComponent<PlayerController>();
        pc.CanSlide = true;
        pc.PM_Movement = new PhysicMaterial { name = "Movement" };
        pc.PM_Sliding = new PhysicMaterial { name = "Sliding" };
        pc.CharacterAnimator = Make("Boy", player.transform, default, typeof(Animator), typeof(MeshRenderer)).GetComponent<Animator>();
        // LowestPoint sits one unit below the player's start at y 1, so it begins at y 0, the
        // ground's top.
        pc.LowestPoint = Make("LowestPoint", player.transform, new Vector3(0, -1, 0)).transform;
        pc.BreathingBubbles = Make("BreathingBubbles", player.transform, new Vector3(0, 1, 0), typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        pc.SlideObjects = Make("SlideObjects", player.transform);
        pc.CoasterObjects = Make("CoasterObjects", player.transform);
        // The host presses the stick relative to this transform's position, so the drag offset
        // does not depend on the (150,150,0) placement.
        pc.MovementJoystick = Make("Joystick", canvas, new Vector3(150, 150, 0), typeof(Joystick)).GetComponent<Joystick>();
        // PopUpEmotes goes on the player object itself; the return value is not needed here.
        Emotes(player.transform);
        // The coin trigger lies 5 units along z from the player's start.
        Trigger("Coin", world, new Vector3(0, 1, 5), "Coin");
        Make("Shadow", null, new Vector3(0, 0.1f, 0), typeof(Shadow)).GetComponent<Shadow>().Target = player.transform;

        // CAMERA
        GameObject rig = Make("CameraRig", null, new Vector3(0, 4, -6), typeof(CameraMovement), typeof(CameraEffects));
        // At Yaw 0, CameraMovement puts the rig at the player's (0,1,0) plus Offset (0,3,-6),
        // which is (0,4,-6), so the rig starts where it will be placed.
        rig.GetComponent<CameraMovement>().Target = player.transform;
        rig.GetComponent<CameraEffects>().TargetWaterPlane = waterPlane;
        // As a child of the rig, the camera takes on the rig's position and its LookAt rotation.
        GameObject cam = Make("Main Camera", rig.transform, default, typeof(Camera), typeof(CameraShaker));
        // The MainCamera tag is what Unity's Camera.main searches for.
        cam.tag = "MainCamera";

        // MANAGERS
        GameObject managers = Make("Managers");
        GameManager gm = managers.AddComponent<GameManager>();
        // GameManager.AddGold rewrites this object's Text with the stored gold, and its Start
        // calls AddGold(0) to fill the counter at once.
        gm.UI_Gold = Make("GoldCounter", canvas, new Vector3(1200, 680, 0), typeof(Text)).transform;

        AudioManager audio = managers.AddComponent<AudioManager>();
        // One source plays overlapping one-shots; the other plays emote music, whose clip gets
        // replaced.
        audio.Source = Make("AudioSource", managers.transform, default, typeof(AudioSource)).GetComponent<AudioSource>();
        audio.Audio_EmoteMusic = Make("EmoteMusic", managers.transform, default, typeof(AudioSource)).GetComponent<AudioSource>();
        audio.Audio_Coin = Clip("Coin");
        audio.Audio_Click = Clip("Click");
        audio.Audio_GetDiamonds = Clip("GetDiamonds");
        audio.Audio_GroundImpact = Clip("GroundImpact");
        // AudioManager picks from these arrays with Random.Range(0, Length), so each array needs
        // at least one clip.
        audio.Audio_Jump = new[] { Clip("Jump_1"), Clip("Jump_2") };
        audio.Audio_WaterSplash = new[] { Clip("Splash_1"), Clip("Splash_2") };
        audio.Audio_EmoteSongs = new[] { Clip("EmoteSong_1"), Clip("EmoteSong_2") };

        ParticleHandler particles = managers.AddComponent<ParticleHandler>();
        // The order must follow ParticleHandler.PS, with JumpAndLand at 0 and WaterSplash at 1.
        particles.Particles = new[]
        {
            Make("PS_JumpAndLand", world, default, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
            Make("PS_WaterSplash", world, default, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
        };
        UI("UIParticles", canvas, typeof(UIParticleHandler)).GetComponent<UIParticleHandler>().Sprites = new[] { Art("Coin"), Art("Star") };

        // UI
        UIHandler ui = managers.AddComponent<UIHandler>();
        ui.InfoText = Label("InfoText", canvas);
        // Every menu and prompt starts inactive.
        ui.MENU_Settings = Hidden(UI("MENU_Settings", canvas, typeof(SettingsMenu)));
        ui.MENU_SelectMission = Hidden(UI("MENU_SelectMission", canvas));
        ui.MENU_UnlockNewEnvironment = Hidden(UI("MENU_UnlockNewEnvironment", canvas));
        ui.POPUP_RcSpecialOffer = Hidden(UI("POPUP_RcSpecialOffer", canvas));
        ui.UI_EnterSlide = Hidden(UI("UI_EnterSlide", canvas));
        ui.UI_EnterCoaster = Hidden(UI("UI_EnterCoaster", canvas));
        ui.UI_EnterBoat = Hidden(UI("UI_EnterBoat", canvas));
        ui.UI_NextDiscoSong = Hidden(UI("UI_NextDiscoSong", canvas));

        SettingsMenu settings = ui.MENU_Settings.GetComponent<SettingsMenu>();
        // Each settings button gets an Image plus two sprites, the one named _Off at index 0 and
        // the one named _On at index 1.
        settings.Btn_AudioON = SettingsButton("Btn_AudioON", ui.MENU_Settings.transform);
        settings.Btn_AudioOFF = SettingsButton("Btn_AudioOFF", ui.MENU_Settings.transform);
        settings.Btn_NotificationsYes = SettingsButton("Btn_NotificationsYes", ui.MENU_Settings.transform);
        settings.Btn_NotificationsNo = SettingsButton("Btn_NotificationsNo", ui.MENU_Settings.transform);
        UI("PrivacyPolicy", ui.MENU_Settings.transform, typeof(PrivacyPolicy));

        // SKINS AND THE SPECIAL OFFER
        Transform models = Hidden(Make("SkinModels", world)).transform;
        // All skin objects sit under the inactive SkinModels parent, so none shows in the world.
        SkinsHandler skins = managers.AddComponent<SkinsHandler>();
        skins.Skins = Skins(models, "Boat", CG_IAP_Shop.IAP_Items.iap_item_boat_1, CG_IAP_Shop.IAP_Items.iap_item_boat_2);
        skins.RaceBoats = Skins(models, "RaceBoat", CG_IAP_Shop.IAP_Items.iap_item_raceboat_1, CG_IAP_Shop.IAP_Items.iap_item_raceboat_2);
        skins.Characters = Skins(models, "Character", CG_IAP_Shop.IAP_Items.iap_item_character_1, CG_IAP_Shop.IAP_Items.iap_item_character_2);
        // The cart skin reuses iap_item_nospenderoffer1. CG_IAP_Shop.BuyItem treats that ID as the
        // coin offer, and its skin search covers only boats, race boats and characters.
        skins.CoasterCart = Skins(models, "Cart", CG_IAP_Shop.IAP_Items.iap_item_nospenderoffer1);
        managers.AddComponent<CG_IAP_Shop>();
        managers.AddComponent<VideoAdHandler>();
        managers.AddComponent<ShareHandler>();

        Transform popup = ui.POPUP_RcSpecialOffer.transform;
        RemoteConfig_SpecialOffer offer = managers.AddComponent<RemoteConfig_SpecialOffer>();
        offer.OfferImage = UI("OfferImage", popup, typeof(Image)).GetComponent<Image>();
        offer.IapPrice = Label("IapPrice", popup);
        offer.RewardVideosTitle = Label("RewardVideosTitle", popup);
        offer.RvSlider = UI("RvSlider", popup, typeof(Slider)).GetComponent<Slider>();
        // The two arrays run in parallel: inner star i is created as a child of star i.
        offer.RewardVideoStars = new GameObject[3];
        offer.RewardVideoInnerStars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            offer.RewardVideoStars[i] = UI("Star_" + i, popup);
            offer.RewardVideoInnerStars[i] = UI("InnerStar", offer.RewardVideoStars[i].transform);
        }
        offer.CoinPackage = UI("CoinPackage", popup);
        offer.BtnRewardVideos = UI("BtnRewardVideos", popup);
        offer.BtnBuyWithIap = UI("BtnBuyWithIap", popup).transform;

        // NETWORK, DISCO AND PORTAL
        managers.AddComponent<AreaManager>();
        Make("NetworkManager", null, default, typeof(CG_NetworkManager_Photon));
        // The key PhotonPlayer matches the network manager's default AvatarPrefab, which it
        // instantiates on joining a room. The avatar stored here is inactive.
        PhotonNetwork.PrefabPool["PhotonPlayer"] = Avatar(typeof(CG_MultiplayerCharacter_Photon), typeof(PhotonView), typeof(PhotonAnimatorView));
        DiscoHandler disco = Make("Disco", world, new Vector3(-10, 0, 10), typeof(DiscoHandler), typeof(AudioSource)).GetComponent<DiscoHandler>();
        disco.Source = disco.GetComponent<AudioSource>();
        // DiscoHandler.PlaySong indexes Music by song ID, so IDs 0 to 2 are valid here.
        disco.Music = new[] { Clip("Song_1"), Clip("Song_2"), Clip("Song_3") };
        // The floor trigger sits at the disco's own position.
        Trigger("DiscoFloor", disco.transform, default, "NextDiscoSong");
        // Island is the name Register gives scene 2, which Park builds as well.
        Trigger("Portal", world, new Vector3(10, 1, -10), "Portal", typeof(Portal)).GetComponent<Portal>().AreaName = "Island";

        // MISSIONS
        MissionHandler missions = managers.AddComponent<MissionHandler>();
        // The button template is hidden inside the mission list and handed to MissionHandler.
        Transform list = UI("MissionList", ui.MENU_SelectMission.transform).transform;
        GameObject template = Hidden(UI("MissionButton", list, typeof(MissionButton)));
        MissionButton button = template.GetComponent<MissionButton>();
        button.Title = Label("Title", template.transform);
        button.Description = Label("Description", template.transform);
        button.Reward = Label("Reward", template.transform);
        missions.UIButtonTemplate = template;
        // The host logs the text of these two labels once the park has run a few frames.
        GameObject pop = UI("MissionPop", canvas, typeof(Animator));
        missions.MissionPopAni = pop.GetComponent<Animator>();
        missions.MissionPopTitleText = Label("MissionPopTitle", pop.transform);
        missions.MissionPopCoinText = Label("MissionPopCoins", pop.transform);
        // CurrentAmount and MissionReward are left at 0, and the Blue slide entry shares its enum
        // with the slide built above.
        missions.Missions = new[]
        {
            new Mission { MissionTitle = "Coin collector", MissionDescription = "Collect 5 coins", MissionEnum = MissionHandler.MissionEnum.Collect_Coins, Amount = 5 },
            new Mission { MissionTitle = "Blue slide", MissionDescription = "Ride the blue slide", MissionEnum = MissionHandler.MissionEnum.Waterpark_Ride_Blue, Amount = 1 },
            new Mission { MissionTitle = "Coaster", MissionDescription = "Ride the coaster", MissionEnum = MissionHandler.MissionEnum.Waterpark_Ride_Coaster, Amount = 1 },
            new Mission { MissionTitle = "Island hop", MissionDescription = "Jump the boat to island 1", MissionEnum = MissionHandler.MissionEnum.Boat_Jump_Island_1, Amount = 1 },
        };

        // TUTORIALS
        TutorialHandler tutorial = managers.AddComponent<TutorialHandler>();
        tutorial.Screens = new[] { UI("Tutorial_Joystick", canvas), UI("Tutorial_Jump", canvas) };

        LobbyTutorial lobby = managers.AddComponent<LobbyTutorial>();
        lobby.TutorialParent = UI("LobbyTutorial", canvas);
        // Each of the three parts pairs a screen under TutorialParent with a camera point.
        lobby.TutorialParts = new TutorialPart[3];
        // Camera x is 10 * i - 10, so the three points sit at x -10, 0 and 10, all at y 8 and z
        // -10.
        for (int i = 0; i < lobby.TutorialParts.Length; i++)
        {
            lobby.TutorialParts[i] = new TutorialPart
            {
                Screen = UI("LobbyTutorial_" + i, lobby.TutorialParent.transform),
                CameraPosition = Make("LobbyTutorialCamera_" + i, world, new Vector3(10 * i - 10, 8, -10)).transform,
            };
        }

        // NOTIFICATIONS
        NotificationsHandler notifications = managers.AddComponent<NotificationsHandler>();
        // Fills every slot of the array that the component already holds, so each entry starts
        // with empty strings and a default FinTime.
        for (int i = 0; i < notifications.Notifications.Length; i++)
        {
            notifications.Notifications[i] = new NotificationClass();
        }

        // Made after every other canvas child, this fader is the last sibling and so draws over
        // the rest of the UI.
        Fader(canvas);
    }

    /// <summary>
    /// Builds one skin per ID, numbered from 1. For kind Boat with two IDs, this gives Boat_1
    /// priced "1,99" and Boat_2 priced "2,99", each with one object under models and a sprite of
    /// the same name.
    /// </summary>
    static Skin[] Skins(Transform models, string kind, params CG_IAP_Shop.IAP_Items[] ids)
    {
        Skin[] skins = new Skin[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            string name = kind + "_" + (i + 1);
            skins[i] = new Skin { Go = new[] { Make(name, models) }, IAP_ID = ids[i], IAPprice = (i + 1) + ",99", SkinSprite = Art(name) };
        }
        return skins;
    }

    /// <summary>
    /// A networked avatar, inactive: the character script and its entries, named like the player's
    /// character and the skins' first objects.
    /// </summary>
    public static GameObject Avatar(Type character, params Type[] network)
    {
        // Animator comes first, followed by the network components, and the object is deactivated
        // before the character script is added and wired.
        GameObject avatar = Hidden(Make(character.Name, null, default, Prepend(typeof(Animator), network)));
        Emotes(avatar.transform);
        Component script = avatar.AddComponent(character);
        GameObject[] chars = Entries(avatar.transform, "Boy", "Girl");
        // chars holds Boy and Girl, Slides holds the two boat entries and Carts holds one cart,
        // all of them children of the avatar.
        Wire(script, "chars", chars);
        Wire(script, "Slides", Entries(avatar.transform, "Boat_1", "Boat_2"));
        Wire(script, "Carts", Entries(avatar.transform, "Cart_1"));
        Wire(script, "CurrentAni", avatar.GetComponent<Animator>());
        return avatar;
    }

    /// <summary>
    /// Makes one child per name, in order, each with an Animator and a MeshRenderer.
    /// </summary>
    static GameObject[] Entries(Transform owner, params string[] names) =>
        Array.ConvertAll(names, n => Make(n, owner, default, typeof(Animator), typeof(MeshRenderer)));

    /// <summary>
    /// The Emote child sits 2.5 units above the owner and carries the renderer for three
    /// placeholder sprites.
    /// </summary>
    static PopUpEmotes Emotes(Transform owner)
    {
        PopUpEmotes emotes = owner.gameObject.AddComponent<PopUpEmotes>();
        emotes.EmoteTransform = Make("Emote", owner, new Vector3(0, 2.5f, 0), typeof(SpriteRenderer)).transform;
        emotes.EmoteRenderer = emotes.EmoteTransform.GetComponent<SpriteRenderer>();
        emotes.EmoteSprites = new[] { Art("Emote_Wave"), Art("Emote_Laugh"), Art("Emote_Heart") };
        return emotes;
    }

    /// <summary>
    /// Returns the Image so the settings menu holds the button's image.
    /// </summary>
    static Image SettingsButton(string name, Transform menu)
    {
        GameObject go = UI(name, menu, typeof(Image), typeof(SpriteSwap), typeof(UIScaler));
        go.GetComponent<SpriteSwap>().sprites = new[] { Art(name + "_Off"), Art(name + "_On") };
        return go.GetComponent<Image>();
    }
}
