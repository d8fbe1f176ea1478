/*
 * Runs callbacks and coroutines on Unity's main loop. Enqueue can be called from any thread: it
 * adds events to a locked list and starts a single pump coroutine the first time it is called.
 * Each frame, the pump copies out everything pending, clears the list, and runs the events outside
 * the lock, logging any exceptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Net.Sockets;
using PlayerIOClient.Internal;

namespace PlayerIOClient.Internal {
	class __PlayerIO_WWW_UnityMessageQueue__ {
		static public void Enqueue(__PlayerIO_WWW_UnityMessageQueue__.UnityEvent evt, bool first = false) {
			startUnityMessagePump();
			lock (unityEvents) {
				if (first) unityEvents.Insert(0, evt); else unityEvents.Add(evt);
			}
		}

		/// <summary>
		/// Double-checked so that concurrent first callers start only one pump coroutine.
		/// </summary>
		static private void startUnityMessagePump() {
			if (!unityMessagePumpStarted) {
				lock (unityEvents) {
					if (!unityMessagePumpStarted) {
						__PlayerIO_Util__.Get().StartCoroutine(unityMessagePump());
						unityMessagePumpStarted = true;
					}
				}
			}
		}

		static private List<__PlayerIO_WWW_UnityMessageQueue__.UnityEvent> unityEvents = new List<__PlayerIO_WWW_UnityMessageQueue__.UnityEvent>(10000);

		static private bool unityMessagePumpStarted = false;

		/// <summary>
		/// Events run outside the lock, so a callback that enqueues more work adds it for the next
		/// frame instead of blocking.
		/// </summary>
		static private IEnumerator unityMessagePump() {
			var unityEventsToRun = new __PlayerIO_WWW_UnityMessageQueue__.UnityEvent[0];
			while (true) {
				var length = 0;
				lock (unityEvents) {
					if (unityEvents.Count > 0) {
						if (unityEventsToRun.Length < unityEvents.Count) {
							// The buffer only grows, to twice the pending count; for example, 3
							// pending events give a buffer of 6.
							unityEventsToRun = new __PlayerIO_WWW_UnityMessageQueue__.UnityEvent[unityEvents.Count * 2];
						}
						unityEvents.CopyTo(unityEventsToRun, 0);
						length = unityEvents.Count;
						unityEvents.Clear();
					}
				}
				if (length > 0) {
					for (int i = 0; i < length; i++) {
						var evt = unityEventsToRun[i];
						try {
							evt.Execute();
						} catch (Exception x) {
							UnityEngine.Debug.LogError("Error in Player.IO Client: " + x);
						}
					}
				}
				// Yields once per frame, so each frame runs at most the batch that was pending
				// when it began.
				yield return null;
			}
		}

		internal abstract class UnityEvent {
			public abstract void Execute();
		}

		public class __PlayerIO_Util___UnityEvent__<T> : UnityEvent {
			public Callback<T> Callback;
			public T Value;
			public override void Execute() {
				Callback(Value);
			}
		}

		/// <summary>
		/// Starts the pump too, then runs the coroutine directly on the same interop object.
		/// </summary>
		static public void Enqueue(IEnumerator enumerator) {
			startUnityMessagePump();
			__PlayerIO_Util__.Get().StartCoroutine(enumerator);
		}

	}

}
