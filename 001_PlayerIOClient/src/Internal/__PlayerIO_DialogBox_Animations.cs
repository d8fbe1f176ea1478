using System;
using System.Collections;
using UnityEngine;

namespace PlayerIOClient.Internal {
	/// <summary>
	/// Moves a dialog's box over the screen and shows its web view in it.
	/// </summary>
	class __PlayerIO_DialogBox_Animations : MonoBehaviour {
		public enum Anchor { Top, Center }

		static public int BarHeight;
		static public int Margin;

		public UWebView WebView;
		public bool WebViewLoaded;

		private float top, height;
		private int animation;

		/// <summary>
		/// Moves the box to the anchor with the given size over duration seconds, then calls back.
		/// The web view shows once loaded, except while the box is on its way to complete.
		/// </summary>
		public void Animate(Anchor anchor, int width, int height, bool complete = true, float duration = 0, Action callback = null) {
			float targetTop = anchor == Anchor.Top ? Margin : (Screen.height - height) / 2;
			StartCoroutine(animate(++animation, targetTop, width, height, complete, duration, callback));
		}

		private IEnumerator animate(int id, float targetTop, int width, float targetHeight, bool complete, float duration, Action callback) {
			float startTop = top, startHeight = height;
			var started = DateTime.UtcNow;
			while (id == animation) {
				var done = duration <= 0 ? 1 : Math.Min(1, (float)(DateTime.UtcNow - started).TotalSeconds / duration);
				top = startTop + (targetTop - startTop) * done;
				height = startHeight + (targetHeight - startHeight) * done;
				WebView.UpdateDisplay((int)top + BarHeight, (Screen.width - width) / 2, width, (int)height, WebViewLoaded && !complete, !WebViewLoaded);
				if (done >= 1) {
					if (callback != null) callback();
					yield break;
				}
				yield return null;
			}
		}
	}
}
