/*
 * Spawns UI images of one chosen sprite around a screen point and flies each to a target, or
 * upward, destroying it on arrival. ShowParticles creates the images under this object and starts
 * one Fly coroutine per image, which reads Speed, in units a second, on every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIParticleHandler : MonoBehaviour
{
    public static UIParticleHandler Instance;

    // Indexed by sprites.
    public Sprite[] Sprites;
    public float Speed = 1500f;

    public enum sprites
    {
        Coin,
        Star,
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Spawns Count images around the screen position. They fly to the target, or rise a little
    /// without one, and disappear there.
    /// </summary>
    public void ShowParticles(sprites Type, int Count, Vector2 ScreenPosition, Transform Target = null)
    {
        for (int i = 0; i < Count; i++)
        {
            GameObject G = new GameObject("UIParticle", typeof(RectTransform), typeof(Image));
            G.transform.SetParent(transform);
            // Each image lands up to 50 units off on each axis, so a point at (400, 300) gives a
            // spot between (350, 250) and (450, 350).
            G.transform.position = ScreenPosition + new Vector2(Random.Range(-50f, 50f), Random.Range(-50f, 50f));
            G.GetComponent<Image>().sprite = Sprites[(int)Type];

            StartCoroutine(Fly(G.transform, Target));
        }
    }

    IEnumerator Fly(Transform Particle, Transform Target)
    {
        // The end is fixed once, so a Target that moves later is not followed.
        Vector3 End = Target != null ? Target.position : Particle.position + Vector3.up * 100;

        while (Particle.position != End)
        {
            Particle.position = Vector3.MoveTowards(Particle.position, End, Speed * Time.deltaTime);
            yield return null;
        }

        Destroy(Particle.gameObject);
    }
}
