/*
 * Runtime logging helper, created automatically at load as a persistent RuntimeConsole object. It
 * listens to Unity's log stream. For errors and exceptions while on a local-area network, it
 * emails the message, stack trace and basic device details once per distinct message hash. Static
 * conditional helpers log only in editor or development builds, and calls to them are removed
 * elsewhere.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

using Dollhouse.Core;
using FastSerializer;
using System;
using System.Net;
using System.Net.Mail;

[IgnoreFastSerialize]
public class Logger: MonoBehaviour
{

    private static Logger _instance;
    private static GameObject consoleGameObject;
    private List<FrameLog> frameLog = new List<FrameLog>();
    private GUIStyle labelStyle = new GUIStyle();
    /// <summary>
    /// Static, so a message hash that was sent is not sent again for the rest of the process, even
    /// if the Logger object is recreated.
    /// </summary>
    private static HashSet<uint> errors=new HashSet<uint>();
    public static Logger Instance { get {
            if (_instance == null)
            {
                SetInstance();
            }
            return _instance;
        } }

    /// <summary>
    /// Runs when the runtime loads, so the logger exists before scene code asks for Instance; the
    /// getter repeats the call if the object is gone.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void SetInstance()
    {
        if (_instance == null)
        {
            consoleGameObject = new GameObject("RuntimeConsole", typeof(Logger));
            DontDestroyOnLoad(consoleGameObject);
            _instance = consoleGameObject.GetComponent<Logger>();

        }
    }


    private struct FrameLog
    {
        public object obj;
        public int frame;
    }



	Texture2D GetColor(Color color)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, color);
		// Apply(true, true) uploads the pixel with mipmaps and makes the texture non-readable, so
		// SetPixel cannot be used on it afterwards.
		texture.Apply(true, true);
		texture.name = "loggerColor";
		return texture;
	}



    void Awake()
    {
        Application.logMessageReceived += LogReceived;
        labelStyle.normal.background = GetColor( new Color(0f, 0.3f, 0.5f, 0.6f));

        labelStyle.normal.textColor = Color.white;

        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
    }
	void OnDestroy()
	{
		Application.logMessageReceived -= LogReceived;
    }

    private void LogReceived(string message, string stackTrace, LogType type)
    {
        // Messages containing either of two fixed substrings are dropped before any other check.
        if (message.Contains("Could not connect to FCM") || message.Contains("ParsePushUnityHelper"))
            return;

        if (type == LogType.Error || type == LogType.Exception)
        {
            if (!string.IsNullOrEmpty(stackTrace) && !string.IsNullOrEmpty(message) && DHGameManager.Instance != null 
                && Application.internetReachability== NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                try
                {
					uint hash = DHUtilities.Hash(message);

                    // The hash is recorded only after SendAsync starts, so a message whose send
                    // setup throws is tried again the next time it is logged; the empty catch
                    // keeps exceptions out of the log callback.
                    if (!errors.Contains(hash))
					{
						MailMessage Email = new MailMessage();
                        string GameName = DHGameManager.Instance.GameName;
						Email.From = new MailAddress("log@"+GameName+".com");
						Email.To.Add("bugreports@mail.example");

                        Email.Subject = General.GetUDID();

						StringBuilder str = new StringBuilder();
                        str.Append("\n");
						str.Append("Operating System:" + SystemInfo.operatingSystem + "\n");
						str.Append("Device Model:" + SystemInfo.deviceModel + "\n");
						str.Append("memory Size:" + SystemInfo.systemMemorySize + "\n");
						str.Append(message);
						str.Append("\n");
						str.Append(stackTrace);

						Email.Body = str.ToString();

						SmtpClient smtpServer = new SmtpClient("mail.example");
						smtpServer.Port = 26;
						smtpServer.Credentials = new NetworkCredential("support@mail.example", "SMTP_PASSWORD");
						smtpServer.EnableSsl = true;
						// The message and client are disposed when the asynchronous send
						// completes, whether or not it succeeded.
						smtpServer.SendCompleted += (s, e) => { Email.Dispose(); smtpServer.Dispose(); };
						smtpServer.SendAsync(Email,null);

						errors.Add(hash);
                    }
                }
                catch { }

            
            }
        }

    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void DevLog(object obj, bool onlyCurrentFrame = false)
    {
        // With onlyCurrentFrame set to true, nothing is logged.
        if (!onlyCurrentFrame)
            UnityEngine.Debug.Log(obj);

    }

    [Conditional("UNITY_EDITOR")]
    public static void EditorLog(object obj, bool onlyCurrentFrame = false)
    {
        if (!onlyCurrentFrame)
            UnityEngine.Debug.Log(obj);
    }

    [Conditional("UNITY_EDITOR")]
    public static void EditorLogWithTrace(object obj)
    {
        string stackTrace = Environment.StackTrace;
        // The search starts at index 10, and everything before the first "at" found from there is
        // cut off before the trace is appended.
        int index = stackTrace.IndexOf("at", 10);

        if (index != -1)
            stackTrace = stackTrace.Remove(0, index);

        UnityEngine.Debug.Log(obj+" "+ stackTrace);
    }


}
