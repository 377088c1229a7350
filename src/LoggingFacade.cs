using System;
using System.Collections.Generic;


/// <summary>
/// Logging facade. This class wraps an underlying logging framework, so try to
/// make sure that any usage of the logging facility is compatible with .NET
/// Therefor avoid things like avoiding string expansion that consumes more 
/// time than needed: only construct a string if logging is enabled for the
/// desired level!
/// Each logger uses the log level set for its type, or the default level
/// otherwise. Levels in order of increasing severity: 
/// <value>(TRACE, DEBUG, INFO, WARN, ERROR, FATAL</value>.
/// <example>
/// In order to use log output in class ProxyPortSelector
/// <code>
/// 		private readonly LoggingFacade LOG = new LoggingFacade(typeof(ProxyPortSelector));
/// </code>
/// In this function to log e.g. an info
/// <code>
///     public void SelectPort(int proxyPortNumber)
///     {
/// 		if(LOG.IsInfoEnabled)
/// 			LOG.InfoFormat("Selecting port {0}",proxyPortNumber);
///     }
/// </code>
/// </example>
/// </summary>
public class LoggingFacade
{
	#region Config File Paths
    /// Relative path to log4net client configuration file
    public const string PATH_CONFIG = "/Configuration/log4net.xml";
    /// Relative path to log4net server configuration file
    public const string PATH_CONFIG_SERVER = "/Configuration/log4net_srv.xml";
	
	#endregion
	
    /// Startup-Message to be printed, once when log4net is initialized.
    private const string startmsg = @"
Logging framework configuration file:
{0}

    =======================================
    === Logging configured successfully ===
    =======================================
";
	
	#region Fields & Enums
	
    /// Full name of the type this logger was created for.
    private string typeFullName;
	
    /// Set file name for log4net.config file.
	/// This is required for Unity 2.6, 2.7 and maybe 3.0, which do not accept the 
	/// the traditional app.config file
    public static string ConfigFile {
        // Any value set here is overwritten on the first log call, when initialization replaces it
        // with the client path.
        set { configFile = value; }
    }
    private static string configFile = "NOT SET YET!";

    private static readonly object initLock = new object();
    
    private static bool isInitialized = false;
    
    /// Lookup dictionary of Log Levels - one for each class' fullname
    private static Dictionary<string, LogLevel> lookupLoggers =  new Dictionary<string,LogLevel>();

    /// Defines LogLevels, which will be set for each logger as default.
    private static LogLevel defaultLogLevel = LogLevel.INFO;
    
    /// Log levels in order of increasing severity.
    public enum LogLevel
    {
        /// <summary>
        /// The numeric order matters: a level is enabled when it is at or above the logger's
        /// threshold.
        /// </summary>
        TRACE = 0,
        DEBUG = 1,
        INFO = 2,
        WARN = 3,
        ERROR = 4,
        FATAL = 5
    }
	
	#endregion
	
	#region Setting the configuration
	
    /// Ensures wrapper is initialized before being used.
    private static void LoggingWrapperInit()
    {
        // The lock makes only the first caller proceed; the flag is set before configuring, so
        // later callers return at once, even before configuration has finished.
        lock (initLock) 
        {
            if (isInitialized) 
            {
                return;
            }
           
            isInitialized = true;
        } // end lock
		
		configFile = GetConfigFilePathForClient();
	    Configure(configFile);
	}

    /// Constructs path for configfile
    private static string GetConfigFilePathForClient()
    {
        // Application.dataPath is a UnityEngine call, so the first log call has to happen where
        // Unity allows that call, normally the main thread.
        return UnityEngine.Application.dataPath + PATH_CONFIG;
    }

	
	private static void Configure(string configFile) {
	}

	#endregion


    //==============Begin== log level trace ? ================
    /// <summary>
    /// Checks whether this logger is enabled for the <c>LogLevel.TRACE</c> level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if trace is enabled; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// The default implementation returns <c>true</c> if the log level of the
    /// underlying logger is <c>TRACE</c> or less severe.
    /// <note>
    /// When using something else than log4net <c>underlying logger</c> is just referring
    /// to the wrapped facility
    /// </note>
    /// </remarks>
    public bool IsTraceEnabled
    {
        get
        {
            // Every level check and every log call goes through initialization, so the first use
            // of any logger sets up the facade.
            LoggingWrapperInit();
            // With the default INFO level, trace is disabled unless a TRACE level is set for this
            // type or as the default.
            return IsEnabled(LogLevel.TRACE);
        }
    }

    //==============Begin== log level debug ? ================
    /// <summary>
    /// Checks whether this logger is enabled for the <c>DEBUG</c> level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if debug is enabled; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// The default implementation returns <c>true</c> if the log level of the
    /// underlying logger is <c>DEBUG</c> or less severe.
    /// <note>
    /// When using something else than log4net <c>underlying logger</c> is just referring
    /// to the wrapped facility
    /// </note>
    /// </remarks>
    public bool IsDebugEnabled
    {
        get
        {
            LoggingWrapperInit();
            return IsEnabled(LogLevel.DEBUG);
        }
    }


    //==============Begin== log level info ? ================
    /// <summary>
    /// Checks whether this logger is enabled for the <c>INFO</c> level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if info is enabled; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// The default implementation returns <c>true</c> if the log level of the
    /// underlying logger is <c>INFO</c> or less severe.
    /// <note>
    /// When using something else than log4net <c>underlying logger</c> is just referring
    /// to the wrapped facility
    /// </note>
    /// </remarks>
    public bool IsInfoEnabled
    {
        get
        {
            LoggingWrapperInit();
            return IsEnabled(LogLevel.INFO);
        }
    }


    //==============Begin== log level warn? ================
    /// <summary>
    /// Checks whether this logger is enabled for the <c>WARN</c> level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if warn is enabled; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// The default implementation returns <c>true</c> if the log level of the
    /// underlying logger is <c>WARN</c> or less severe.
    /// <note>
    /// When using something else than log4net <c>underlying logger</c> is just referring
    /// to the wrapped facility
    /// </note>
    /// </remarks>
    public bool IsWarnEnabled
    {
        get
        {
            LoggingWrapperInit();
            return IsEnabled(LogLevel.WARN);
        }
    }

    //==============Begin== log level error? ================
    /// <summary>
    /// Checks whether this logger is enabled for the <c>ERROR</c> level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if error is enabled; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// The default implementation returns <c>true</c> if the log level of the
    /// underlying logger is <c>ERROR</c> or less severe.
    /// <note>
    /// When using something else than log4net <c>underlying logger</c> is just referring
    /// to the wrapped facility
    /// </note>
    /// </remarks>
    public bool IsErrorEnabled
    {
        get
        {
            LoggingWrapperInit();
            return IsEnabled(LogLevel.ERROR);
        }
    }

    //==============Begin== log level fatal? ================
    /// <summary>
    /// Checks whether this logger is enabled for the <c>FATAL</c> level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if fatal is enabled; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// The default implementation returns <c>true</c> if the log level of the
    /// underlying logger is <c>FATAL</c> or less severe.
    /// <note>
    /// When using something else than log4net <c>underlying logger</c> is just referring
    /// to the wrapped facility
    /// </note>
    /// </remarks>
    public bool IsFatalEnabled
    {
        get
        {
            LoggingWrapperInit();
            return IsEnabled(LogLevel.FATAL);
        }
    }

    //==============Begin== log message trace with object message ================
    /// <summary>
    /// This method is used to log a message with an object of type
    /// <see cref="object"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsTraceEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Trace(object message)
    {
        LoggingWrapperInit();
        // Each level's log method first checks whether that level is enabled, using the per-type
        // level or else the default.
        if (IsTraceEnabled == true)
        {
            UnityEngine.Debug.Log(message);
        }
    }


    //==============Begin== log message debug with object message ================
    /// <summary>
    /// This method is used to log a message with an object of type
    /// <see cref="object"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsDebugEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Debug(object message)
    {
        LoggingWrapperInit();
        if (IsDebugEnabled == true)
        {
            UnityEngine.Debug.Log(message);
        }
    }


    //==============Begin== log message info with object message ================
    /// <summary>
    /// This method is used to log a message with an object of type
    /// <see cref="object"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsInfoEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Info(object message)
    {
        LoggingWrapperInit();
        if (IsInfoEnabled == true)
        {
            UnityEngine.Debug.Log(message);
        }
    }


    //==============Begin== log message warn with object message ================
    /// <summary>
    /// This method is used to log a message with an object of type
    /// <see cref="object"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsWarnEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Warn(object message)
    {
        LoggingWrapperInit();
        if (IsWarnEnabled == true)
        {
            // WARN maps to LogWarning; both ERROR and FATAL map to LogError, so the Unity console
            // does not tell them apart.
            UnityEngine.Debug.LogWarning(message);
        }
    }


    //==============Begin== log message error with object message ================
    /// <summary>
    /// This method is used to log a message with an object of type
    /// <see cref="object"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsErrorEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Error(object message)
    {
        LoggingWrapperInit();
        if (IsErrorEnabled == true)
        {
            UnityEngine.Debug.LogError(message);
        }
    }


    //==============Begin== log message fatal with object message ================
    /// <summary>
    /// This method is used to log a message with an object of type
    /// <see cref="object"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsFatalEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Fatal(object message)
    {
        LoggingWrapperInit();
        if (IsFatalEnabled == true)
        {
            // FATAL shares LogError with ERROR; only the level threshold separates the two.
            UnityEngine.Debug.LogError(message);
        }
    }





    //==============Begin== log message trace with extended message and exception ================ 
    /// <summary>
    /// This method is used to log a message <c>message</c> with an additional exception <c>t</c> 
    /// representing the reason this message must be logged.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsTraceEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Trace(object message, System.Exception t)
    {
        LoggingWrapperInit();
        if (IsTraceEnabled == true)
        {
            // Output is the message, then the exception type and message, then the stack trace,
            // each on its own line. The exception t must be non-null or this line throws.
            UnityEngine.Debug.Log(string.Format("{0}\n{1}: {2}\n{3}", message, t.GetType().ToString(), t.Message, t.StackTrace));
        }
    }


    //==============Begin== log message debug with extended message and exception ================ 
    /// <summary>
    /// This method is used to log a message <c>message</c> with an additional exception <c>t</c> 
    /// representing the reason this message must be logged.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsDebugEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Debug(object message, System.Exception t)
    {
        LoggingWrapperInit();
        if (IsDebugEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format("{0}\n{1}: {2}\n{3}", message, t.GetType().ToString(), t.Message, t.StackTrace));
        }
    }


    //==============Begin== log message info with extended message and exception ================ 
    /// <summary>
    /// This method is used to log a message <c>message</c> with an additional exception <c>t</c> 
    /// representing the reason this message must be logged.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsInfoEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Info(object message, System.Exception t)
    {
        LoggingWrapperInit();
        if (IsInfoEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format("{0}\n{1}: {2}\n{3}", message, t.GetType().ToString(), t.Message, t.StackTrace));
        }
    }


    //==============Begin== log message warn with extended message and exception ================ 
    /// <summary>
    /// This method is used to log a message <c>message</c> with an additional exception <c>t</c> 
    /// representing the reason this message must be logged.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsWarnEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Warn(object message, System.Exception t)
    {
        LoggingWrapperInit();
        if (IsWarnEnabled == true)
        {
            UnityEngine.Debug.LogWarning(string.Format("{0}\n{1}: {2}\n{3}", message, t.GetType().ToString(), t.Message, t.StackTrace));
        }
    }


    //==============Begin== log message error with extended message and exception ================ 
    /// <summary>
    /// This method is used to log a message <c>message</c> with an additional exception <c>t</c> 
    /// representing the reason this message must be logged.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsErrorEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Error(object message, System.Exception t)
    {
        LoggingWrapperInit();
        if (IsErrorEnabled == true)
        {
            UnityEngine.Debug.LogError(string.Format("{0}\n{1}: {2}\n{3}", message, t.GetType().ToString(), t.Message, t.StackTrace));
        }
    }


    //==============Begin== log message fatal with extended message and exception ================ 
    /// <summary>
    /// This method is used to log a message <c>message</c> with an additional exception <c>t</c> 
    /// representing the reason this message must be logged.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsFatalEnabled"/>, and on success logs the message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void Fatal(object message, System.Exception t)
    {
        LoggingWrapperInit();
        if (IsFatalEnabled == true)
        {
            UnityEngine.Debug.LogError(string.Format("{0}\n{1}: {2}\n{3}", message, t.GetType().ToString(), t.Message, t.StackTrace));
        }
    }





    //==============Begin== log message formatted with object message ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger.
    /// </summary>
    /// <param name="format">The format to use to log the message.</param>
    /// <param name="args">Optional arguments to use when formatting the message.</param>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsTraceEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void TraceFormat(String format, params object[] args)
    {
        // The string is only built when the level is enabled, so a disabled level costs just the
        // level lookup. A format and args that do not match throw FormatException from here.
        LoggingWrapperInit();
        if (IsTraceEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format(format, args));
        }
    }


    //==============Begin== log message formatted with debug message ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger.
    /// </summary>
    /// <param name="format">The format to use to log the message.</param>
    /// <param name="args">Optional arguments to use when formatting the message.</param>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsDebugEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void DebugFormat(String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsDebugEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format(format, args));
        }
    }


    //==============Begin== log message formatted with info message ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger.
    /// </summary>
    /// <param name="format">The format to use to log the message.</param>
    /// <param name="args">Optional arguments to use when formatting the message.</param>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsInfoEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void InfoFormat(String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsInfoEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format(format, args));
        }
    }


    //==============Begin== log message formatted with warn message ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger.
    /// </summary>
    /// <param name="format">The format to use to log the message.</param>
    /// <param name="args">Optional arguments to use when formatting the message.</param>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsWarnEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void WarnFormat(String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsWarnEnabled == true)
        {
            UnityEngine.Debug.LogWarning(string.Format(format, args));
        }
    }


    //==============Begin== log message formatted with error message ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger.
    /// </summary>
    /// <param name="format">The format to use to log the message.</param>
    /// <param name="args">Optional arguments to use when formatting the message.</param>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsErrorEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void ErrorFormat(String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsErrorEnabled == true)
        {
            UnityEngine.Debug.LogError(string.Format(format, args));
        }
    }


    //==============Begin== log message formatted with fatal message ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger.
    /// </summary>
    /// <param name="format">The format to use to log the message.</param>
    /// <param name="args">Optional arguments to use when formatting the message.</param>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsFatalEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void FatalFormat(String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsFatalEnabled == true)
        {
            UnityEngine.Debug.LogError(string.Format(format, args));
        }
    }





    //==============Begin== log message formatted with object message and format provider ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger using the 
    /// provided <paramref name="provider"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsTraceEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void TraceFormat(IFormatProvider provider, String format, params object[] args)
    {
        // Like the overload above, but the provider controls number and date formatting, e.g.
        // CultureInfo.InvariantCulture for a stable decimal point.
        LoggingWrapperInit();
        if (IsTraceEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format(provider, format, args));
        }
    }


    //==============Begin== log message formatted with debug message and format provider ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger using the 
    /// provided <paramref name="provider"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsDebugEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void DebugFormat(IFormatProvider provider, String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsDebugEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format(provider, format, args));
        }
    }


    //==============Begin== log message formatted with Info message and format provider ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger using the 
    /// provided <paramref name="provider"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsInfoEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void InfoFormat(IFormatProvider provider, String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsInfoEnabled == true)
        {
            UnityEngine.Debug.Log(string.Format(provider, format, args));
        }
    }


    //==============Begin== log message formatted with Warn message and format provider ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger using the 
    /// provided <paramref name="provider"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsWarnEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void WarnFormat(IFormatProvider provider, String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsWarnEnabled == true)
        {
            UnityEngine.Debug.LogWarning(string.Format(provider, format, args));
        }
    }


    //==============Begin== log message formatted with error message and format provider ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger using the 
    /// provided <paramref name="provider"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsErrorEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void ErrorFormat(IFormatProvider provider, String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsErrorEnabled == true)
        {
            UnityEngine.Debug.LogError(string.Format(provider, format, args));
        }
    }


    //==============Begin== log message formatted with fatal message and format provider ================ 
    /// <summary>
    /// This method is used to log a message of the specified <paramref name="format"/> and
    /// <paramref name="args"/> through the underlying logger using the 
    /// provided <paramref name="provider"/>.
    /// </summary>
    /// <remarks>
    /// <param>
    /// Calls <see cref="IsFatalEnabled"/>, and on success logs the formatted message
    /// through <c>UnityEngine.Debug</c>
    /// </param>
    /// </remarks>
    public void FatalFormat(IFormatProvider provider, String format, params object[] args)
    {
        LoggingWrapperInit();
        if (IsFatalEnabled == true)
        {
            UnityEngine.Debug.LogError(string.Format(provider, format, args));
        }
    }




    /// <summary>
    /// Initializes a new instance of the <see cref="LoggingFacade"/> class.
    /// </summary>
    /// <param name="type">used to name logger (full name)</param>
    public LoggingFacade(System.Type type)
    {
        RegisterLogger(type);
    }
	
	private void RegisterLogger(System.Type type) {
		// Only the name is kept, so a level set later with SetLogLevel still takes effect for
		// loggers that already exist.
		typeFullName = type.FullName;
	}
	
	private bool IsEnabled(LogLevel level) {
		// The level is looked up on every call rather than cached, so changing the levels at
		// runtime applies at once.
		if(lookupLoggers.ContainsKey(typeFullName)) {
			LogLevel targetLevel = lookupLoggers[typeFullName];
			// Example: a type set to WARN gives WARN <= ERROR, which is enabled, but WARN <= INFO
			// is false, which is disabled.
			return targetLevel <= level;
		} else {
			return defaultLogLevel <= level;
		}     
	}
	
	private static LogLevel ParseLogLevel(string logLevel)
    {
        // Falls back to INFO when parsing fails. Enum.Parse is case-sensitive here, so "warn" is
        // rejected; a null or empty name is rejected the same way.
        LogLevel result = LogLevel.INFO;
        try {
            result = (LogLevel)Enum.Parse(typeof(LogLevel), logLevel);
        }
        catch {
            UnityEngine.Debug.LogError(string.Format("Tried to set logLevel to {0} - must be one of: TRACE, DEBUG, INFO, WARN, ERROR, FATAL",logLevel));
        }
        return result;
    }

	/// <summary>
	/// Sets the default <c>LogLevel</c> for all loggers
	/// <example>
	/// Setting the default log level via shortening the log
	/// level type to <c>LogLevel.</c>
	/// <code>
	/// LoggingFacade.SetDefaultLogLevel(LogLevel.WARN);
	/// </code>
	/// </example>
	/// </summary>
	/// <param name="level">Target log level</param>
	public static void SetDefaultLogLevel(LogLevel level)
    {
        defaultLogLevel = level;
    }
	
	/// <summary>
	/// Sets the default <c>LogLevel</c> for all loggers from the name of the level.
	/// <example>
	/// <code>
	/// LoggingFacade.SetDefaultLogLevel("WARN");
	/// </code>
	/// </example>
	/// </summary>
	/// <param name="logLevel">Name of the target log level</param>
    public static void SetDefaultLogLevel(string logLevel)
    {
        // An unknown name resets the default to INFO instead of leaving it unchanged.
        SetDefaultLogLevel(ParseLogLevel(logLevel));
    }
	
    /// <summary>
    /// Sets the <c>LogLevel</c> of the logger for the given <c>Type</c>.
    /// </summary>
    /// <param name="type">Type to which the log level will be applied.</param>
    /// <param name="level">Target log level</param>
    public static void SetLogLevel(System.Type type, LogLevel level)
    {
        // Overwrites any earlier level set for this type.
        lookupLoggers[type.FullName] = level;
    }

    /// <summary>
    /// Sets the <c>LogLevel</c> of the logger for the type with the given full name.
    /// </summary>
    /// <param name="typeFullName">Full type name to which the log level will be applied.</param>
    /// <param name="logLevel">Name of the target log level</param>
    public static void SetLogLevel(string typeFullName, string logLevel)
    {
        // An unparsable level stores INFO for this type, which overrides the default.
        lookupLoggers[typeFullName] = ParseLogLevel(logLevel);		
	}
	
}
