public class Settings2 {
    public static bool Log_ClipScheduling;
    public static bool Log_ClipScheduling_Detail;
    public static bool Log_FadeIn_FadeOut;
    public static bool Log_CleaningQueue;
    public static bool Log_Errors;
}
