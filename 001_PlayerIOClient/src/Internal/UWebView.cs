/*
 * Declares the abstract contract for an embedded web view: navigating, placing the view and a
 * loading indicator, removing cookies, and reporting page events through Callback. Here
 * IsSupported returns false and Create always throws, so callers check IsSupported before calling
 * Create.
 */
using System;
using UnityEngine;

namespace PlayerIOClient.Internal
{
    abstract class UWebView
    {
        public enum EventType { PageLoaded, MessageFromPage }
        public delegate void EventCallback(EventType type, string arguments);

        public EventCallback Callback;
        protected readonly string CallbackReceiverPath;
        protected readonly GameObject CallbackReceiver;

        public abstract string CommunicationMethod { get; }

        public abstract void Navigate(string url);

        public abstract void UpdateDisplay(int top, int left, int width, int height, bool webViewVisible, bool loadingVisible);

        public abstract void RemoveAllCookies();

        public static bool IsSupported
        {
            get
            {
                return false;
            }
        }

        public static UWebView Create(GameObject parent = null)
        {
			throw new ApplicationException("UWebView is not supported in the current environment.");
		}

        internal void TriggerEvent(EventType type, string data)
        {
            // Callback is invoked without a null check, so it must be assigned before the view
            // raises any event.
            Callback(type, data);
        }

        internal virtual void OnUpdate() { }

        internal virtual void OnGUI() { }

        public void Dispose()
        {
            // Cleanup runs only when a CallbackReceiver exists; otherwise Dispose does nothing.
            if (CallbackReceiver != null)
            {
                UnityEngine.Object.Destroy(CallbackReceiver);
                Cleanup();
            }
        }

        protected abstract void Cleanup();
    }

}
