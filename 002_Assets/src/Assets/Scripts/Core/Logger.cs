using System.IO;
using UnityEngine;
using System.Text;
using Debug = UnityEngine.Debug;

/// <summary>
/// Simple logger class that writes logged events to either a file or game console or both.
/// </summary>
public class Logger : Singleton<Logger>
{
    /// <summary>
    /// Log categories
    /// </summary>
    public enum LogEventCategory
    {
        /// <summary>
        /// These names are lower-cased into CSS classes, and the filter buttons in WriteHtmlIntro
        /// call toggle_visibility with the same lowercase names, so a renamed or added category
        /// needs a matching button.
        /// </summary>
        System, Input, Network, Graphics, Physics, GameLogic, AI, Gui, Audio
    }

    /// <summary>
    /// Log levels
    /// </summary>
    public enum LogEventLevel
    {
        /// <summary>
        /// Each level maps to an event_* CSS class in Log; a level without a case there makes Log
        /// throw ArgumentOutOfRangeException whenever file logging is on.
        /// </summary>
        Debug, Error, Warning
    }

    #region Members

    /// <summary>
    /// Whether to group by frame number. Can be useful for debugging logic issues or Unity restrictions
    /// </summary>
    public bool GroupByFrameNumber;

    /// <summary>
    /// File UnityEngine.Debug logs will be written to (if LOG_TO_FILE is enabled)
    /// </summary>
    public string FileName = "log.html";

    /// <summary>
    /// Enable logging to a text file
    /// </summary>
    public bool LogToFile = true;

    /// <summary>
    /// Enable logging to unity console
    /// </summary>
    public bool LogToGameConsole = true;

    /// <summary>
    /// Add system information while dumping the log.
    /// </summary>
    public bool IncludeSystemInfo = true;

    /// <summary>
    /// stream writer used for log output.
    /// </summary>
    private StreamWriter sw;

    #endregion

    #region Unity Callbacks
    /// <summary>
    /// Setups the log file (if LOG_TO_FILE is enabled)
    /// </summary>
    private void Start()
    {
        // The file opens in Start, so file output logged before Start runs is dropped by the null
        // check in DoLog.
        if (LogToFile)
        {
            // This constructor overwrites an existing file, and a relative name resolves against
            // the process working directory.
            sw = new StreamWriter(FileName);
            WriteHtmlIntro();
        }
    }

    /// <summary>
    /// OnDestroy is called by Unity when the game object is destroyed. OnDestroy can be used for
    /// any custom cleanup that needs to occur when the instance of the class dies, such as releasing memory.
    /// </summary>
    private void OnDestroy()
    {
        // The outro is written only while the writer is open, and nulling it after Close makes a
        // second call do nothing.
        if (LogToFile && sw != null)
        {
            WriteHtmlOutro();
            sw.Close();
            sw = null;
        }
    }
    #endregion

    #region Mtehods

    /// <summary>
    /// Keeps track of last frame number in order to detect change of frame number (i.e. new Game tick)
    /// </summary>
    private static int _lastFrameNumber = 0;

    /// <summary>
    /// Logs specified text and details to the specified category and level if they are turned on, also prints the time since startup.
    /// </summary>
    /// <param name="txt">The text to be logged</param>
    /// <param name="details">The detail of the event to be logged</param>
    /// <param name="category">The category to log to</param>
    /// <param name="debugLevel">The level of the event to be logged</param>
    public static void Log(string txt, string details = null, LogEventCategory category = LogEventCategory.GameLogic, LogEventLevel debugLevel = LogEventLevel.Debug)
    {
        // Null or empty text is ignored for console and file alike, while empty details are still
        // accepted.
        if (string.IsNullOrEmpty(txt)) return;

        // Instance must find a Logger in the scene, or this access throws. The console gets only
        // txt, always through Debug.Log, whatever the level.
        if (Instance.LogToGameConsole) Debug.Log(txt);

        if (Instance.LogToFile)
        {
            StringBuilder builder = new StringBuilder();
            string cssClass = string.Empty;
            switch (debugLevel)
            {
                case LogEventLevel.Debug:
                    cssClass = "event_debug";
                    break;
                case LogEventLevel.Error:
                    cssClass = "event_error";
                    break;
                case LogEventLevel.Warning:
                    cssClass = "event_warning";
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("debugLevel");
            }

            // One event becomes a line such as <p class="event_debug"><span
            // class="time">12.5</span>•<span class="gamelogic">gamelogic</span>•text</p>.
            builder.Append("<p class=\"" + cssClass + "\"><span class=\"time\">");
            builder.Append(Time.realtimeSinceStartup);
            builder.Append("</span><span class=\"bullet\">&bull;</span>");
            builder.Append("<span class=\"" + category.ToString().ToLower() + "\">");
            builder.Append(category.ToString().ToLower());
            builder.Append("</span><span class=\"bullet\">&bull;</span>");
            // txt and details are appended as raw HTML, so any tags in them become part of the
            // page.
            builder.Append(txt);
            if (!string.IsNullOrEmpty(details))
            {
                builder.Append("<span class=\"bullet\">&bull;</span>");
                builder.Append(details);
            }
            builder.Append("</p>");
            GroupingStrategy(builder.ToString());
        }
    }

    /// <summary>
    /// This will implement the grouping (by frame number) strategy before writing out to file
    /// </summary>
    /// <param name="element"></param>
    private static void GroupingStrategy(string element)
    {
        if (Instance.GroupByFrameNumber)
        {
            // A frame header is written before the first event of each new frame; frames that log
            // nothing get no header.
            if (_lastFrameNumber != Time.frameCount)
            {
                Instance.DoLog("<p class=\"framelbl\">Frame #" + Time.frameCount + "</p>");
                Instance.DoLog("<p class=\"frameline\"> <hr /> </p>");
                _lastFrameNumber = Time.frameCount;
            }
            Instance.DoLog(element);
        }
        else
        {
            Instance.DoLog(element);
        }
    }

    /// <summary>
    /// perform logging.
    /// </summary>
    /// <param name="txt">text to be logged</param>
    private void DoLog(string txt)
    {
        // Text is dropped when no file is open: LogToFile off, before Start, or after OnDestroy.
        if (sw != null) sw.WriteLine(txt);
    }

    /// <summary>
    /// Writes the HTML code that starts the document
    /// </summary>
    private void WriteHtmlIntro()
    {
        // The stylesheet and script are linked by relative path, so a browser resolves them from
        // the folder holding the log file.
        sw.WriteLine("<html><head><title>sellerio log</title><meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\" /><link rel=\"stylesheet\" href=\"Art/HtmlLog/style.css\" /><script type=\"text/javascript\" src=\"Art/HtmlLog/script.js\"></script></head>");
        // The wrappers opened here stay open until WriteHtmlOutro; if OnDestroy never runs, the
        // file ends mid-document.
        sw.WriteLine("<body><div id=\"fb-root\"></div><!-- Main --><div id=\"main-wrapper\"><div class=\"row\"><div class=\"12u\"><ul class=\"features\"><li class=\"responsive\">Logged events - " + System.DateTime.Now + "</li></ul></div></div><div class=\"5grid-layout\"><div class=\"row\"><div class=\"12u\"><article class=\"item\"><div align=\"center\"><a onClick=\"toggle_state('event_debug', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Debug</a><a onClick=\"toggle_state('event_error', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Error</a><a onClick=\"toggle_state('event_warning', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Warning</a><a onClick=\"toggle_visibility('gamelogic', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">GameLogic</a><a onClick=\"toggle_visibility('graphics', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Graphics</a><a onClick=\"toggle_visibility('physics', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Physics</a><a onClick=\"toggle_visibility('ai', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">A.I.</a><a onClick=\"toggle_visibility('input', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Input</a><a onClick=\"toggle_visibility('gui', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">GUI</a><a onClick=\"toggle_visibility('audio', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Audio</a><a onClick=\"toggle_visibility('system', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">System</a><a onClick=\"toggle_visibility('network', this);\" class=\"button button-demo button-alt button-icon button-icon-demo\">Network</a></div></article></div></div><div class=\"row\"><div class=\"12u\"><article class=\"item\">");
    }

    /// <summary>
    /// Writes the HTML code that finishes the document
    /// </summary>
    private void WriteHtmlOutro()
    {
        // Closes the article and rows opened at the end of the intro, before the optional system
        // info row.
        sw.WriteLine("</article></div></div>");
        // System information is gathered at shutdown, when the log is closed.
        if (IncludeSystemInfo)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<!-- System info -->");
            builder.Append("<div class=\"row\"><div class=\"12u\"><ul class=\"features\"><li class=\"responsive\">System information</li></ul><article class=\"item\">");
            AppendSysInfo(builder, "Device ID", SystemInfo.deviceUniqueIdentifier, "A unique device identifier. It is guaranteed to be unique for every device");
            AppendSysInfo(builder, "Device Name", SystemInfo.deviceName, "The user defined name of the device");
            AppendSysInfo(builder, "Device Model", SystemInfo.deviceModel, "The model of the device");
            AppendSysInfo(builder, "Device Type", SystemInfo.deviceType.ToString(), "Returns the kind of device the application is running on.");
            AppendSysInfo(builder, "OS", SystemInfo.operatingSystem, "Operating system name with version");
            AppendSysInfo(builder, "Processor", SystemInfo.processorType, "Processor name ");
            AppendSysInfo(builder, "Processor Count", SystemInfo.processorCount.ToString(), "Number of processors present");
            AppendSysInfo(builder, "RAM", SystemInfo.systemMemorySize.ToString(), "Amount of system memory present ");
            AppendSysInfo(builder, "GPU RAM", SystemInfo.graphicsMemorySize.ToString(), "Amount of video memory present ");
            AppendSysInfo(builder, "Graphics Name", SystemInfo.graphicsDeviceName, "The name of the graphics device");
            AppendSysInfo(builder, "Graphics Vendor", SystemInfo.graphicsDeviceVendor, "The vendor of the graphics device");
            AppendSysInfo(builder, "Graphics Version", SystemInfo.graphicsDeviceVersion, "The graphics API version supported by the graphics device");
            AppendSysInfo(builder, "Shader Model", SystemInfo.graphicsShaderLevel.ToString(), "Graphics device shader capability level");
            AppendSysInfo(builder, "Pixel Fillrate", SystemInfo.graphicsPixelFillrate.ToString(), "Approximate pixel fill-rate of the graphics device");
            AppendSysInfo(builder, "Shadows", SystemInfo.supportsShadows.ToString(), "Are built-in shadows supported?");
            AppendSysInfo(builder, "Render Textures", SystemInfo.supportsRenderTextures.ToString(), "Are render textures supported?");
            AppendSysInfo(builder, "Image Effects", SystemInfo.supportsImageEffects.ToString(), "Are image effects supported? ");
            AppendSysInfo(builder, "3D Textures", SystemInfo.supports3DTextures.ToString(), "Are 3D (volume) textures supported?");
            AppendSysInfo(builder, "Compute Shaders", SystemInfo.supportsComputeShaders.ToString(), "Are compute shaders supported?");
            AppendSysInfo(builder, "Instancing", SystemInfo.supportsInstancing.ToString(), "Is GPU draw call instancing supported?");
            AppendSysInfo(builder, "RT Count", SystemInfo.supportedRenderTargetCount.ToString(), "How many simultaneous render targets (MRTs) are supported?");
            AppendSysInfo(builder, "Accelerometer", SystemInfo.supportsAccelerometer.ToString(), "Indicates whether an accelerometer is available");
            AppendSysInfo(builder, "Gyroscope", SystemInfo.supportsGyroscope.ToString(), "Indicates whether a gyroscope is available");
            AppendSysInfo(builder, "Location Services", SystemInfo.supportsLocationService.ToString(), "Indicates whether location services are enabled");
            AppendSysInfo(builder, "Vibration", SystemInfo.supportsVibration.ToString(), "Indicates whether vibrations are supported");
            builder.Append("</article></div></div>");
            sw.WriteLine(builder.ToString());
        }
        sw.WriteLine("<!-- Footer --><div id=\"footer-wrapper\"><footer id=\"footer\" class=\"5grid-layout\" /></div></div></div></body></html>");
    }

    /// <summary>
    /// Appends system information
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="desc"></param>
    private void AppendSysInfo(StringBuilder builder, string key, string value, string desc)
    {
        // Key, value and description are inserted without escaping, just like event text.
        builder.Append("<p class=\"event\"><span class=\"dsc1\">");
        builder.Append(key);
        builder.Append("</span><span class=\"bullet\">&bull;</span>");
        builder.Append("<span class=\"dsc2\">");
        builder.Append(value);
        builder.Append("</span><span class=\"bullet\">&bull;</span>");
        builder.Append("<span class=\"dsc3\">");
        builder.Append(desc);
        builder.Append("</span>");
        builder.Append("</p>");
    }

    #endregion
}
