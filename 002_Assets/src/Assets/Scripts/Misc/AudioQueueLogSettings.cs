/// <summary>
/// Static flags that switch debug logging for scheduling, fades, queue cleanup and errors.
/// </summary>
public class AudioQueueLogSettings {
    public static bool Log_ClipScheduling;
    public static bool Log_ClipScheduling_Detail;
    public static bool Log_FadeIn_FadeOut;
    public static bool Log_CleaningQueue;
    public static bool Log_Errors;
}
