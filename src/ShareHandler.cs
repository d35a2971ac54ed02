/*
 * Shares the game through PartaGames NativeShare with a fixed title and text, either alone, with a
 * saved screenshot of the current frame, or with a video copied out of StreamingAssets. Each file
 * is first written under persistentDataPath, and that path is what gets shared, along with
 * FILE_PROVIDER_NAME as the provider authority.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Firebase.Analytics;

public class ShareHandler : MonoBehaviour
{
    private static readonly string FILE_PROVIDER_NAME = "com.cg.aquawatersliderushracing.nativeshare.fileprovider";
    private static readonly string TITLE = "Aqua Waterslide Rush Racing!";
    private static readonly string TEXT = "Join the fun! ";



    public RenderTexture tex;
    public Texture2D tex2d;

    /// <summary>
    /// Renders the main camera once into a temporary texture of screen size, encodes it as PNG and
    /// overwrites screenshot.png, returning its path.
    /// </summary>
    private string TakeScreenshot()
    {       

        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
        rt.Create();
        int width = rt.width;
        int height = rt.height;

        Camera.main.targetTexture = rt;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        Camera.main.Render();
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        // Clears the target and active texture again, so the camera renders to the screen as
        // before.
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        rt.Release();
        byte[] bytes = tex.EncodeToPNG();

            
        string p = Application.persistentDataPath + "/screenshot.png";
        File.WriteAllBytes(p, bytes);

        return p;
    }
    public void ShareText()
    {
        PartaGames.Social.NativeShare.Share(TITLE, TEXT, FILE_PROVIDER_NAME);
    }

    public void ShareTextAndImage()
    {
        StartCoroutine(captureScreenshot());

    }

    public void ShareTextAndVIdeo()
    {
        StartCoroutine(DoShareTextAndVideo());
    }


    public IEnumerator DoShareTextAndVideo()
    {

        // the path to a video file stored in the Streaming Asset folder
        // tested on mp4 files
        string videoPath = Application.streamingAssetsPath + "/small_1_1.mp4";

        // make a www request to get the file as data
        WWW data = new WWW(videoPath);
        // wait until data is loaded
        while (!data.isDone) { yield return null; }

        // a new filename to put the file in persistant storage
        string filename = Application.persistentDataPath + "/small_1_1.mp4";

        // save the video file
        File.WriteAllBytes(filename, data.bytes);
        data.Dispose();

        Debug.Log("videoPath: " + filename);
        // share the video by native sharing
        PartaGames.Social.NativeShare.Share(TITLE, TEXT, filename, "video/mp4", FILE_PROVIDER_NAME);
    }

    IEnumerator captureScreenshot()
    {
        // Waits until the frame is fully drawn, so ReadPixels below reads the finished screen.
        yield return new WaitForEndOfFrame();
        if (this.tex != null)
        {
            Destroy(this.tex);
        }
        this.tex = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);

        // The counter is read before being incremented, so the first share writes screenshot+0.png
        // and leaves the key at 1.
        string path = Application.persistentDataPath + "/screenshot+" + PlayerPrefs.GetInt("ScreenshotsTaken") + ".png";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        PlayerPrefs.SetInt("ScreenshotsTaken", PlayerPrefs.GetInt("ScreenshotsTaken") + 1);

        //Grab the image
        Texture2D screenImage = new Texture2D(Screen.width, Screen.height);
        screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenImage.Apply();

        // Copies the screen into the RenderTexture, which is then made active and read back into
        // tex2d for encoding.
        Graphics.Blit(screenImage, tex);
        Destroy(screenImage);

        RenderTexture.active = this.tex;

        // Destroys the previous textures first, so repeated shares don't keep each old texture
        // alive.
        if (this.tex2d != null)
        {
            Destroy(this.tex2d);
        }
        this.tex2d = new Texture2D(tex.width, tex.height);
        this.tex2d.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        this.tex2d.Apply();

        RenderTexture.active = null;

        var imageBytes = tex2d.EncodeToPNG();
        File.WriteAllBytes(path, imageBytes);

        FirebaseAnalytics.LogEvent("Social", new Parameter("Share", "Present with screenshot"));


        PartaGames.Social.NativeShare.Share(TITLE, TEXT, path, "image/*", FILE_PROVIDER_NAME);
    }


}
