/*
 * Shows platform dialogs and relays their results back into the game. ShowDialog picks a platform
 * dialog path. Web players go through injected JavaScript and native mobile through WebViewDialog;
 * other platforms throw. The JavaScript path stores the callback under a random id and installs a
 * global glue function once. It then calls the page's dialog script, or queues the call if that
 * script is not loaded yet. The glue sends the result back encoded as a length-prefixed string.
 * JavascriptPlayerIOCallback decodes it and runs the saved callback once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PlayerIOClient.Internal {

	class __PlayerIO_Util__ {

		// Dialogs

		static public __PlayerIO_UnityInterop Get() {
			return __PlayerIO_UnityInterop.Get();
		}

		/// <summary>
		/// A null options dictionary is replaced with an empty one, and the JavaScript path later
		/// adds the API token to it.
		/// </summary>
		static public void ShowDialog(string dialog, Dictionary<string, string> options, string apiToken, Action<Dictionary<string, string>> callback) {
			if (options == null) {
				options = new Dictionary<string, string>();
			}
			switch (Application.platform) {
				case RuntimePlatform.WindowsWebPlayer:
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WebGLPlayer:
					javascriptDialog(dialog, options, apiToken, callback);
					break;
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.Android:
					WebViewDialog.Show(dialog, options, apiToken, callback);
					break;
				default:
					throw new PlayerIOError(ErrorCode.GeneralError, "Can't show dialog '" + dialog + "', the dialog system is not available on " + Application.platform + ".");
			}
		}

		static private void javascriptDialog(string dialog, Dictionary<string, string> arguments, string apiToken, Action<Dictionary<string, string>> callback) {
			// A GUID without dashes, in lower case, is a plain hex string, so it is safe inside
			// the single-quoted JavaScript literal built below.
			string callbackId = Guid.NewGuid().ToString().Replace("-", "").ToLower();
			savedCallbacks[callbackId] = callback;
			// The glue function is defined on window once per process and is reused by later
			// dialogs, which only differ by callback id.
			if (!addedCallbackGlue) {
				 var js = new System.Text.StringBuilder();
				 js.AppendLine("window.___PlayerIO_Unity3D_Callback___ = function(unityPath, callbackId, result){");
				 js.AppendLine("var resultStr = 'A';");
				 js.AppendLine("result['___PlayerIO_Unity3D_CallbackID___'] = callbackId;");
				 // Builds the same format as EncodeStringDictionary: "A" followed by
				 // :length:key:length:value for each entry, including the callback id entry added
				 // just before.
				 js.AppendLine("for(var x in result){resultStr+=':'+x.length+':'+x+':'+result[x].length+':'+result[x]};");
				switch (Application.platform) {
					case RuntimePlatform.WindowsWebPlayer:
					case RuntimePlatform.OSXWebPlayer:
						js.AppendLine("\tfor(var tag in {embed:1,object:1}){");
							js.AppendLine("\t\tvar list=document.getElementsByTagName(tag);");
							js.AppendLine("\t\tfor(var i=0;i!=list.length;i++){");
								js.AppendLine("\t\t\ttry{list[i].SendMessage(unityPath,'JavascriptPlayerIOCallback',resultStr)}catch(e){};");
							js.AppendLine("\t\t}");
						js.AppendLine("\t}");
						break;
					// WebGL has no plugin tag to find, so the glue scans window for any object
					// with SendMessage and caches the list. The game instance must therefore be
					// stored on a global variable.
					case RuntimePlatform.WebGLPlayer:
						js.AppendLine("\tif(!window.___PlayerIO_Unity3D_Instances___){");
							js.AppendLine("\t\twindow.___PlayerIO_Unity3D_Instances___ = [];");
							js.AppendLine("\t\tfor(var x in window){");
								js.AppendLine("\t\t\tif(window[x]&&window[x].SendMessage){");
									js.AppendLine("\t\t\t\twindow.___PlayerIO_Unity3D_Instances___.push(window[x]);");
								js.AppendLine("\t\t\t}");
							js.AppendLine("\t\t}");
							js.AppendLine("\t\tif(window.___PlayerIO_Unity3D_Instances___.length == 0){");
								js.AppendLine("\t\t\talert('Error: The object returned from UnityLoader.instantiate() should be stored in a global variable on window somewhere. (e.g. window.gameInstance = UnityLoader.instantiate(...)')");
							js.AppendLine("\t\t}");
						js.AppendLine("\t}");
						js.AppendLine("\tfor(var i=0;i!=window.___PlayerIO_Unity3D_Instances___.length;i++){");
							js.AppendLine("\t\twindow.___PlayerIO_Unity3D_Instances___[i].SendMessage(unityPath,'JavascriptPlayerIOCallback',resultStr);");
						js.AppendLine("\t}");
						break;
				}
				 js.AppendLine("}");
				 Application.ExternalEval(js.ToString());
				addedCallbackGlue = true;
			}
			// Sets the token on the options dictionary itself, so a dictionary passed by the
			// caller keeps the added key.
			arguments["__apitoken__"] = apiToken;
			var js2 = new StringBuilder();
			// The Unity object path and callback id are baked into the JavaScript callback, so the
			// glue can route the result to this object's JavascriptPlayerIOCallback.
			var callbackPath = "window.___PlayerIO_Unity3D_Callback___('" + Get().Path + "','" + callbackId + "',r)";
			var js3 = "function(r){" + callbackPath + "}";
			js2.AppendLine("if(!document.getElementById('publishingnetwork')){alert('When using publishing network methods, the containing html page must include the //piocdn.com/publishingnetwork.js script')};");
			js2.AppendLine("if(window.PublishingNetwork){");
				js2.AppendLine("\twindow.PublishingNetwork.dialog(" + jsonEncode(dialog) + "," + getJavascriptLiteral(arguments) + "," + js3 + ");");
			js2.AppendLine("}else{");
				// If the script has not loaded yet, the call is queued on a global array instead
				// of being made now.
				js2.AppendLine("\tif(!window.PublishingNetwork_WaitingCalls){window.PublishingNetwork_WaitingCalls=[]};");
				js2.AppendLine("\twindow.PublishingNetwork_WaitingCalls.push(['dialog'," + jsonEncode(dialog) + "," + getJavascriptLiteral(arguments) + "," + js3 + "])");
			js2.AppendLine("}");
			Application.ExternalEval(js2.ToString());
		}

		/// <summary>
		/// Unknown or already used ids are ignored. The id is removed before the callback runs, so
		/// each saved callback fires at most once, and without the internal id key.
		/// </summary>
		static public void JavascriptPlayerIOCallback(string input) {
			var result = __PlayerIO__.DecodeStringDictionary(input);
			var callbackId = result["___PlayerIO_Unity3D_CallbackID___"];
			Action<Dictionary<string, string>> callback;
			if (savedCallbacks.TryGetValue(callbackId, out callback)) {
				result.Remove("___PlayerIO_Unity3D_CallbackID___");
				savedCallbacks.Remove(callbackId);
				callback(result);
			}
		}

		/// <summary>
		/// Emits a JSON-style object literal; the separator check works because the builder holds
		/// just "{" before the first pair.
		/// </summary>
		static private string getJavascriptLiteral(Dictionary<string, string> options) {
			var jsonOptions = new System.Text.StringBuilder("{");
			if (options != null) {
				foreach (var kvp in options) {
					jsonOptions.Append(jsonOptions.Length == 1 ? "" : ",").Append(jsonEncode(kvp.Key)).Append(":").Append(jsonEncode(kvp.Value));
				}
			}
			jsonOptions.Append("}");
			return jsonOptions.ToString();
		}
		static private string jsonEncode(string input) {
			if (input == null) {
				return "null";
			}
			var result = new StringBuilder();
			result.Append("\"");
			for (int i = 0; i < input.Length; i++) {
				switch (input[i]) {
					case '\\': case '"': result.Append('\\'); result.Append(input[i]); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\n': result.Append("\\n"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default:
						// Escape any non-ASCII or control characters:
						if (input[i] >= ' ' && input[i] <= '~') {
							result.Append(input[i]);
						} else {
							// Escape 4 hex digits:
							// A surrogate pair is escaped half by half; a lone half is dropped.
							if (char.IsSurrogate(input[i]) && !char.IsSurrogatePair(input, i) && !(i > 0 && char.IsSurrogatePair(input, i - 1))) break;
							var digits = new char[4];
							var tmp = (int)input[i];
							for (int j = 0; j < 4; j++) {
								var hex = tmp % 0x10;
								digits[3 - j] = hex < 0xA ? (char)('0' + hex) : (char)('A' + (hex - 0xA));
								tmp >>= 4;
							}
							result.Append("\\u");
							result.Append(digits);
						}
						break;
				}
			}
			result.Append("\"");
			return result.ToString();
		}

		// Callback management

		static private Dictionary<string, Action<Dictionary<string, string>>> savedCallbacks = new Dictionary<string, Action<Dictionary<string, string>>>();

		/// <summary>
		/// Set after the glue script is evaluated; it is never reset.
		/// </summary>
		static private bool addedCallbackGlue = false;

	}
}
