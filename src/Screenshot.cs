/*
 * Debug capture tool driven by keys: S toggles a continuous frame sequence, G grabs one frame, and
 * X eases time into slow motion. Captures go into a fresh numbered folder under Captures.
 * Time.captureFramerate is fixed during capture, so each saved frame advances game time by the
 * same step.
 */
using UnityEngine;

public class Screenshot : MonoBehaviour
{
    public string folder = "ScreenshotFolder";
    public int frameRate = 60;
    public int overSize = 1;

    public bool capture;
    public bool screenGrab;

    private bool slowMo;
    private float timeScaleMin = 0.01f;
    private float timeScaleSpeed = 0.2f;

    private string realFolder = string.Empty;
    private bool firstFrame = true;
    private bool m_hideUI = true;

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            capture = !capture;
            Debug.Log(capture ? "Capturing started" : "Capturing finished");
        }

        if(Input.GetKeyDown(KeyCode.G))
        {
            screenGrab = true;
            Debug.Log("Taking Screen Grab");
        }

        if (Input.GetKeyDown(KeyCode.X))
        {
            slowMo = !slowMo;
        }

        if (capture || screenGrab)
        {
            if(firstFrame)
            {
                Debug.Log("First Frame");
                // Runs once: if Captures/ScreenshotFolder exists, the loop tries
                // ScreenshotFolder1, ScreenshotFolder2 and so on until a free name appears.
                folder = "Captures/" + folder;
                realFolder = folder;
                int i = 1;
                while(System.IO.Directory.Exists(realFolder))
                {
                    realFolder = folder + i.ToString();
                    i++;
                }
                System.IO.Directory.CreateDirectory(realFolder);
                firstFrame = false;
            }

            if (Time.captureFramerate != frameRate)
            {
                Time.captureFramerate = frameRate;
            }
            // Names use the frame count padded to four digits, so frame 42 gives "0042 shot.png";
            // overSize multiplies the output resolution.
            string name = string.Format("{0}/{1:D04} shot.png", realFolder, Time.frameCount);
            Application.CaptureScreenshot(name, overSize);
            screenGrab = false;
        }
        else
        {
            // Zero restores normal real-time frame timing when not capturing.
            if(Time.captureFramerate != 0)
            {
                Time.captureFramerate = 0;
            }
        }

        if(slowMo)
        {
            // Eases toward 0.01 using unscaled time so the fade does not slow itself down; once
            // within 0.001 of the minimum, slow motion switches off and later frames ease back to
            // 1.
            Time.timeScale = Mathf.SmoothStep(Time.timeScale, timeScaleMin, Time.unscaledDeltaTime / timeScaleSpeed);
            if(Time.timeScale <= timeScaleMin + 0.001f)
            {
                slowMo = false;
            }
        }
        else
        {
            Time.timeScale = Mathf.SmoothStep(Time.timeScale, 1f, Time.unscaledDeltaTime / timeScaleSpeed);
        }
    }
}
