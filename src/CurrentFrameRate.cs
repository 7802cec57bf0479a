/*
 * Shows frames per second in the top-left corner, recalculated about four times a second from the
 * frames counted over the elapsed time.
 */
using UnityEngine;

public class CurrentFrameRate : MonoBehaviour {

    private int frameCount = 0;
    private float dt = 0.0f;
    private float fps = 0.0f;
    private float updateRate = 4.0f;  // 4 updates per sec.
 
    void OnGUI()
    {
        GUI.Label(new Rect(5, 0, 100, 25), "" + (int)fps);
    }
 
    void Update(){
        frameCount++;
        dt += Time.deltaTime;
        if (dt > 1.0f/updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            // For example, 30 frames in 0.26 s gives about 115 fps, and the 0.01 s overshoot
            // carries into the next window.
            dt -= 1.0f/updateRate;
        }
    }
}
