/*
 * Hooks Unity's global log stream and sorts each message by LogType. Only exceptions go anywhere:
 * they are sent to the game API's error report with their stack trace. The object survives scene
 * loads, and Init must be called for anything to be routed.
 */
using ElneRo;
using UnityEngine;
using APIClass;

public class LogRouterManager : MonoBehaviourSingleton<LogRouterManager>
{
    protected override void OnAwake()
    {
		// Kept across scene loads so the log subscription outlives the scene that created it.
		DontDestroyOnLoad(gameObject);
    }
    public void Init()
	{
        // Each call to Init adds another handler, so calling it twice would report every exception
        // twice.
        Application.logMessageReceived += OnLog;

    }
    /// <summary>
    /// Log types not matched by a case are ignored.
    /// </summary>
    void OnLog(string condition,string stackTrace,LogType type)
    {
        switch(type)
        {
            case LogType.Assert:
                LogAssertion(condition,stackTrace);
                break;
            case LogType.Error:
                LogError(condition,stackTrace);
                break;
            case LogType.Exception:
                LogException(condition,stackTrace);
                break;
            case LogType.Warning:
                LogWarning(condition,stackTrace);
                break;
            case LogType.Log:

                LogMessage(condition,stackTrace);
                break;
        }
    }
    void LogAssertion(string condition,string stackTrace)
    {
	}

	/// <summary>
	/// This is the only handler with a body. It passes both the message and the stack trace to
	/// System_Error_Report.
	/// </summary>
	void LogException(string condition,string stackTrace)
	{
		GameAPI.Instance.System_Error_Report(condition, stackTrace);
	}

    void LogError(string condition,string stackTrace)
    {
	}

    void LogWarning(string condition,string stackTrace)
    {
	}
    void LogMessage(string condition,string stackTrace)
    {
	}


}
