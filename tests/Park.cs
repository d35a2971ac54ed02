using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scenes on a clean store and acts as the physics engine would.</summary>
public static class Park
{
    static Park()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "waterslide-tests"));
        Debug.Quiet = true;
        Scenes.Register();
    }

    /// <summary>Scene 1 after its first frame; the tutorials count as done unless asked for.</summary>
    public static void Load(bool tutorials = false, int scene = 1, bool prefs = false)
    {
        if (!prefs) PlayerPrefs.DeleteAll();
        Services.Store.AnswerPaid = false;
        Services.NotificationCentre.Scheduled.Clear();
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("SwimmingHeight", 0);
        if (!tutorials)
        {
            PlayerPrefs.SetInt("TutorialFinished", 1);
            PlayerPrefs.SetInt("LobbyTutorialFinished", 1);
        }
        Debug.Lines.Clear();
        SceneManager.LoadScene(scene);
        PlayerLoop.RunFrame();
    }

    public static PlayerController Player => PlayerController.Instance;

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static T Named<T>(string name) => Scene.Objects.Find(g => g.name == name).GetComponent<T>();

    /// <summary>An avatar's child entry of that name, shown or not.</summary>
    public static GameObject Entry(Component avatar, string name) => System.Array.Find(avatar.GetComponentsInChildren<Transform>(true), t => t.name == name).gameObject;

    /// <summary>A trigger with that tag (and name) in the world, entered by the player.</summary>
    public static GameObject Enter(string tag, string name = null, GameObject target = null)
    {
        GameObject trigger = new GameObject(name ?? tag, typeof(BoxCollider)) { tag = tag };
        trigger.GetComponent<BoxCollider>().isTrigger = true;
        (target ?? Player.gameObject).SendMessage("OnTriggerEnter", trigger.GetComponent<BoxCollider>());
        return trigger;
    }
}

public static class Stick
{
    public static void Hold(float x, float y)
    {
        Joystick stick = Park.Find<Joystick>();
        stick.OnPointerDown(new UnityEngine.EventSystems.PointerEventData { position = (Vector2)stick.transform.position + new Vector2(x, y) * stick.MovementRange });
    }

    public static void Release() => Park.Find<Joystick>().OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
}
