// The host's part: builds the scene, runs its loop frame by frame, takes the user's input as typed lines and
// prints what the screen shows.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
	public static void Main()
	{
		Scene.Build();
		Run(Console.In);
	}

	/// <summary>
	/// Runs one frame before reading any input, so Awake and Start have run when the first line
	/// arrives. After that it handles each line until the input ends or Application.Quit has been
	/// called.
	/// </summary>
	public static void Run(TextReader input)
	{
		Loop.Frame();
		// Lines are split on single spaces, so two spaces in a row give an empty word, and a
		// numeric argument in that place cannot be parsed.
		for (string line; !Application.quit && (line = input.ReadLine()) != null;) Do(line.Trim().Split(' '));
	}

	static void Do(string[] w)
	{
		float F(int i) => float.Parse(w[i]);
		// An unknown command falls through and still costs one frame. wait runs its own frames,
		// and show prints without advancing time.
		switch (w[0])
		{
			case "tap": Tap(string.Join(" ", w.Skip(1))); break;
			case "drag": DragPanel(w[1], F(2)); break;
			case "slide": Slide(F(1)); break;
			case "key": Input.keysDown.Add(KeyCode.Escape); break;
			case "gyro": Input.gyro.attitude = Quaternion.Euler(F(1), F(2), F(3)); break;
			case "wait": Loop.Wait(F(1)); return;
			case "show": Show(); return;
		}
		Loop.Frame();
	}

	// A finger taps a button on screen: by its name, or a listed video by its number; a GUI button by its caption.
	static void Tap(string name)
	{
		// GUI.Button reads this during the next frame's OnGUI, and Frame then clears it, so a tap
		// on a caption lasts one frame.
		GUI.tapped = name;
		var button = Loop.Active().Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b && b.name == name
			|| b && b.transform.Find("ID")?.GetComponent<Text>().text == name);
		// Only a button whose pivot lies within the screen's width counts, and no match gives -1.
		// A button at the centre of StartView (pivot 0.5) sits at x 640, but the same button on a
		// panel with pivot -0.5 sits at 1920 and is ignored.
		var x = button ? ((RectTransform)button.transform).position.x : -1;
		if (x >= 0 && x < Screen.width) button.onClick.Invoke();
	}

	static EventTrigger Trigger(string name) => Loop.Active().Find(g => g.name == name)?.GetComponent<EventTrigger>();

	/// <summary>
	/// Drags from the screen's centre by dx pixels in ten equal steps, with a frame after each: dx
	/// -600 moves the pointer to 580, 520 and on down to 40. EndDrag gets no frame of its own; Do
	/// supplies the next one.
	/// </summary>
	static void DragPanel(string name, float dx)
	{
		var trigger = Trigger(name);
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
		trigger.Entry("BeginDrag").Invoke();
		for (int i = 1; i <= 10; i++)
		{
			Input.mousePosition = new Vector3(Screen.width / 2 + dx * i / 10, Screen.height / 2);
			trigger.Entry("Drag").Invoke();
			Loop.Frame();
		}
		trigger.Entry("EndDrag").Invoke();
	}

	/// <summary>
	/// Nothing happens while the Seek slider is hidden, because Trigger searches only active
	/// objects. Otherwise PointerDown fires, the value is set while the slider is held, then
	/// PointerUp fires.
	/// </summary>
	static void Slide(float value)
	{
		var trigger = Trigger("Seek");
		if (trigger == null) return;
		trigger.OnPointerDown(null);
		Scene.player.slider.value = value;
		trigger.Entry("PointerUp").Invoke();
	}

	static void Show()
	{
		var menu = Scene.menu;
		var player = Scene.player;
		// The panel whose pivot x is nearest 0.5 is taken as the one on screen.
		Console.WriteLine("panel: " + Scene.panels.OrderBy(p => Math.Abs(p.pivot.x - 0.5f)).First().name);
		for (int i = 0; i < Scene.contents.childCount; i++)
		{
			var t = Scene.contents.GetChild(i);
			string Text(string n) => t.Find(n).GetComponent<Text>().text;
			var thumbnail = t.Find("Thumbnail").GetComponent<Image>().sprite ? "yes" : "no";
			Console.WriteLine($"video {Text("ID")} | {Text("Title")} | {Text("Channel")} | {Text("Published")} | thumbnail {thumbnail}");
		}
		if (menu.errorMsg.transform.parent.gameObject.activeSelf) Console.WriteLine("error: " + menu.errorMsg.text);
		var m = player.player;
		// The seek position is in milliseconds and is printed as seconds: 1500 shows as 1.50s.
		Console.WriteLine($"player: {m.GetCurrentState()} {m.link} {m.GetSeekPosition() / 1000f:0.00}s");
		Console.WriteLine("controls: " + (player.UI.activeSelf ? "shown" : "hidden") + (player.loading.activeSelf ? ", loading" : ""));
		if (player.VRView.activeSelf)
			Console.WriteLine($"vr: camera {Scene.camera.localRotation.eulerAngles} pointer {player.pointer.pointer.anchoredPosition} knob {Scene.knob.fillAmount:0.00}");
		Console.WriteLine("banner: " + (admob.Admob.Instance().banner != null ? "up" : "none"));
		Console.WriteLine($"tune: {menu.audio.clip.name} {(menu.audio.isPlaying ? "playing" : "paused")}");
		Console.WriteLine("log:" + GUILayout.shown);
	}
}
