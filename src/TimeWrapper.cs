using UnityEngine;

public class TimeWrapper {

    private static TimeWrapper instance;
    private TimeWrapper()
    {
    }

    public static TimeWrapper getInstance()
    {
        if (instance == null)
        {
            instance = new TimeWrapper();
        }
        return instance;
    }
    /// <summary>
    /// The completion time in seconds since the last frame. This property provides the time between the current and previous frame.
    /// </summary>
    /// <returns></returns>
    public float getDeltaTime()
    {
        return Time.deltaTime;
    }
    /// <summary>
    /// The time in seconds.
    /// </summary>
    /// <returns></returns>
    public float getFixedDeltaTime()
    {
        return Time.fixedDeltaTime;
    }
    /// <summary>
    /// The time at the beginning of this physics frame (Read Only). This is the time in seconds since the start of the game.
    /// </summary>
    /// <returns></returns>
    public float getFixedTime()
    {
        return Time.fixedTime;
    }
    /// <summary>
    /// The total number of frames that have passed (Read Only).
    /// </summary>
    /// <returns></returns>
    public int getFrameCount()
    {
        return Time.frameCount;
    }
    /// <summary>
    /// The maximum time a frame can take. Physics and other fixed frame rate updates (like MonoBehaviour's FixedUpdate) will be performed only for this duration of time per frame.
    /// </summary>
    /// <returns></returns>
    public float getMaximumDeltaTime()
    {
        return Time.maximumDeltaTime;
    }
    /// <summary>
    /// The time at the beginning of this frame (Read Only). This is the time in seconds since the start of the game.
    /// </summary>
    /// <returns></returns>
    public float time()
    {
        return Time.time;
    }
    /// <summary>
    /// The real time in seconds since the game started (Read Only).
    /// </summary>
    /// <returns></returns>
    public float getRealTimeSinceStartup()
    {
        return Time.realtimeSinceStartup;
    }
    /// <summary>
    /// A smoothed out Time.deltaTime (Read Only).
    /// </summary>
    /// <returns></returns>
    public float getSmoothDeltaTime()
    {
        return Time.smoothDeltaTime;
    }
    /// <summary>
    /// The scale at which time passes. This can be used for slow motion effects.
    /// </summary>
    /// <returns></returns>
    public float getTimeScale()
    {
        return Time.timeScale;
    }
    public void setTimeScale(float scale)
    {
        Time.timeScale = scale;
    }
    /// <summary>
    /// The time in seconds since the last level has been loaded (Read Only).
    /// </summary>
    /// <returns></returns>
    public double getTimeSinceLevelLoad()
    {
        return Time.timeSinceLevelLoad;
    }
}
