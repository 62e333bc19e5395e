using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Get framerate.
/// </summary>
public class SFFps : MonoBehaviour
{
    public Text txt;
    float fps;
    float update;
    float frames;
    // draw every x seconds.
    float updaterate = 1;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Counts frames until the next boundary, then publishes the count and moves the boundary
        // forward by updaterate seconds.
        if (Time.time < update)
        {
            frames++;
        }
        else
        {
            // calculate FPS
            fps = frames * updaterate;
            txt.text = "fps: " + Mathf.Round(fps);
            frames = 0;
            update += updaterate;
        }
    }
}
