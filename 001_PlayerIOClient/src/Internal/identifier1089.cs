using System;
using UnityEngine;

namespace PlayerIOClient.Internal
{
    /// <summary>
    /// Abstract embedded web view. Events from the page reach Callback through TriggerEvent.
    /// </summary>
    abstract class identifier1089
    {
        public enum identifier1093 { PageLoaded, MessageFromPage }
        public delegate void identifier1092(identifier1093 type, string arguments);

        public identifier1092 Callback;
        protected readonly string CallbackReceiverPath;
        protected readonly GameObject CallbackReceiver;

        public abstract string identifier1091 { get; }

        public abstract void Navigate(string url);

        public abstract void UpdateDisplay(int top, int left, int width, int height, bool webViewVisible, bool loadingVisible);

        public abstract void RemoveAllCookies();

        /// <summary>
        /// Always false here, so dialogs refuse to start.
        /// </summary>
        public static bool identifier1090
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Always throws in this class, whatever parent is given.
        /// </summary>
        public static identifier1089 Create(GameObject parent = null)
        {
			throw new ApplicationException("UWebView is not supported in the current environment.");
		}

        internal void TriggerEvent(identifier1093 type, string data)
        {
            // Callback must be set before the page can raise events, because it is invoked without
            // a null check.
            Callback(type, data);
        }

        internal virtual void OnUpdate() { }

        internal virtual void OnGUI() { }

        /// <summary>
        /// Cleanup runs only when a callback receiver object exists.
        /// </summary>
        public void Dispose()
        {
            if (CallbackReceiver != null)
            {
                UnityEngine.Object.Destroy(CallbackReceiver);
                Cleanup();
            }
        }

        protected abstract void Cleanup();
    }

}
