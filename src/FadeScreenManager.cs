/*
 * Draws a full-screen fade texture over the GUI, fading in or out over fadeLength seconds, and
 * exposes the visible fraction as a factor. Get finds the manager object or instantiates it, and
 * the object is kept across level loads. FadeOut and FadeIn restart the timer and set the
 * direction. OnGUI derives the alpha and the factor from elapsed time, and while fading out it
 * also sets the music volume.
 */
using UnityEngine;

public class FadeScreenManager : MonoBehaviour
{
    public Texture2D fadeScreen;
    public float fadeLength = 4.0f;
    public float fadeBlackTime = 1.0f;
    float timeStart;
    bool fadingOut = false;
    float fadeFactor = 0;

    // Use this for initialization
    void Start()
    {
        timeStart = Time.time;
        DontDestroyOnLoad(gameObject);

    }

    // Update is called once per frame
    void Update()
    {


    }

    public float GetFactor()
    {
        return fadeFactor;
    }

    public static FadeScreenManager Get()
    {
        GameObject go = GameObject.FindGameObjectWithTag("FadeScreenManager");
        if(go == null)
        {
            go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/fadeScreenManager"));
        }

        return go.GetComponent<FadeScreenManager>();
    }

    public void FadeOut()
    {
        fadingOut = true;
        timeStart = Time.time;
    }

    public void FadeIn()
    {
        fadingOut = false;
        // Starting the timer in the future keeps the clamped progress at 0, so the screen stays
        // fully covered for fadeBlackTime seconds before it clears.
        timeStart = Time.time+fadeBlackTime;

        GameObject g =GameObject.FindGameObjectWithTag("MusicManager");
        if (g)
        {
            g.audio.volume = 1.0f;
        }
    }

    void OnGUI()
    {
        GUI.depth = 5;

        // With fadeLength 4, two seconds in gives 0.5, so a fade-out draws at half alpha with the
        // music at volume 0.5.
        float timeNow = (Time.time - timeStart) / fadeLength;
        timeNow = Mathf.Clamp(timeNow, 0, 1);
        if (fadingOut)
        {
            GUI.color = new Color(1.0f, 1.0f, 1.0f, timeNow);
            fadeFactor = 1-timeNow;

            GameObject g = GameObject.FindGameObjectWithTag("MusicManager");
            if (g)
            {
                g.audio.volume = 1.0f-timeNow;
            }

        }
        else
        {
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 1 - timeNow);
            fadeFactor = timeNow;
        }

        GUI.DrawTexture(new Rect(-10,-10,Screen.width+20,Screen.height+20), fadeScreen, ScaleMode.StretchToFill);
    }
}
