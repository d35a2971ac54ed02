using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a full-screen image by changing its alpha by a fixed step per frame, not per second. The
/// script stays disabled except while a fade runs.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public Image Fader;
    public float FadeSpeed = 0.1f;
    public bool StartWithFadeOut = true;

    public bool FadingIn, FadingOut;
    public bool StartFadedIn;

    public bool FadingInDone, FadingOutDone;

    //Fade color
    Color FC;
   
    void Start ()
    {
        //Turn off the fader script
        enabled = false;

        //Set the fader color
        FC = Fader.color;
        FC.a = 0;

        if (StartWithFadeOut)
        {
            FC.a = 0.99f;
            Fader.color = FC;
            StartFadeOut();
        }
        if (StartFadedIn)
        {
            FC.a = 0.99f;
            Fader.color = FC;
        }

        Fader.color = FC;
    }
	

    //Fade in the screen
    public void StartFadeIn()
    {
        FadingIn = true;
        FadingOut = false;

        FadingInDone = false;
        FadingOutDone = false;

        Fader.enabled = true;
        enabled = true;
        //Enable the screen fader script
    }


    //Fade out the screen
    public void StartFadeOut()
    {
        FadingIn = false;
        FadingOut = true;

        FadingInDone = false;
        FadingOutDone = false;

        Fader.enabled = true;
        enabled = true;
        //Enable the screen fader script
    }


    public void SetAlphaZero()
    {
        //Set the alpha to 0
        FC = Fader.color;
        FC.a =  0;
        Fader.color = FC;


        //Disable stuff
        FadingOutDone = true;
        FadingIn = false;
        FadingOut = false;
        Fader.enabled = false;
        enabled = false;
    }


    void Update()
    {
        //Get the fader color
        FC = Fader.color;



        //Manipulate alpha
        if (FadingIn)
        {
            // Fade in is four times slower than fade out. With FadeSpeed 0.1, going from 0 to 1
            // takes 10 frames, and going from 0.99 to 0 takes 5.
            FC.a += FadeSpeed / 2f;
        }
        if (FadingOut)
        {
            FC.a -= FadeSpeed*2f;
        }
        
        //Adjust transparency
        Fader.color = FC;

        //Fade out is done
        if (FC.a <= 0 && FadingOut)
        {
            FadingOutDone = true;

            FadingIn = false;
            FadingOut = false;
            Fader.enabled = false;
            enabled = false;
        }
        // Fade in leaves the image enabled, so the screen stays covered; only a fade out or
        // SetAlphaZero hides it.
        if (FC.a >= 1f && FadingIn)
        {
            FadingInDone = true;

            FadingIn = false;
            FadingOut = false;
            enabled = false;
        }
    }
}
