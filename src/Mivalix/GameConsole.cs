/*
 * Draws an in-game text console with immediate-mode GUI. Awake stores the instance in the static
 * me field. The static Log, ToggleConsole and Command methods all go through that field, so they
 * need an awakened instance in the scene. The backquote key or an on-screen button toggles the
 * console when it is enabled. Submitted text goes to Command, which only logs it. Log appends only
 * while the console is enabled and keeps the last 10000 characters.
 */
using UnityEngine;
using System;

namespace Mivalix {
	public class GameConsole : MonoBehaviour {
		public bool isConsoleEnabled;
		[HideInInspector]
		public bool isConsoleOn;
		[HideInInspector]
		public string consoleContents = string.Empty;
		private string consoleInput = string.Empty;
		public static GameConsole me;
		private Event e;
		[HideInInspector]
		public bool isFPSOn = true;
		
		/// <summary>
		/// These rects are computed from the screen size when the component is created, so they do
		/// not follow later resolution changes.
		/// </summary>
		private Rect consoleRect = new Rect(0, 0, Screen.width, Screen.height * 0.3f );
		private Rect consoleInputRect = new Rect(0, Screen.height * 0.3f, Screen.width * 0.9f, Screen.height * 0.1f );
		private Rect enterRect = new Rect(Screen.width * 0.9f, Screen.height * 0.3f, Screen.width * 0.1f, Screen.height * 0.1f );
		private Rect consoleButtonRect = new Rect(Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.height * 0.1f );
		
		private void Awake() {
			me = this;
		}
		
		private void Update() {
			if ( isConsoleEnabled && Input.GetKeyDown( KeyCode.BackQuote ) ) {
				ToggleConsole();
			}
		}
		
		private void OnGUI() {
			// This changes the shared GUI.skin on every OnGUI call, which also affects any other
			// GUI drawn with the default skin.
			GUI.skin.label.fontSize = 24;
			GUI.skin.textArea.fontSize = 24;
			GUI.skin.textField.fontSize = 24;
			GUI.skin.box.fontSize = 24;
			GUI.skin.button.fontSize = 24;
			
			GUI.skin.textArea.alignment = TextAnchor.LowerLeft;
			
			if ( isConsoleEnabled && GUI.Button( consoleButtonRect, "Toggle Console" ) ) {
				isConsoleOn = !isConsoleOn;
			}
			
			if (isConsoleOn) {
				
				e = Event.current;
				// Return submits only non-empty input, while the Enter button below submits even
				// an empty string.
				if ( e.type == EventType.KeyDown && e.keyCode == KeyCode.Return && consoleInput != string.Empty ) {
					Command( consoleInput );
					consoleInput = string.Empty;
				}
				if ( GUI.Button( enterRect, "Enter" ) ) {
					Command( consoleInput );
					consoleInput = string.Empty;
				}
				GUI.TextArea( consoleRect, me.consoleContents );
				consoleInput = GUI.TextField( consoleInputRect, consoleInput );
			}
		}
		
		public static void ToggleConsole() {
			me.isConsoleOn = !me.isConsoleOn;
		}
		
		public static void ToggleConsole( bool isOn ) {
			me.isConsoleOn = isOn;
		}
		
		// Any other scripts can call this...
		public static void Log(object message) {
			if ( me.isConsoleEnabled ) {
				me.consoleContents += "\n" + message.ToString();
				// Keeps only the newest 10000 characters; at 10050 characters, Substring(50) drops
				// the oldest 50.
				me.consoleContents = me.consoleContents.Substring(Mathf.Max(0, me.consoleContents.Length - 10000));
			}
		}
		
		public static void Command( string command ) {
			Log ( command );
		}
	}
	
	// and here is our log class
	class Console {
		/// <summary>
		/// Forwards to GameConsole.Log, so it needs the same live instance.
		/// </summary>
		public static void Log(object message) {
			GameConsole.Log(message);
		}
	}
}
