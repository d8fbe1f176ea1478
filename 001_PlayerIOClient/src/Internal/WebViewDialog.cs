/*
 * Shows one web-based dialog at a time inside a UWebView and returns its result to the caller as a
 * string dictionary. Show refuses a second dialog while one is open. The private constructor
 * builds the dialog address with query parameters and creates a child GameObject carrying
 * __PlayerIO_DialogBox_Animations. It also wires the web view's callback so that page messages
 * drive resizing and completion. On a complete message the box animates away, is destroyed, the
 * web view is disposed and the static slot is cleared, and only then does the caller's callback
 * receive the page's arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerIOClient.Internal
{

    class WebViewDialog
    {
        static WebViewDialog currentDialog = null;
        /// <summary>
        /// Scales pixel sizes relative to 72 dpi, using 72 when Screen.dpi reports 0. At 144 dpi
        /// the ratio is 2, which gives a margin of 10 and a bar height of 2.
        /// </summary>
        static float dpiRatio = (Screen.dpi == 0 ? 72 : Screen.dpi) / 72.0f;

        int margin = (int) (5 * dpiRatio);
        int barHeight = (int) (1 * dpiRatio);

        __PlayerIO_DialogBox_Animations animations;
        UWebView webview;

        public static void Show(string dialog, Dictionary<string, string> options, string apiToken, Action<Dictionary<string, string>> callback)
        {
            // Only one dialog may exist at a time. A second request gets an error dictionary
            // instead, or is silently ignored when its callback is null.
            if (currentDialog != null)
            {
                if (callback != null)
                {
                    callback(new Dictionary<string, string> {
                        { "error", "There is already a dialog active" }
                    });
                }
            }
            else
            {
                // Only the complete handler clears this slot. If the constructor throws, the slot
                // stays empty.
                currentDialog = new WebViewDialog(dialog, options, apiToken, callback);
            }
        }

        private WebViewDialog(string dialog, Dictionary<string, string> options, string apiToken, Action<Dictionary<string, string>> callback)
        {
            int dialogWidth = Screen.width - margin * 2;

            // The check runs before any objects are created, so an unsupported platform throws
            // with nothing to clean up.
            if (!UWebView.IsSupported) throw new ApplicationException("Dialogs aren't supported on the current runtime platform.");

            webview = UWebView.Create(__PlayerIO_UnityInterop.Get().gameObject);
            string dialogAddress = "http://dialogs.example/dialog/" + dialog;

            // Width and height describe the area inside the margins. For example, 1080x1920 at 144
            // dpi gives 1060 wide and 1920 - 20 - 4 = 1896 high. ncache uses the current tick
            // count so that each address differs.
            var parameters = new Dictionary<string, string> {
                { "communicationMethod", webview.CommunicationMethod },
                { "communicationChannel", Guid.NewGuid().ToString().Replace("-", "") },
                { "apiToken", apiToken },
                { "host", "unity." + Application.platform.ToString().ToLower() },
                { "layout", "mobile" },
                { "width", (Screen.width - margin * 2).ToString() },
                { "height", (Screen.height - margin * 2 - barHeight * 2).ToString() },
                { "dpi", ((int) Screen.dpi).ToString() },
                { "arguments", __PlayerIO__.EncodeStringDictionary(options) },
                { "supports", "playerio.extension.supports" },
                { "ncache", DateTime.UtcNow.Ticks.ToString() }
            };

            bool first = true;
            foreach (var parameter in parameters)
            {
                // Each value is URL-escaped, with '?' before the first parameter and '&' before
                // the rest.
                dialogAddress += (first ? "?" : "&") + parameter.Key + "=" + WWW.EscapeURL(parameter.Value);
                first = false;
            }

            GameObject dialogBox = new GameObject("Dialog-" + Guid.NewGuid().ToString().Replace("-", ""));
            dialogBox.transform.parent = __PlayerIO_UnityInterop.Get().transform;
            animations = dialogBox.AddComponent<__PlayerIO_DialogBox_Animations>();

			// These are assigned on the type itself, so every instance of the animation component
			// shares these values.
			__PlayerIO_DialogBox_Animations.BarHeight = barHeight;
			__PlayerIO_DialogBox_Animations.Margin = margin;

            animations.WebView = webview;
            webview.Callback = (type, arguments) => {
                switch (type)
                {
                    case UWebView.EventType.PageLoaded:
                        break;
                    case UWebView.EventType.MessageFromPage:
                        // A page message is an encoded dictionary holding type and arguments, and
                        // arguments is itself an encoded dictionary.
                        var message = __PlayerIO__.DecodeStringDictionary(arguments);
                        var inner = __PlayerIO__.DecodeStringDictionary(message["arguments"]);
                        switch (message["type"])
                        {
                            case "loaded":
                                // The target height is the page's reported height times
                                // devicePixelRatio; for example, 300 at ratio 2 gives 600 pixels.
                                // The loaded case animates over 0.25 s, while resize below jumps
                                // there with duration 0.
                                animations.Animate(__PlayerIO_DialogBox_Animations.Anchor.Center, dialogWidth, (int) (int.Parse(inner["height"]) * float.Parse(inner["devicePixelRatio"])), complete: false, duration: 0.25f);
                                animations.WebViewLoaded = true;
                                break;
                            case "resize":
                                animations.Animate(__PlayerIO_DialogBox_Animations.Anchor.Center, dialogWidth, (int) (int.Parse(inner["height"]) * float.Parse(inner["devicePixelRatio"])), complete: false, duration: 0);
                                break;
                            case "loading":
                                animations.WebViewLoaded = false;
                                break;
                            case "complete":
                                // Collapses to zero height at the center, then moves to the top,
                                // and only then tears down. The caller's callback therefore runs
                                // after both animations, receiving the page's inner arguments.
                                animations.Animate(__PlayerIO_DialogBox_Animations.Anchor.Center, dialogWidth, 0, duration: 0.25f, callback: () => {
                                    animations.Animate(__PlayerIO_DialogBox_Animations.Anchor.Top, dialogWidth, 0, duration: 0.25f, callback: () => {
                                        UnityEngine.Object.Destroy(dialogBox);
                                        currentDialog = null; 
                                        webview.Dispose();
                                        if (callback != null) callback(inner);
                                    });
                                });
                                break;
                        }
                        break;
                }
            };

            // Startup order: place the empty box at the top instantly, start loading the page,
            // then slide to the center. If the page has not reported loaded by then, the box opens
            // to 50 dpi-scaled pixels, which is 100 at 144 dpi.
            animations.Animate(__PlayerIO_DialogBox_Animations.Anchor.Top, dialogWidth, 0, complete: false, duration: 0);
            webview.Navigate(dialogAddress);
            animations.Animate(__PlayerIO_DialogBox_Animations.Anchor.Center, dialogWidth, 0, duration: 0.25f, callback: () => {
                if (!animations.WebViewLoaded)
                {
                    animations.Animate(__PlayerIO_DialogBox_Animations.Anchor.Center, dialogWidth, (int) (50 * dpiRatio), complete: false, duration: 0.25f);
                }
            });        
        }
    }

}
