using UnityEngine;

/// <summary>
/// Carries the player along Path at speed units a second on Rider, whose local x points along the
/// path, so the player's local z is the lane. Within the finish distance of the end it lets the
/// player go, to drop into the pool.
/// </summary>
public class Slide : MonoBehaviour
{
    public float speed = 8f;
    public Transform[] Path;
    public Transform Rider;

    public GameManager.SlidePositions Position;
    public MissionHandler.MissionEnum Mission;

    Transform Player;
    float FinishDistance;
    float StartSpeed;
    int NextPoint;

    void Awake()
    {
        StartSpeed = speed;
    }

    public void Ride(Transform NewPlayer, float NewFinishDistance)
    {
        Player = NewPlayer;
        FinishDistance = NewFinishDistance;
        speed = StartSpeed;
        NextPoint = 1;

        Rider.position = Path[0].position;
        Face();

        Player.SetParent(Rider);
        Player.localPosition = Vector3.zero;
        Player.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Lets the player go; the race is over once the player is off the slide.
    /// </summary>
    public void Release()
    {
        if (Player == null)
        {
            return;
        }

        Player.SetParent(null);
        Player = null;
        GameManager.Instance.IsRacing = false;
        PlayerController.Instance.EnablePlayer();
    }

    void Update()
    {
        if (Player == null)
        {
            return;
        }

        Rider.position = Vector3.MoveTowards(Rider.position, Path[NextPoint].position, speed * Time.deltaTime);

        if (Rider.position == Path[NextPoint].position && NextPoint < Path.Length - 1)
        {
            NextPoint++;
            Face();
        }

        if (DistanceLeft() <= FinishDistance)
        {
            Release();
        }
    }

    void Face()
    {
        Vector3 Direction = Path[NextPoint].position - Rider.position;
        Rider.rotation = Quaternion.LookRotation(Direction, Vector3.up) * Quaternion.Euler(0, -90, 0);
    }

    float DistanceLeft()
    {
        float Distance = Vector3.Distance(Rider.position, Path[NextPoint].position);

        for (int i = NextPoint; i < Path.Length - 1; i++)
        {
            Distance += Vector3.Distance(Path[i].position, Path[i + 1].position);
        }

        return Distance;
    }
}
