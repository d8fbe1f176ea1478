// Stand-in for the Unity engine: the player's surroundings, which a host or test sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        OSXDashboardPlayer,
        WindowsWebPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor,
        WebGLPlayer,
        PS4
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>Every script given to ExternalEval, in order; there is no page to run them.</summary>
        public static List<string> ExternalEvalCalls = new List<string>();

        /// <summary>
        /// Settable, and LinuxPlayer by default; Unity's platform is read-only and reports the real
        /// player, as are internetReachability and the Screen values below.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void ExternalEval(string script)
        {
            ExternalEvalCalls.Add(script);
        }
    }

    public static class Screen
    {
        public static float dpi { get; set; } = 96;

        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }
    }
}
