/*
 * Draws the room's remaining time as minutes and seconds in a box near the top-right corner.
 */
using UnityEngine;

public class TimeLeftOnRoom : MonoBehaviour {

    public GUIStyle boxstyle;

    private Rect whereToRender;

    void FixedUpdate() {
        // Rebuilt on each physics step so the box follows changes in screen width.
        whereToRender = new Rect(Screen.width - 143, 5, 138, 37);
    }

    void OnGUI() {
        GUI.Box(whereToRender, convertToMMSS(AbstractActionClient.instance.timeLeftOnRoom), boxstyle);
    }

    /// <summary>
    /// Seconds are padded to two digits: 125 gives minute 2 and second 5, shown as "2:05".
    /// </summary>
    string convertToMMSS(int seconds)
    {
        int minute = seconds / 60;
        int segundo = seconds - minute * 60;
        
        string prevseg = string.Empty;

        if (segundo < 10)
        {
            prevseg += "0";
        }
        prevseg += segundo.ToString();

        return minute.ToString() + ":" + prevseg;
    }
    
}
