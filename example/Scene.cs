// The scene as the engine would load it: the objects, their components, the references the scripts take from the
// inspector, and the buttons and drag entries wired to the scripts' UI_ methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>
	/// Host.Show reads the menu, the player, the video list contents, the VR camera and the knob
	/// from these fields.
	/// </summary>
	public static Menu menu;
	public static Player player;
	public static Transform contents, camera;
	public static Image knob;
	/// <summary>
	/// Panel fills this in creation order, so index 0 is StartView, 1 VideoList, 2 Instructions and
	/// 3 Player. Build clears it because it is static.
	/// </summary>
	public static List<RectTransform> panels = new List<RectTransform>();
	static Drag drag;

	/// <summary>
	/// Loop.Reset comes first, so a second Build starts from an empty scene with fresh preferences
	/// and fresh ad and billing state. The Drag component must exist before the panels, because
	/// their drag entries point at it.
	/// </summary>
	public static void Build()
	{
		Loop.Reset();
		panels.Clear();
		var managers = new GameObject("Managers");
		drag = managers.AddComponent<Drag>();
		managers.AddComponent<Web>();
		managers.AddComponent<Log>();
		var billing = managers.AddComponent<Billing>();
		var ads = managers.AddComponent<AdManager>();
		ads.admob = new AdMob();
		// Set writes non-public instance fields by reflection. A field name it cannot find leaves
		// GetField null and throws.
		Set(ads.admob, "Android", new AdmobAd { bannerID = "banner-id", interstitialID = "interstitial-id", rewardedID = "rewarded-id" });
		ads.unity = new UnityAd();
		Set(ads.unity, "AndroidID", "unity-game-id");
		Set(ads, "testingMode", true);

		var canvas = new GameObject("Canvas").transform;
		// StartView's pivot of 0.5 centres it on the screen. A pivot of -0.5 places each of the
		// other panels one screen width to the right, out of view.
		var startView = Panel("StartView", canvas, 0.5f);
		var videoList = Panel("VideoList", canvas, -0.5f);
		var instructions = Panel("Instructions", canvas, -0.5f);
		var playerView = Panel("Player", canvas, -0.5f);
		// StartView's previous and next panels and the Player's previous panel are all VideoList.
		startView.prevPanel = startView.nextPanel = playerView.prevPanel = panels[1];
		videoList.prevPanel = panels[0];
		videoList.nextPanel = panels[2];
		instructions.nextPanel = panels[3];

		var list = videoList.transform;
		menu = list.gameObject.AddComponent<Menu>();
		list.gameObject.AddComponent<AudioSource>();
		menu.audios = new[] { new AudioClip { name = "Tune1" }, new AudioClip { name = "Tune2" }, new AudioClip { name = "Tune3" } };
		// The video list is read from videos.json beside the program, so a missing or malformed
		// file stops Build.
		menu.static_videos = JsonMapper.ToObject<List<Video>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "videos.json")));
		Set(menu, "contents", contents = Make("Contents", list, 0, 200).transform);
		menu.o_btn = Btn("Old", list, -200, 320, menu, "old_video_btn");
		menu.n_btn = Btn("New", list, 200, 320, menu, "new_video_btn");
		Btn("RemoveAds", list, 500, 320, billing, "Buy");
		billing.onPurchased.AddListener(menu, "UI_RemoveAdds");
		// The error box starts hidden, and Host.Show prints its message only while this object is
		// active.
		var error = Make("Error", list, active: false).transform;
		menu.errorMsg = Add<Text>("Message", error);
		Btn("Refresh", error, 0, -100, menu, "UI_Refresh");
		menu.loading = Add<Animator>("Loading", list);
		menu.purchaseMsg = Make("PurchaseMsg", list, active: false);
		Btn("Start", startView.transform, 0, 0, menu, "UI_StartView", startView);
		Btn("RateUs", startView.transform, -300, -250, menu, "clickOnRateUs");
		Btn("MoreGames", startView.transform, 300, -250, menu, "clickOnMoreGames");
		Btn("Go", instructions.transform, 0, -250, menu, "UI_Instructions", instructions);

		// The template sits under an inactive Prefabs root, so it never appears in Loop.Active and
		// gets no frame calls. Its zero width stretches it across its parent, at a height of 100.
		var panel = Make("VideoPanel", Make("Prefabs", null, active: false).transform, 0, 0, 0, 100);
		foreach (var name in new[] { "ID", "Title", "Channel", "Published", "Views", "Length" }) Add<Text>(name, panel.transform);
		Add<Text>("Value", panel.transform.Find("Length"));
		Add<Image>("Thumbnail", panel.transform);
		panel.AddComponent<Image>();
		// The argument is the template's own ID text. Instantiate maps it to the copy's ID text,
		// so each listed video passes its own ID.
		panel.AddComponent<Button>().onClick.AddListener(menu, "UI_PlayVideo", panel.transform.Find("ID").GetComponent<Text>());
		Set(menu, "videoPanelPrefab", panel);

		var view = playerView.transform;
		player = view.gameObject.AddComponent<Player>();
		player.player = view.gameObject.AddComponent<MediaPlayerCtrl>();
		player.videoList = playerView;
		player.startView = startView;
		((RectTransform)Btn("Screen", view, 0, 0, player, "UI_SetActive", true).transform).sizeDelta = Vector2.zero;
		player.UI = Make("UI", view);
		var ui = player.UI.transform;
		// Play and Pause share one position, as do VR and Cam below; Cam starts hidden.
		player.play = Btn("Play", ui, -100, -300, player, "UI_Play", true).gameObject;
		player.pause = Btn("Pause", ui, -100, -300, player, "UI_Play", false).gameObject;
		Btn("Back", ui, -550, 300, player, "UI_Back", playerView);
		Btn("Info", ui, 550, 300, player, "UI_Info");
		Set(player, "vrBtn", Btn("VR", ui, 450, -300, player, "UI_VRView", true).gameObject);
		Set(player, "camBtn", Btn("Cam", ui, 450, -300, player, "UI_VRView", false).gameObject);
		ui.Find("Cam").gameObject.SetActive(false);
		// The Image makes the slider a raycast target. The trigger's PointerDown and PointerUp
		// entries, which Host.Slide fires, call UI_SetSlider with true and false.
		player.slider = Add<Slider>("Seek", ui, 150, -300, 400, 40);
		player.slider.gameObject.AddComponent<Image>();
		var trigger = player.slider.gameObject.AddComponent<EventTrigger>();
		trigger.Entry("PointerDown").AddListener(player, "UI_SetSlider", true);
		trigger.Entry("PointerUp").AddListener(player, "UI_SetSlider", false);
		player.VRView = Make("VRView", view, active: false);
		camera = Add<Gyro>("Camera", player.VRView.transform).transform;
		player.camView = Make("CamView", view);
		player.loading = Make("Loading", view);

		// The VR canvas is a separate inactive root, so neither it nor its pointer takes part in
		// frames until it is activated.
		var vr = Make("VRCanvas", null, active: false);
		vr.AddComponent<CanvasScaler>();
		player.pointer = vr.AddComponent<Pointer>();
		var pointer = Add<Image>("Pointer", vr.transform, 0, 0, 20, 20);
		player.pointer.pointer = (RectTransform)pointer.transform;
		knob = Add<Image>("Knob", pointer.transform, 0, 0, 20, 20);
		// Neither image takes raycasts, so EventSystem.RaycastAll never reports the pointer or the
		// knob under the point.
		pointer.raycastTarget = knob.raycastTarget = false;
		Set(player.pointer, "knob", knob);
	}

	/// <summary>
	/// BeginDrag calls UI_Begin with no argument, while Drag and EndDrag pass the panel itself.
	/// </summary>
	static Dragable Panel(string name, Transform canvas, float pivot)
	{
		var dragable = Add<Dragable>(name, canvas);
		var t = (RectTransform)dragable.transform;
		t.pivot = new Vector2(pivot, 0.5f);
		panels.Add(t);
		var trigger = t.gameObject.AddComponent<EventTrigger>();
		trigger.Entry("BeginDrag").AddListener(drag, "UI_Begin");
		trigger.Entry("Drag").AddListener(drag, "UI_Still", dragable);
		trigger.Entry("EndDrag").AddListener(drag, "UI_End", dragable);
		return dragable;
	}

	/// <summary>
	/// A zero width or height stretches the object over its parent. A null parent leaves it a root
	/// of the scene.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0, bool active = true)
	{
		var g = new GameObject(name);
		var t = (RectTransform)g.transform;
		t.SetParent(parent);
		t.anchoredPosition = new Vector2(x, y);
		t.sizeDelta = new Vector2(width, height);
		g.SetActive(active);
		return g;
	}

	static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0) where T : Component, new()
	{
		return Make(name, parent, x, y, width, height).AddComponent<T>();
	}

	/// <summary>
	/// Every button is 160 by 60 and has an Image so raycasts can hit it. A null argument means the
	/// method is called with no arguments, so a method that takes a parameter needs a non-null arg.
	/// </summary>
	static Button Btn(string name, Transform parent, float x, float y, UnityEngine.Object target, string method, object arg = null)
	{
		var button = Add<Button>(name, parent, x, y, 160, 60);
		button.gameObject.AddComponent<Image>();
		button.onClick.AddListener(target, method, arg);
		return button;
	}

	static void Set(object o, string field, object value)
	{
		// GetType() searches the object's own class, so a private field declared in a base class
		// is not found.
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
	}
}
