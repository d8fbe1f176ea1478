/*
 * Bridges a browser WebSocket to C# in a WebGL player by generating JavaScript and running it
 * through Application.ExternalEval. Connect installs an object on window, keyed by a random
 * per-instance id, that opens the socket and sends open, close, error and message events back into
 * Unity through SendMessage, addressed to the owner GameObject's hierarchy path. Each event
 * arrives as a string of the form id, colon, event letter, optional payload at the static
 * JavascriptUWebSocketEvent. That method looks the instance up in the shared sockets table and
 * invokes the matching delegate. Send and Close call into the same window object, so Connect must
 * run before either of them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace PlayerIOClient.Internal
{

    class UWebSocket
    {
        /// <summary>
        /// Registry of live instances keyed by id, so the static event entry point can route a
        /// browser event to its object. Entries are added in the constructor and removed only on
        /// the first close event.
        /// </summary>
        static Dictionary<string, UWebSocket> sockets = new Dictionary<string, UWebSocket>();

        string id;
        string endpoint;
        string path;
        /// <summary>
        /// Set on the first close event so that OnClose fires at most once for each instance.
        /// </summary>
        bool closed;

        public delegate void OpenEventHandler();
        /// <summary>
        /// Each of the four handlers is invoked without a null check when its event arrives, so all
        /// of them need a handler assigned before Connect.
        /// </summary>
        public OpenEventHandler OnOpen;

        public delegate void CloseEventHandler();
        public CloseEventHandler OnClose;

        public delegate void MessageEventHandler(string message);
        public MessageEventHandler OnMessage;

        public delegate void ErrorEventHandler();
        public ErrorEventHandler OnError;

        public UWebSocket(GameObject owner, string endpoint)
        {
            // Dashes are removed so the id can follow "window." as a JavaScript identifier: "uws"
            // followed by 32 hex digits.
            id = "uws" + Guid.NewGuid().ToString().Replace("-", "");
            if (Application.platform != RuntimePlatform.WebGLPlayer) throw new ApplicationException("only works in WebGL");
            this.endpoint = endpoint;

            GameObject o = owner;
            // Builds the owner's absolute hierarchy path, which the page passes to SendMessage as
            // the target object. For example, an owner Socket under Net under Root gives
            // /Root/Net/Socket.
            path = "/" + o.name;
            while (o.transform.parent != null)
            {
                o = o.transform.parent.gameObject;
                path = "/" + o.name + path;
            }

            // Registration comes last, so a constructor that throws leaves no entry in the table.
            sockets[id] = this;
        }

        public void Send(string message)
        {
            // Calls the send function that Connect installed. In binary mode that function treats
            // the message as base64 and sends the decoded bytes; otherwise the text is sent
            // unchanged.
            Application.ExternalEval("window." + id + ".send(" + jsStr(message) + ")");
        }

        public void Close()
        {
            // This only asks the browser to close. OnClose and removal from sockets happen later,
            // when the close event comes back through JavascriptUWebSocketEvent.
            Application.ExternalEval("window." + id + ".ws.close()");
        }

        public void Connect()
        {
            var jscode = new StringBuilder();

            // The window object's callback prefixes each event with the id and a colon, then
            // delivers it to JavascriptUWebSocketEvent through SendMessage.
            jscode.AppendLine("window." + id + " = {");
            jscode.AppendLine("	callback:function(message){");
            // On the first event the callback scans every window property for objects that have
            // SendMessage and caches them. Each property read is wrapped in try because some
            // window properties throw when read.
            jscode.AppendLine("		if(!window." + id + ".instances){");
            jscode.AppendLine("			window." + id + ".instances = [];");
            jscode.AppendLine("			for(var x in window){try{");
            jscode.AppendLine("				if(window[x]&&window[x].SendMessage){");
            jscode.AppendLine("					window." + id + ".instances.push(window[x]);");
            jscode.AppendLine("				}");
            jscode.AppendLine("			}catch(e){}}");
            // If no instance is found, an alert explains that the result of
            // UnityLoader.instantiate must be stored on window.
            jscode.AppendLine("			if(window." + id + ".instances.length == 0){");           
            jscode.AppendLine("				alert('Error: The object returned from UnityLoader.instantiate() should be stored in a global variable on window somewhere. (e.g. window.gameInstance = UnityLoader.instantiate(...)')");
            jscode.AppendLine("			}");
            jscode.AppendLine("		}");
            // Every cached instance receives the event, with the owner's hierarchy path as the
            // target and JavascriptUWebSocketEvent as the method.
            jscode.AppendLine("		for(var i=0;i!=window."+id+".instances.length;i++){");
            jscode.AppendLine("			window."+id+".instances[i].SendMessage(" + jsStr(path) + ",'JavascriptUWebSocketEvent', '"+id+":'+message);");
            jscode.AppendLine("		}");
            jscode.AppendLine("	}");
            jscode.AppendLine("};");

            // Lookup table for the encoder and decoder: the 64 standard base64 characters, then
            // '=' at index 64, which is used as padding.
            jscode.AppendLine("window."+id+".base64str= 'ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/= '");
            // Encodes a byte array three bytes at a time into four characters. Reading past the
            // end yields undefined, which isNaN catches. With one byte left over, the last two
            // outputs become 64 ('='); with two left over, only the last one does. Worked example:
            // bytes 77 97 give s=19, o=22, u=4, a=64, which encodes as "TWE=".
            jscode.AppendLine("window."+id+".base64encode=function(e) {");
	        jscode.AppendLine("	var t = '';");
	        jscode.AppendLine("	var n, r, i, s, o, u, a;");
	        jscode.AppendLine("	var f = 0;");
            jscode.AppendLine("	while (f < e.length) {");
            jscode.AppendLine("		n = e[f++];");
            jscode.AppendLine("		r = e[f++];");
            jscode.AppendLine("		i = e[f++];");
            jscode.AppendLine("		s = n >> 2;");
            jscode.AppendLine("		o = (n & 3) << 4 | r >> 4;");
            jscode.AppendLine("		u = (r & 15) << 2 | i >> 6;");
            jscode.AppendLine("		a = i & 63;");
            jscode.AppendLine("		if (isNaN(r)) {");
            jscode.AppendLine("			u = a = 64");
            jscode.AppendLine("		} else if (isNaN(i)) {");
            jscode.AppendLine("			a = 64");
            jscode.AppendLine("		}");
            jscode.AppendLine("		t = t +");
            jscode.AppendLine("		window."+id+".base64str.charAt(s) +");
            jscode.AppendLine("		window."+id+".base64str.charAt(o) +");
            jscode.AppendLine("		window."+id+".base64str.charAt(u) +");
            jscode.AppendLine("		window."+id+".base64str.charAt(a)");
            jscode.AppendLine("	}");
            jscode.AppendLine("	return t");
            jscode.AppendLine("},");
            // Strips characters outside the alphabet, then maps each group of four characters back
            // to up to three bytes. Padding (index 64) in the third or fourth slot suppresses the
            // matching byte. The output length is three quarters of the input length, minus the
            // characters from the first '=' onward. For example, "TWE=" gives 3 - 1 = 2 bytes, 77
            // and 97.
            jscode.AppendLine("window."+id+".base64decode=function(e) {");
            jscode.AppendLine("	e = e.replace(/[^A-Za-z0-9+/=]/g, '');");
            jscode.AppendLine("	var eqIndex = e.indexOf('=')");
            jscode.AppendLine("	var length = ((e.length * 3) / 4) - (eqIndex > 0 ? (e.length - eqIndex) : 0)");
            jscode.AppendLine("	var result = new Uint8Array(length)");
            jscode.AppendLine("	var ctr = 0");
            jscode.AppendLine("	var n, r, i;");
            jscode.AppendLine("	var s, o, u, a;");
            jscode.AppendLine("	var f = 0;");
            jscode.AppendLine("	while (f < e.length) {");
            jscode.AppendLine("		s = window."+id+".base64str.indexOf(e.charAt(f++));");
            jscode.AppendLine("		o = window."+id+".base64str.indexOf(e.charAt(f++));");
            jscode.AppendLine("		u = window."+id+".base64str.indexOf(e.charAt(f++));");
            jscode.AppendLine("		a = window."+id+".base64str.indexOf(e.charAt(f++));");
            jscode.AppendLine("		n = s << 2 | o >> 4;");
            jscode.AppendLine("		r = (o & 15) << 4 | u >> 2;");
            jscode.AppendLine("		i = (u & 3) << 6 | a;");
            jscode.AppendLine("		result[ctr++] = n");
            jscode.AppendLine("		if (u != 64) {");
            jscode.AppendLine("			result[ctr++] = r");
            jscode.AppendLine("		}");
            jscode.AppendLine("		if (a != 64) {");
            jscode.AppendLine("			result[ctr++] = i");
            jscode.AppendLine("		}");
            jscode.AppendLine("	}");
            jscode.AppendLine("	return result");
            jscode.AppendLine("}");

            // Reads the engine name and major version from the user agent, so "Firefox/11" gives
            // engine Firefox and version 11. Both stay null when nothing matches.
            jscode.AppendLine("window."+id+".browsers = (/(WebKit|Firefox|Trident)\\/([0-9]+)/gi).exec(navigator.userAgent);");
            jscode.AppendLine("window."+id+".engine = window."+id+".browsers && window."+id+".browsers.length >= 3 ? window."+id+".browsers[1] : null;");
            jscode.AppendLine("window."+id+".version = window."+id+".browsers && window."+id+".browsers.length >= 3 ? parseInt(window."+id+".browsers[2]) : null;");
            // Binary mode is selected for WebKit 535 and up (when FileReader exists), Firefox 11
            // and up, or Trident 6 and up.
            jscode.AppendLine("window."+id+".supportsBinaryWebsockets = window.FileReader && (window."+id+".engine == 'WebKit' && window."+id+".version >= 535) || (window."+id+".engine == 'Firefox' && window."+id+".version >= 11) || (window."+id+".engine == 'Trident' && window."+id+".version >= 6);");

            // Any exception while creating the socket or wiring its handlers is reported as an 'E'
            // event, so it does not escape ExternalEval.
            jscode.AppendLine("try{");
            jscode.AppendLine("	window."+id+".ws = new WebSocket(" + jsStr(endpoint) + ")");
            jscode.AppendLine("	window."+id+".ws.onopen = function(){window."+id+".callback('O', '')}");
            jscode.AppendLine("	window."+id+".ws.onclose = function(){window."+id+".callback('C', '')}");
            jscode.AppendLine("	window."+id+".ws.onerror = function(){window."+id+".callback('E', '')}");
            // In binary mode, outgoing strings are base64-decoded into bytes before sending. Each
            // incoming Blob is read into an ArrayBuffer and base64-encoded, so C# handles base64
            // text in both directions. In text mode, strings pass through unchanged.
            jscode.AppendLine("	if(window."+id+".supportsBinaryWebsockets){");
            jscode.AppendLine("		window."+id+".send = function(m){window."+id+".ws.send(window."+id+".base64decode(m))}");
            jscode.AppendLine("		window."+id+".ws.onmessage = function(e){");
            jscode.AppendLine("			var fr = new FileReader();");
            jscode.AppendLine("			fr.onloadend = function() {window."+id+".callback('M'+window."+id+".base64encode(new Uint8Array(fr.result)))}");
            jscode.AppendLine("			fr.readAsArrayBuffer(e.data);");
            jscode.AppendLine("		}");
            jscode.AppendLine("	}else{");
            jscode.AppendLine("		window."+id+".send = function(m){window."+id+".ws.send(m)}");
            jscode.AppendLine("		window."+id+".ws.onmessage = function(e){window."+id+".callback('M'+e.data)}");
            jscode.AppendLine("	}");
            jscode.AppendLine("}catch(e){window."+id+".callback('E', '')}");

            // Runs the whole script at once, which starts the connection. Events arrive later
            // through the window callback.
            Application.ExternalEval(jscode.ToString());
        }

        public static void JavascriptUWebSocketEvent(string message)
        {
            // Expects an id, a colon, then at least one event letter. For example, id:Mabc yields
            // letter M and payload abc. A colon at index 0, a missing letter, an unregistered id
            // or an unknown letter drops the message.
            int splitIndex = message.IndexOf(":");
            if (splitIndex > 0 && message.Length >= splitIndex + 2)
            {
                string id = message.Substring(0, splitIndex);
                UWebSocket socket;
                if (sockets.TryGetValue(id, out socket))
                {
                    switch (message[splitIndex + 1])
                    {
                        case 'O':
                            socket.OnOpen();
                            break;
                        case 'C':
                            if (!socket.closed) //Make sure that close callback is only called once - Work around for Firefox calling onclose twice
                            {
                                socket.OnClose();
                                socket.closed = true;
                                // After removal, any later event carrying this id is dropped by
                                // the lookup above.
                                sockets.Remove(id);
                            }
                            break;
                        case 'E':
                            socket.OnError();
                            break;
                        case 'M':
                            // The payload is everything after the letter and may be empty.
                            socket.OnMessage(message.Substring(splitIndex + 2));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Produces a double-quoted JavaScript string literal for embedding in generated code. Null
        /// becomes the bare literal null.
        /// </summary>
        private static string jsStr(string input)
        {
            if (input == null) return "null";

            var sb = new StringBuilder();

            sb.Append('"');

            for (int i = 0; i < input.Length; i++)
            {
                switch (input[i])
                {
                    // Quotes and backslashes are escaped so the literal cannot end early.
                    case '"':
                    case '\\':
                        sb.Append('\\');
                        sb.Append(input[i]);
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    case '\b':
                        sb.Append("\\b");
                        break;
                    default:
                        // Printable ASCII from 32 to 126 is copied as is.
                        if (input[i] >= 32 && input[i] <= 126)
                        {
                            sb.Append(input[i]);
                        }
                        else if (input[i] >= 0xD800 && input[i] <= 0xDFFF)
                        {
                            // Surrogate halves are copied unchanged, so a surrogate pair still
                            // forms one character in the literal.
                            sb.Append(input[i]);
                        }
                        else
                        {
                            //Unknown symbols enter \u0020 format
                            var chars = new char[4];
                            int code = input[i];
                            for (int j = 0; j < 4; j++)
                            {
                                int remainder = code % 16;
                                chars[3 - j] = (char)(remainder < 10 ? (48 + remainder) : (65 + (remainder - 10)));
                                code = code >> 4;
                            }
                            sb.Append("\\u");
                            sb.Append(chars);
                        }
                        break;
                }
            }

            return sb.Append('"').ToString();
        }

    }
}
