/*
 * Saves a screenshot under the application data folder when the configured key is pressed, then
 * posts a localized chat notice on a later frame.
 */
using System;
using UnityEngine;
using System.IO;

public class ScreenCapturer : MonoBehaviour
{
	public const string SCREENSHOT_CAPTURED_EXPRESSION = "screenshot_captured";
	public const string SCREENSHOT_DIRECTOTY_PATH = "Screenshots";
	public const string SCREENSHOT_FILE_NAME = "{0}/screenshot_{1}.png";

	public KeyCode key = KeyCode.F2;
	public int supersize = 2;

	private float lastScreenshotTime = 0;

	public void Update()
	{
		// wait for delayed screenshot to be taken
		if(lastScreenshotTime > 0) {
			// The engine defers the capture, so the notice waits until more than one frame's time
			// has passed; key presses are ignored meanwhile.
			if(Time.time - lastScreenshotTime > Time.deltaTime) {
				showChatFeedback();
				lastScreenshotTime = 0;
			}
			return;
		}

		// wait for screenshot key to be pressed
		if(Input.GetKeyDown(this.key)) {
			string extendedPath = Application.dataPath + "/" + SCREENSHOT_DIRECTOTY_PATH;
			Directory.CreateDirectory(extendedPath);
			// Names each file by the current UTC file time.
			string filename = string.Format(SCREENSHOT_FILE_NAME,
				extendedPath, DateTime.UtcNow.ToFileTime());

			Application.CaptureScreenshot(filename, this.supersize);

			Debug.Log("Saved screenshot at "+filename);
			lastScreenshotTime = Time.time;
		}
	}

	public void showChatFeedback()
	{
		if(!string.IsNullOrEmpty(SCREENSHOT_CAPTURED_EXPRESSION)) {
			ChatMessageWindow chatMessageWindow = UnityEngine.Object.FindObjectOfType<ChatMessageWindow>();
			if(chatMessageWindow != null) {
				chatMessageWindow.chatMessage("[System]", LanguageManager.Instance.getExpression(SCREENSHOT_CAPTURED_EXPRESSION));
			}
		}
	}
}
