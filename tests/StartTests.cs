/*
 * Checks the start scene. The loader fills its bar, fades in, then waits at the permission popup
 * before it loads the park, while Continue loads the park at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingScreenFillsFadesAndWaitsForPermissionBeforeThePark()
    {
        Park.Load(scene: 0);
        MoveToGameScene loader = Park.Find<MoveToGameScene>();

        Assert.True(PlayerLoop.RunUntil(() => loader.PermissionPopUp.activeSelf));
        Assert.Equal("READY!!", Park.Named<Text>("LoadingText").text);
        Assert.Equal(1, Park.Named<Slider>("LoadingBar").value);
        Assert.True(Park.Find<ScreenFader>().FadingInDone);

        PlayerLoop.RunFrame(100);
        // A hundred frames without permission leave scene 0 active.
        Assert.Equal(0, SceneManager.ActiveSceneIndex);

        loader.GivePermission();
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.ActiveSceneIndex == 1, 3));
        // Unity's overloaded equality makes the destroyed loader compare as false once the scene
        // has changed.
        Assert.False(loader);
        Assert.NotNull(Park.Find<PlayerController>());
    }

    [Fact]
    public void ContinueLoadsThePark()
    {
        Park.Load(scene: 0);

        Park.Find<Continue>().LoadNextScene();

        Assert.Equal(1, SceneManager.ActiveSceneIndex);
        Assert.NotNull(Park.Find<MissionHandler>());
    }
}
