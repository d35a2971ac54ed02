/*
 * Moves a Rigidbody character from joystick and cross-platform axis input, and tracks its
 * grounded, sliding, air-jump and swimming states. Update turns the body toward the
 * camera-relative input, ramps a speed value and probes the ground with raycasts. FixedUpdate then
 * moves the body forward by that speed and, in water, eases it toward a target depth. Trigger
 * callbacks react to tagged objects such as coins, boosts, slide and boat entrances and water by
 * calling shared singletons for UI, audio, missions and game state. Other scripts read the public
 * flags through the static Instance and call Jump, the emote methods, race steering and the enable
 * and disable methods; Start must run before Update and FixedUpdate because it caches the
 * Rigidbody and collider.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;


public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several controllers wake, the last one wins, and other scripts such as
    /// PopUpEmotes and Portal reach the player through it.
    /// </summary>
    public static PlayerController Instance;

    /// <summary>
    /// When false, SetSliding ignores every call, both to start and to stop sliding.
    /// </summary>
    public bool CanSlide;
    public float MaxSpeed = 3.0f;
    public float Acceleration = 1.0f;
    /// <summary>
    /// Multiplied by 100 to give the turn limit in degrees per second, so the default 3.5 allows
    /// 350 degrees per second.
    /// </summary>
    public float RotationSpeed = 3.5f;
    /// <summary>
    /// Doubled before being applied as an upward impulse, so the default 1 gives an impulse of 2.
    /// </summary>
    public float JumpForce = 1f;
    /// <summary>
    /// Sliding starts on ground steeper than this many degrees and stops only below 60 percent of
    /// it, so with 40 the band from 24 to 40 keeps whichever state is current.
    /// </summary>
    public float SlideAngle = 40;
    /// <summary>
    /// Rate factor for the per-step lerp toward SwimmingHeight in FixedUpdate.
    /// </summary>
    public float buoyancy = 5f;

    public bool Grounded;
    /// <summary>
    /// Armed after 0.25 s of being grounded, or while swimming within 0.25 of the surface; Jump
    /// clears it.
    /// </summary>
    public bool JumpReady;
    /// <summary>
    /// Becomes true 0.5 s after leaving the ground while CanAirJump holds, allowing one jump in the
    /// air.
    /// </summary>
    public bool AirJumpReady;
    public bool Sliding;
    public bool Swimming;
    public bool Carrying;
    /// <summary>
    /// When false, Jump does nothing and FixedUpdate skips all movement; DisablePlayer and
    /// EnablePlayer toggle it.
    /// </summary>
    public bool CanMove = true;

    /// <summary>
    /// Set by entering a Water or WaterPlane trigger and cleared by leaving a Water trigger;
    /// swimming also requires being at or below the camera effects' water plane.
    /// </summary>
    public bool IsInWater;

    /// <summary>
    /// Result of the downward raycast each frame; unlike Grounded it is also set while swimming,
    /// where it stops downward swim input from lowering the target depth.
    /// </summary>
    public bool GroundBelow;
    /// <summary>
    /// Updated only while swimming; it blocks upward swim input and the drift toward the surface
    /// when something is overhead.
    /// </summary>
    public bool GroundAbove;

    public CG_MultiplayerCharacter_Photon MultiplayerCharacter;

    /// <summary>
    /// PM_Movement is used on the ground and in water, PM_Sliding while sliding and while airborne.
    /// </summary>
    public PhysicMaterial PM_Movement;
    public PhysicMaterial PM_Sliding;

    [HideInInspector]
    public Transform Tr;
    Transform CarryingObjectTransform;

    [HideInInspector]
    public Rigidbody Rb;
    CapsuleCollider MainCollider;

    // MOVEMENT
    public Joystick MovementJoystick;

    public Animator CharacterAnimator;
    public Transform LowestPoint;
    public ParticleSystem BreathingBubbles;

    public GameObject SlideObjects;
    public GameObject CoasterObjects;

    /// <summary>
    /// Set to true on each grounded frame and cleared by an air jump or by entering water; it gates
    /// the air-jump timer.
    /// </summary>
    bool CanAirJump;
    /// <summary>
    /// Angle in degrees between world up and the last ground normal hit; it keeps its old value
    /// while airborne.
    /// </summary>
    float GroundAngle;
    float AirJumpTimer;
    /// <summary>
    /// Height at the end of the previous Update, compared with the current height to detect going
    /// downhill.
    /// </summary>
    float OldHeight;
    /// <summary>
    /// Forward speed before scaling by joystick power; it changes by Acceleration once per Update,
    /// not scaled by frame time, and is kept at zero or above.
    /// </summary>
    float CurrentSpeed;

    /// <summary>
    /// World height of the highest vertex of the last water trigger entered.
    /// </summary>
    float SwimmingSurfaceHeight;
    /// <summary>
    /// Target vertical position while swimming, moved by the SwimmingHeight axis and kept at least
    /// 0.1 below the surface.
    /// </summary>
    float SwimmingHeight;

    /// <summary>
    /// Time spent grounded while JumpReady is false; it re-arms the jump after 0.25 s.
    /// </summary>
    float JumpTimer = 0f;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Tr = transform;
        // Because Rb and MainCollider are cached here, DisablePlayer and EnablePlayer fetch Rb
        // themselves in case they run earlier.
        Rb = GetComponent<Rigidbody>();
        MainCollider = GetComponent<CapsuleCollider>();
        SlideObjects.SetActive(false);
        CoasterObjects.SetActive(false);

        MainCollider.material = PM_Movement;
        OldHeight = Tr.position.y;
    }

    /// <summary>
    /// Swaps the collider's physic material along with the sliding flag, and skips both when
    /// CanSlide is false.
    /// </summary>
    public void SetSliding(bool SET)
    {
        if (CanSlide == false)
        {
            return;
        }

        Sliding = SET;

        if (SET == true)
        {
            MainCollider.material = PM_Sliding;
        }
        else
        {
            MainCollider.material = PM_Movement;
        }
    }

    public void TryInteract()
    {
    }

    /// <summary>
    /// Tries a grounded or surface jump first, then a single air jump. The tutorial is told about
    /// the attempt before either is checked, so it advances even when no jump happens.
    /// </summary>
    public void Jump()
    {
        if (CanMove == false)
        {
            return;
        }

        TutorialHandler.Instance.NextTutorialStage(TutorialHandler.TutorialStates.Jump);

        if (JumpReady == true)
        {
            JumpReady = false;

            // Gravity is turned back on in case swimming had disabled it.
            Rb.useGravity = true;
            // Zeroing vertical velocity first makes every jump the same height, whether the body
            // was falling or rising.
            Rb.velocity = new Vector3(Rb.velocity.x, 0, Rb.velocity.z);
            Rb.AddForce(Vector3.up * JumpForce * 2, ForceMode.Impulse);
            CharacterAnimator.SetTrigger("Jump");

            if (MultiplayerCharacter != null)
            {
                // The multiplayer character's current animation object gets the same trigger.
                MultiplayerCharacter.CurrentAni.GetComponent<Animator>().SetTrigger("Jump");
            }


            ParticleHandler.Instance.SpawnParticles(ParticleHandler.PS.JumpAndLand, LowestPoint.position);
            AudioManager.Instance.PlayRandomSingleShot(AudioManager.Instance.Audio_Jump);
        }
        else if (Grounded == false && Swimming == false && AirJumpReady == true && JumpReady == false)
        {
            // An air jump consumes both flags; CanAirJump stays false until the next grounded
            // frame, so the timer cannot re-arm a second air jump.
            AirJumpReady = false;
            CanAirJump = false;
            Rb.useGravity = true;
            Rb.velocity = new Vector3(Rb.velocity.x, 0, Rb.velocity.z);
            Rb.AddForce(Vector3.up * JumpForce * 2, ForceMode.Impulse);
            CharacterAnimator.SetTrigger("Jump");

            if (MultiplayerCharacter != null)
            {
                MultiplayerCharacter.CurrentAni.GetComponent<Animator>().SetTrigger("Jump");
            }

            ParticleHandler.Instance.SpawnParticles(ParticleHandler.PS.JumpAndLand, LowestPoint.position);
            AudioManager.Instance.PlayRandomSingleShot(AudioManager.Instance.Audio_Jump);
        }
    }

    /// <summary>
    /// Camera-relative move direction, recomputed each Update and used only to pick the facing
    /// angle.
    /// </summary>
    Vector3 _moveDir = Vector3.zero;
    private void Update()
    {
        // JOYSTICK HANDLING

        float h = CrossPlatformInputManager.GetAxis("Horizontal");
        float v = CrossPlatformInputManager.GetAxis("Vertical");
        float s = CrossPlatformInputManager.GetAxis("SwimmingHeight");


        // INPUT
        Vector3 MovementTempInput = new Vector3(h, 0, v);
        // Reshapes horizontal input: h = 1 gives 0.001 × 1500 = 1.5 plus 0.5 = 2, while h = 0.5
        // gives about 0.039 plus 0.25 ≈ 0.29, so small deflections turn gently and full deflection
        // turns strongly; h = 0 skips both branches and keeps x at 0.
        float DirectionPowr = .001f * Mathf.Pow(1500, Mathf.Abs(h));

        if (h > 0)
            MovementTempInput = new Vector3(DirectionPowr + h / 2, 0, v);
        else if (h < 0)
            MovementTempInput = new Vector3(-(DirectionPowr + (Mathf.Abs(h / 2))), 0, v);

        // OUTPUT
        _moveDir = Camera.main.transform.TransformDirection(MovementTempInput);

        _moveDir.y = 0;

        // Steering and acceleration depend on the joystick's Power, not on the axes, which only
        // set the direction.
        if (MovementJoystick.Power > 0 && CanMove == true)
        {
            // CAMERA ROTATION OFFSET HANDLING
            AudioManager.Instance.Audio_EmoteMusic.volume = 0;
            CameraMovement.Instance.MouseDown = false;

            // Atan2(-x, z) paired with the downward axis gives yaw about world up; for example,
            // direction (1, 0, 0) gives −90° about −Y, which faces +X.
            float RotationTowardsTarget = Mathf.Atan2(-_moveDir.x, _moveDir.z);
            RotationTowardsTarget *= Mathf.Rad2Deg;

            // GET ROTATION FROM DIRECTION //
            Quaternion targetRotation = Quaternion.AngleAxis(RotationTowardsTarget, new Vector3(0, -1, 0));

            // ROTATE TO YOUR TARGET DIRECTION //
            Tr.rotation = Quaternion.RotateTowards(Tr.rotation, targetRotation, RotationSpeed * 100 * Time.deltaTime);

            // The condition reduces to not sliding, so speed grows on the ground, in the air and
            // in water alike.
            if (Sliding == false && (Grounded == true || Grounded == false || Swimming == true))
                CurrentSpeed += Acceleration;

            TutorialHandler.Instance.NextTutorialStage(TutorialHandler.TutorialStates.Joystick);
        }
        else
        {
            // Without power, speed falls by Acceleration each frame; with defaults of 1 it drops
            // from 3 to 0 in three frames.
            CurrentSpeed -= Acceleration;
        }

        // SLIDING
        if (GroundAngle > SlideAngle && CanSlide == true)
        {
            if (Swimming == false)
            {
                if (Rb.velocity.magnitude < 3 || Tr.position.y < OldHeight)
                {
                    if (Sliding == false)
                    {
                        SetSliding(true);
                    }
                }
            }
        }

        // Speed is capped at MaxSpeed times Power, for example 3 × 0.5 = 1.5; the second branch
        // only matters when Power is above 1, where MaxSpeed alone caps it. With zero Power no cap
        // applies, but speed is already falling.
        if (MovementJoystick.Power != 0)
        {
            if (CurrentSpeed > MaxSpeed * MovementJoystick.Power)
            {
                CurrentSpeed = MaxSpeed * MovementJoystick.Power;
            }
            else if (CurrentSpeed > MaxSpeed)
            {
                CurrentSpeed = MaxSpeed;
            }
        }

        // Floors the decrement from the idle branch.
        if (CurrentSpeed <= 0)
        {
            CurrentSpeed = 0;
        }

        // GROUND RAYCAST
        RaycastHit GroundHit;

        // The ray from the transform's position reaches 0.3 past half the capsule height; while
        // swimming, a hit sets only GroundBelow and GroundAngle, not Grounded.
        if (Physics.Raycast(Tr.position, -Vector3.up, out GroundHit, MainCollider.height / 2 + .3f))
        {
            if (Swimming == false)
            {
                Grounded = true;

                // RESET AIR-JUMP
                CanAirJump = true;
                AirJumpTimer = 0;

                // Restores the walking material after landing, since airborne frames switched to
                // PM_Sliding.
                if (Sliding == false && MainCollider.material != PM_Movement)
                {
                    MainCollider.material = PM_Movement;
                }
            }

            GroundBelow = true;
            // 0 on flat ground and 90 on a vertical wall.
            GroundAngle = Vector3.Angle(Vector3.up, GroundHit.normal);

            // IF GROUND ANGLE TOO LOW - STOP SLIDING
            if (GroundAngle < SlideAngle * .6f && Sliding == true)
            {
                SetSliding(false);
            }
        }
        else
        {
            Grounded = false;
            GroundBelow = false;

            // While airborne the collider uses PM_Sliding. It returns to PM_Movement on the ground
            // unless sliding, or in water.
            if (MainCollider.material != PM_Sliding)
            {
                MainCollider.material = PM_Sliding;
            }

            if (CanAirJump == true)
            {
                AirJumpTimer += Time.deltaTime;

                // An air jump becomes possible half a second after leaving the ground, whether by
                // walking off a ledge or by a grounded jump.
                if (AirJumpTimer > .5f)
                {
                    AirJumpReady = true;
                }
            }
        }

        // Clears the flag directly rather than through SetSliding, so CanSlide cannot block it;
        // the material is already PM_Sliding from the airborne branch.
        if (Grounded == false)
        {
            Sliding = false;
        }

        // SWIMMING
        if (IsInWater == true)
        {
            // Swims only while the transform is at or below the water plane; above it, gravity
            // returns.
            if (CameraEffects.Instance.TargetWaterPlane.position.y >= Tr.position.y)
            {
                if (Swimming == false)
                {
                    SetSliding(false);

                    Grounded = false;
                    Swimming = true;

                    JumpReady = false;
                    CanAirJump = false;

                    // ARRIVED IN WATER
                    CurrentSpeed = 0;
                    // Vertical velocity at entry sets the starting depth: the target drops by a
                    // third of its magnitude, for example −4.5 gives 1.5 below the entry point,
                    // and when that third exceeds 2 it drops by 1.
                    float UpSpeed = Rb.velocity.y;

                    // All velocity is removed so the buoyancy lerp in FixedUpdate alone moves the
                    // body.
                    Rb.velocity = Vector3.zero;

                    if (Mathf.Abs(UpSpeed / 3) > 2)
                    {
                        SwimmingHeight = Rb.position.y - 1;
                    }
                    else
                    {
                        SwimmingHeight = Rb.position.y - Mathf.Abs(UpSpeed / 3);
                    }
                }

                Swimming = true;
                // Gravity stays off while swimming, and FixedUpdate supplies the vertical motion.
                Rb.useGravity = false;
            }
            else
            {
                Swimming = false;
                Rb.useGravity = true;
            }
        }
        else
        {
            Swimming = false;

            if (BreathingBubbles.isPlaying)
            {
                BreathingBubbles.Stop();
            }
        }

        if (Swimming == true)
        {
            // ABOVE RAYCAST
            RaycastHit AboveHit;


            if (Physics.Raycast(Tr.position, Vector3.up, out AboveHit, MainCollider.height / 2 + .3f))
            {
                GroundAbove = true;
            }
            else
            {
                GroundAbove = false;
            }

            // Something overhead cancels upward swim input.
            if (GroundAbove && s > 0)
            {
                s = 0;
            }


            // The swim axis moves the target 5 units per second, so full input for 0.2 s raises it
            // by 1.
            SwimmingHeight += (s * Time.deltaTime * 5f);

            // With ground below, downward input is undone right after being applied, so the target
            // does not sink into the floor.
            if (GroundBelow && s < 0)
            {
                SwimmingHeight -= (s * Time.deltaTime * 5f);
            }

            if (SwimmingHeight > SwimmingSurfaceHeight - .1f)
            {
                SwimmingHeight = SwimmingSurfaceHeight - .1f;
            }

            // With open water above, the target is slowly pulled toward the surface; a t of
            // deltaTime/20 closes about 0.0008 of the gap per frame at 60 fps.
            if (GroundAbove == false)
            {
                SwimmingHeight = Mathf.Lerp(SwimmingHeight, SwimmingSurfaceHeight, Time.deltaTime / 20f);
            }

            // Bubbles play while the target is more than 1 below the surface.
            if (SwimmingHeight < SwimmingSurfaceHeight - 1)
            {
                if (BreathingBubbles.isPlaying == false)
                {
                    BreathingBubbles.Play();
                }
            }
            else
            {
                if (BreathingBubbles.isPlaying)
                {
                    BreathingBubbles.Stop();
                }
            }

            // A jump out of the water is allowed only within 0.25 of the surface; deeper, both
            // jump flags are cleared.
            if (Mathf.Abs(Tr.position.y - SwimmingSurfaceHeight) < .25f)
            {
                JumpReady = true;
            }
            else
            {
                JumpReady = false;
                CanAirJump = false;
            }

            if (MainCollider.material != PM_Movement)
            {
                MainCollider.material = PM_Movement;
            }
        }

        // Stored after all checks so that the next frame's slide test can tell whether the body
        // went down.
        OldHeight = Tr.position.y;

        // ANIMATOR VALUES

        CharacterAnimator.SetFloat("Movement", (CurrentSpeed / MaxSpeed));
        CharacterAnimator.SetBool("Grounded", Grounded);
        CharacterAnimator.SetBool("Swimming", Swimming);
        CharacterAnimator.SetBool("Sliding", Sliding);

        // RESET JUMP
        if (JumpReady == false && Grounded == true)
        {
            // The timer counts only grounded frames, so a landing re-arms the jump after 0.25 s on
            // the ground.
            JumpTimer += Time.deltaTime;

            if (JumpTimer > .25f)
            {
                JumpTimer = 0;
                JumpReady = true;
            }
        }

        // RACER HANDLING

        if (GameManager.Instance.CurrentSlide != null)
        {
            if (GameManager.Instance.IsRacing)
            {
                float PushForce = Time.deltaTime * 2;

                if (RaceRightDown == true)
                {
                    Tr.localPosition = new Vector3(Tr.localPosition.x, Tr.localPosition.y, Tr.localPosition.z - PushForce);

                    if (Tr.localPosition.z < -1.25f)
                    {
                        Tr.localPosition = new Vector3(Tr.localPosition.x, Tr.localPosition.y, -1.25f);
                    }
                }
                else if (RaceLeftDown == true)
                {
                    Tr.localPosition = new Vector3(Tr.localPosition.x, Tr.localPosition.y, Tr.localPosition.z + PushForce);

                    if (Tr.localPosition.z > 1.25f)
                    {
                        Tr.localPosition = new Vector3(Tr.localPosition.x, Tr.localPosition.y, 1.25f);
                    }
                }
                else
                {
                    Tr.localPosition = new Vector3(Tr.localPosition.x, Tr.localPosition.y, Mathf.Lerp(Tr.localPosition.z, 0f, PushForce));
                }
            }
        }
    }

    /// <summary>
    /// Skipped while the game is paused or when CanMove is false.
    /// </summary>
    void FixedUpdate()
    {
        if (GameManager.Instance.Paused == true) { return; }
        if (CanMove == false) { return; }


        // MOVEMENT //
        Rb.MovePosition(Rb.position + Tr.forward * (CurrentSpeed * MovementJoystick.Power) * Time.deltaTime);

        if (Swimming == true)
        {
            // In water, horizontal velocity is dropped and the body eases toward SwimmingHeight by
            // deltaTime × buoyancy per step, for example 0.02 × 5, a tenth of the gap, for a 0.02
            // s step.
            Rb.velocity = new Vector3(0, Rb.velocity.y, 0);
            Rb.MovePosition(Vector3.Lerp(Rb.position, new Vector3(Rb.position.x, SwimmingHeight, Rb.position.z), Time.deltaTime * buoyancy));
        }
    }

    /// <summary>
    /// Each tag check is independent; the prompt tags act only when no slide is current, while the
    /// water block always runs.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MissionCheckpoint"))
        {
            // Checkpoints are told apart by GameObject name, so the scene objects must keep these
            // exact names.
            if(other.name == "Checkpoint_Island_1")
            {
                MissionHandler.Instance.CheckMission(MissionHandler.MissionEnum.Boat_Jump_Island_1);
            }

            if (other.name == "Checkpoint_Island_2")
            {
                MissionHandler.Instance.CheckMission(MissionHandler.MissionEnum.Boat_Jump_Island_2);
            }

            if (other.name == "Checkpoint_Pier")
            {
                MissionHandler.Instance.CheckMission(MissionHandler.MissionEnum.Boat_Jump_PierLightHouse);
            }
        }



        if (other.CompareTag("Teleport"))
        {
            other.GetComponent<Teleport>().TeleportPlayer();
        }

        if (other.CompareTag("Coin"))
        {
            // The coin is deactivated rather than destroyed, so it counts once until something
            // reactivates it.
            other.gameObject.SetActive(false);

            Vector3 ScreenPoint = Camera.main.WorldToScreenPoint(Tr.position);
            // Random.Range with ints excludes the maximum, so 5 to 14 coin particles fly from the
            // player's screen position toward the gold display.
            UIParticleHandler.Instance.ShowParticles(UIParticleHandler.sprites.Coin, Random.Range(5, 15), new Vector2(ScreenPoint.x, ScreenPoint.y), GameManager.Instance.UI_Gold);

            MissionHandler.Instance.CheckMission(MissionHandler.MissionEnum.Collect_Coins);

            GameManager.Instance.AddGold(2);
            AudioManager.Instance.PlayCoinSound(2);
        }

        if (other.CompareTag("Speedup"))
        {
            other.gameObject.SetActive(false);
            Vector3 ScreenPoint = Camera.main.WorldToScreenPoint(Tr.position);

            UIParticleHandler.Instance.ShowParticles(UIParticleHandler.sprites.Star, Random.Range(5, 15), new Vector2(ScreenPoint.x, ScreenPoint.y), GameManager.Instance.UI_Gold);
            GameManager.Instance.CurrentSlide.speed += 2;
            AudioManager.Instance.playSingleShot(AudioManager.Instance.Audio_GetDiamonds);
        }

        if (GameManager.Instance.CurrentSlide == null)
        {
            if (other.CompareTag("EnterCoaster"))
            {
                if (TutorialHandler.Instance.Tutorial == false)
                {
                    UIHandler.Instance.ShowUI(UIHandler.Instance.UI_EnterCoaster);
                    UIHandler.Instance.ShowInfoText("Tap to enter the coaster!");

                    // SET SELECTED SLIDE
                    GameManager.Instance.SelectedSlide = other.GetComponent<EnterSlide>().TargetSlide;
                    // Slide settings are copied from the trigger's EnterSlide so that GameManager
                    // holds the choice while the prompt is shown.
                    GameManager.Instance.IsRacing = other.GetComponent<EnterSlide>().IsRacingSlide;
                    GameManager.Instance.IsRollerCoaster = other.GetComponent<EnterSlide>().IsRollerCoaster;
                    GameManager.Instance.SlideFinishDistance = other.GetComponent<EnterSlide>().FinishDistance;
                }
                else
                {
                    UIHandler.Instance.ShowInfoText("Finish the tutorial first!");
                }
            }

            if (other.CompareTag("EnterBoat"))
            {
                if (TutorialHandler.Instance.Tutorial == false)
                {
                    UIHandler.Instance.ShowUI(UIHandler.Instance.UI_EnterBoat);
                    UIHandler.Instance.ShowInfoText("Tap to use the boat!");
                }
                else
                {
                    UIHandler.Instance.ShowInfoText("Finish the tutorial first!");
                }
            }

            if (other.CompareTag("UnlockEnvironment"))
            {
                UIHandler.Instance.ShowUI(UIHandler.Instance.MENU_UnlockNewEnvironment);
                UIHandler.Instance.ShowInfoText("Unlock New Environment!");
            }

            if (other.CompareTag("EnterSlide"))
            {
                UIHandler.Instance.ShowUI(UIHandler.Instance.UI_EnterSlide);
                UIHandler.Instance.ShowInfoText("Enter Slide!");
            
                // SET SELECTED SLIDE
                GameManager.Instance.SelectedSlide = other.GetComponent<EnterSlide>().TargetSlide;
                GameManager.Instance.IsRacing = other.GetComponent<EnterSlide>().IsRacingSlide;
                GameManager.Instance.IsRollerCoaster = other.GetComponent<EnterSlide>().IsRollerCoaster;
                GameManager.Instance.SlideFinishDistance = other.GetComponent<EnterSlide>().FinishDistance;
            }

            if (other.CompareTag("NextDiscoSong"))
            {
                UIHandler.Instance.ShowUI(UIHandler.Instance.UI_NextDiscoSong);
                UIHandler.Instance.ShowInfoText("Change the song!");
            }
        }

        // Start swimming
        if (other.CompareTag("Water") || other.CompareTag("WaterPlane"))
        {
            Debug.Log("Enter Water");
            ParticleHandler.Instance.SpawnParticles(ParticleHandler.PS.WaterSplash, LowestPoint.position);

            // Splash particles play on every water trigger entry, but the sound plays only when
            // the player was not already in water.
            if (IsInWater == false)
            {
                AudioManager.Instance.PlayRandomSingleShot(AudioManager.Instance.Audio_WaterSplash);
            }

            IsInWater = true;
            GameManager.Instance.IsRacing = false;
            // The surface height comes from the highest mesh vertex, so the water trigger needs a
            // MeshFilter.
            SwimmingSurfaceHeight = getHeighestVertice(other.transform);

            // Entering water ends racing and the current slide.
            GameManager.Instance.FinishSlide();
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Each prompt shown on entry is hidden again and the info text is cleared.
        if (other.CompareTag("NextDiscoSong"))
        {
            UIHandler.Instance.HideUI(UIHandler.Instance.UI_NextDiscoSong);

            UIHandler.Instance.ShowInfoText(string.Empty);
        }

        if (other.CompareTag("EnterSlide"))
        {
            UIHandler.Instance.HideUI(UIHandler.Instance.UI_EnterSlide);

            UIHandler.Instance.ShowInfoText(string.Empty);
        }

        if (other.CompareTag("UnlockEnvironment"))
        {
            UIHandler.Instance.HideUI(UIHandler.Instance.MENU_UnlockNewEnvironment);

            UIHandler.Instance.ShowInfoText(string.Empty);
        }

        if (other.CompareTag("EnterCoaster"))
        {
            UIHandler.Instance.HideUI(UIHandler.Instance.UI_EnterCoaster);

            UIHandler.Instance.ShowInfoText(string.Empty);
        }

        if (other.CompareTag("EnterBoat"))
        {
            UIHandler.Instance.HideUI(UIHandler.Instance.UI_EnterBoat);

            UIHandler.Instance.ShowInfoText(string.Empty);
        }

        if (other.CompareTag("Water"))
        {
            IsInWater = false;

            // Rb can still be null if this fires before Start.
            if (Rb != null)
            {
                Rb.useGravity = true;
            }

            Debug.Log("Use gravity false");
        }
    }

    /// <summary>
    /// The thresholds stack on impact speed: above 3 plays a sound, above 5 adds particles and
    /// above 6 also shakes the camera, so 5.5 gives sound and particles only.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        // PLAY GROUND IMPACT
        if (collision.relativeVelocity.magnitude > 3)
        {
            AudioManager.Instance.playSingleShot(AudioManager.Instance.Audio_GroundImpact);
        }

        // SHOW JUMP AND LAND PARTICLES
        if (collision.relativeVelocity.magnitude > 5)
        {
            ParticleHandler.Instance.SpawnParticles(ParticleHandler.PS.JumpAndLand, LowestPoint.position);
        }

        // SHAKE CAMERA
        if (collision.relativeVelocity.magnitude > 6)
        {
            EZCameraShake.CameraShaker.Instance.Shake(EZCameraShake.CameraShakePresets.Bump);
        }
    }

    /// <summary>
    /// Finds the mesh vertex furthest along world up. World up is turned into mesh-local space, a
    /// plane through the local origin with that normal measures each vertex's signed height, and
    /// the winner is turned back into world space. An empty vertex array leaves the local origin,
    /// which returns the transform's own height.
    /// </summary>
    float getHeighestVertice(Transform Tra)
    {
        Vector3 localDirection = Tra.InverseTransformDirection(Vector3.up).normalized;
        Plane plane = new Plane(localDirection, Vector3.zero);
        var verts = Tra.GetComponent<MeshFilter>().sharedMesh.vertices;
        var maxDistance = float.NegativeInfinity;
        Vector3 crestVertex = Vector3.zero;
        for (int i = 0; i < verts.Length; i++)
        {
            float distance = plane.GetDistanceToPoint(verts[i]);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                crestVertex = verts[i];
            }
        }

        Vector3 worldMaxVertexPos = Tra.TransformPoint(crestVertex);
        return worldMaxVertexPos.y;
    }

    /// <summary>
    /// Fires Emote_N, where N is the stored SelectedEmote index plus one, so index 0 fires Emote_1;
    /// it does nothing while swimming. Update zeroes the emote music volume set here once the
    /// player moves.
    /// </summary>
    public void UseEmote()
    {
        if (Swimming)
        {
            return;
        }

        Debug.Log(PlayerPrefs.GetInt("SelectedEmote"));

        CharacterAnimator.SetTrigger("Emote_" + (PlayerPrefs.GetInt("SelectedEmote") + 1));

        if (MultiplayerCharacter != null)
        {
            MultiplayerCharacter.CurrentAni.GetComponent<Animator>().SetTrigger("Emote_" + (PlayerPrefs.GetInt("SelectedEmote") + 1));
        }

        if (AudioManager.Instance.Muted == false)
        {
            AudioManager.Instance.PlayRandomEmoteSong();
            AudioManager.Instance.Audio_EmoteMusic.volume = .5f;
        }
    }

    /// <summary>
    /// Has the same swimming guard as UseEmote and fires a fixed cheer trigger on both animators.
    /// </summary>
    public void UseSlideCheer()
    {
        if (Swimming)
        {
            return;
        }

        CharacterAnimator.SetTrigger("SlideCheer_1");

        if (MultiplayerCharacter != null)
        {
            MultiplayerCharacter.CurrentAni.GetComponent<Animator>().SetTrigger("SlideCheer_1");
        }
    }

    /// <summary>
    /// Returns movement flags, timers and heights to zero and makes the body dynamic again; the
    /// jump stays disarmed until 0.25 s grounded, and IsInWater and the collider material are left
    /// as they are.
    /// </summary>
    public void ResetPlayer()
    {
        CharacterAnimator.SetTrigger("Reset");

        if (MultiplayerCharacter != null)
        {
            MultiplayerCharacter.CurrentAni.GetComponent<Animator>().SetTrigger("Reset");
        }

        Grounded = false;
        JumpReady = false;
        AirJumpReady = false;
        Sliding = false;
        Swimming = false;
        Carrying = false;
        CanMove = true;

        CanAirJump = false;

        GroundBelow = false;
        GroundAbove = false;

        AirJumpTimer = 0;
        OldHeight = 0;
        CurrentSpeed = 0;
        SwimmingSurfaceHeight = 0;
        SwimmingHeight = 0;
        Rb.isKinematic = false;
    }

    /// <summary>
    /// Held state of the race steering buttons, read each Update while racing.
    /// </summary>
    bool RaceLeftDown;
    bool RaceRightDown;

    public void SetRaceLeft(bool SET)
    {
        RaceLeftDown = SET;
    }

    public void SetRaceRight(bool SET)
    {
        RaceRightDown = SET;
    }

    /// <summary>
    /// Freezes the body by making it kinematic and blocks input; with IncludeColliders it also
    /// disables every collider on this GameObject, which stops its triggers and collisions.
    /// </summary>
    public void DisablePlayer(bool IncludeColliders = false)
    {
        if (Rb == null)
        {
            Rb = GetComponent<Rigidbody>();
        }

        Rb.isKinematic = true;
        CanMove = false;

        if (IncludeColliders == true)
        {
            Collider[] Colliders = GetComponents<Collider>();

            for (int i = 0; i < Colliders.Length; i++)
            {
                Colliders[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Undoes DisablePlayer; colliders are re-enabled only when IncludeColliders is passed.
    /// </summary>
    public void EnablePlayer(bool IncludeColliders = false)
    {
        if (Rb == null)
        {
            Rb = GetComponent<Rigidbody>();
        }

        Rb.isKinematic = false;
        CanMove = true;

        if(IncludeColliders == true)
        {
            Collider[] Colliders = GetComponents<Collider>();

            for (int i = 0; i < Colliders.Length; i++)
            {
                Colliders[i].enabled = true;
            }
        }
    }
}
