// Plain stand-in for the Unity engine API (Debug, Application), so the game's scripts run without Unity.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object _message) { Console.WriteLine("Log: " + _message); }
        public static void Log(object _message, Object _context) { Log(_message); }
        public static void LogWarning(object _message) { Console.WriteLine("Warning: " + _message); }
        public static void LogWarning(object _message, Object _context) { LogWarning(_message); }
        public static void LogError(object _message) { Console.WriteLine("Error: " + _message); }
        public static void LogError(object _message, Object _context) { LogError(_message); }
        public static void LogException(Exception _exception) { Console.WriteLine("Exception: " + _exception); }
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 _start, Vector3 _end) { }
        public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration = 0) { }
        public static void DrawRay(Vector3 _start, Vector3 _dir) { }
        public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration = 0) { }
    }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>
        /// Fixed here; Unity answers the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0";
        public static void OpenURL(string _url) { Console.WriteLine("OpenURL: " + _url); }
        public static void Quit() { Console.WriteLine("Application.Quit"); }
    }
}
