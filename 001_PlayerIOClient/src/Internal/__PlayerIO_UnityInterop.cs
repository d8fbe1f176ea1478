using System;
using UnityEngine;

namespace PlayerIOClient.Internal {
	/// <summary>
	/// The client's game object: it runs the client's coroutines, and the page sends its events to
	/// it at Path.
	/// </summary>
	class __PlayerIO_UnityInterop : MonoBehaviour {
		static private __PlayerIO_UnityInterop instance;

		static public __PlayerIO_UnityInterop Get() {
			if (!instance) {
				instance = new GameObject("__PlayerIO_UnityInterop").AddComponent<__PlayerIO_UnityInterop>();
			}
			return instance;
		}

		public string Path {
			get { return "/" + gameObject.name; }
		}

		public void JavascriptPlayerIOCallback(string input) {
			__PlayerIO_Util__.JavascriptPlayerIOCallback(input);
		}

		public void JavascriptUWebSocketEvent(string input) {
			UWebSocket.JavascriptUWebSocketEvent(input);
		}
	}
}
