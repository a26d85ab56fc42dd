/*
 * Xunit tests that build the scene, feed scripted input lines to Host.Run and check the text it
 * writes to the console. The checks pick out output lines by a prefix such as "panel:" or
 * "player:". One Services server on a free loopback port is shared by all tests through
 * SERVICES_URL. Some tests point that variable at a port where nothing listens, and the
 * constructor sets it back. Static state such as PlayerPrefs counters, ad flags and the
 * AdManager.o field carries over between tests, so the assembly attribute makes them run one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene with fresh PlayerPrefs and drives it with the example's input lines.
public class JobTests
{
	/// <summary>
	/// Started once per test run, when the class is first used; its catalogue defines the video ids
	/// that Playing expects.
	/// </summary>
	static readonly string services = StartServices("catalogue.tsv");
	/// <summary>
	/// Output builds up over the whole test; Run returns only the part each call adds.
	/// </summary>
	StringWriter output = new StringWriter();

	/// <summary>
	/// AdManager.o and Menu's non-public static instructed flag would otherwise keep values from
	/// the last test, so they are reset here; instructed is reached by reflection. The console is
	/// redirected before Scene.Build so output during the build is captured too.
	/// </summary>
	public JobTests()
	{
		Environment.SetEnvironmentVariable("SERVICES_URL", services);
		AdManager.o = null;
		typeof(Menu).GetField("instructed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Console.SetOut(output);
		Scene.Build();
	}

	/// <summary>
	/// Binding port 0 lets the OS choose a free port. The listener is stopped at once, so the URL
	/// also works as an address where nothing answers.
	/// </summary>
	static string FreeUrl()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return url;
	}

	static string StartServices(string catalogue)
	{
		var url = FreeUrl();
		// Services.Start joins the catalogue name to the app directory, but Path.Combine keeps an
		// absolute second path, so a temp file path is used as given.
		Services.Start(url + "/", catalogue);
		return url;
	}

	string Run(params string[] lines)
	{
		// For example, if the output already holds 120 characters, only text from index 120 onward
		// is returned.
		int from = output.ToString().Length;
		Host.Run(new StringReader(string.Join("\n", lines)));
		return output.ToString().Substring(from);
	}

	/// <summary>
	/// Keeps the lines that start with head, minus the head. For example, "panel: VideoList" with
	/// head "panel:" gives "VideoList", and head "video" turns "video 1 | The Doll…" into "1 | The
	/// Doll…".
	/// </summary>
	static string[] Lines(string screen, string head) =>
		screen.Split('\n').Where(l => l.StartsWith(head)).Select(l => l.Substring(head.Length).Trim()).ToArray();

	static string Playing(string id) => "player: PLAYING https://videos.example/" + id + ".mp4";

	// The first view: video 1 plays.
	void Play() => Run("tap Start", "wait 1", "tap 1", "wait 1", "tap Go", "wait 2");

	[Fact]
	public void Launch_plays_a_tune_lists_the_search_and_shows_a_banner()
	{
		var second = new GameObject("Second").AddComponent<AdManager>();
		var screen = Run("wait 1", "show", "wait 2", "show");
		// Assert.False on a Unity object passes once it has been destroyed, so the extra AdManager
		// must not survive.
		Assert.False(second);
		Assert.Equal(new[] { "none", "up" }, Lines(screen, "banner:"));
		Assert.Matches("tune: Tune[123] playing", screen);
		// Counts the video lines from both shows together.
		Assert.Equal(8, Lines(screen, "video").Length);
		Assert.Contains("video 1 | The Doll 360 VR Horror | Night Frights VR | 2018-03-02 | thumbnail yes", screen);
	}

	[Fact]
	public void A_failed_search_and_an_answer_with_no_items_show_their_messages()
	{
		// Nothing listens at a fresh free port, so the search request fails.
		Environment.SetEnvironmentVariable("SERVICES_URL", FreeUrl());
		Assert.Contains("error: Check Your Internet Connection.", Run("wait 1", "show"));
		var catalogue = Path.GetTempFileName();
		// Services.Start skips the header line. The test expects this one-video catalogue to give
		// an answer with an empty items list.
		File.WriteAllText(catalogue, "id\ttitle\nbeach360x07\tSunset Beach Walk 360\tCalm Places");
		Environment.SetEnvironmentVariable("SERVICES_URL", StartServices(catalogue));
		Assert.Contains("error: Open This App Again", Run("tap Start", "wait 1", "tap Old", "wait 1", "show"));
	}

	[Fact]
	public void Panels_slide_on_by_button_and_by_a_long_drag_and_back_after_a_short_one()
	{
		// A drag of 300 slides the panel. A drag of -30 is too short, so the panel returns to
		// StartView, while -300 slides it back to VideoList.
		var screen = Run("tap Start", "wait 1", "show", "drag VideoList 300", "wait 1", "show",
			"drag StartView -30", "wait 1", "show", "drag StartView -300", "wait 1", "show");
		Assert.Equal(new[] { "VideoList", "StartView", "StartView", "VideoList" }, Lines(screen, "panel:"));
	}

	[Fact]
	public void Tabs_list_the_scenes_own_videos_or_search_again()
	{
		var screen = Run("tap Start", "wait 1", "tap New", "wait 0.3", "show", "wait 0.3", "show");
		// The search starts at index 4, past the first " | " at index 1, so each line is cut at
		// the separator after the title.
		Assert.Equal(new[] { "0 | Horror Movie Trailer", "1 | Roller Coaster 360" }, Lines(screen, "video").Select(l => l.Remove(l.IndexOf(" | ", 4))));
		Assert.Equal(Color.red, Scene.menu.n_btn.GetComponent<Image>().color);
		Assert.Equal(4, Lines(Run("tap Old", "wait 1", "show"), "video").Length);
		Assert.Equal(Color.gray, Scene.menu.n_btn.GetComponent<Image>().color);
	}

	[Fact]
	public void A_video_plays_after_the_instructions_then_at_once_with_an_interstitial()
	{
		// The first video shows the Instructions panel before Go plays it. The controls read
		// "loading" until playback starts.
		var screen = Run("tap Start", "wait 1", "tap 1", "wait 1", "show", "tap Go", "wait 0.5", "show", "wait 1.5", "show");
		Assert.Equal(new[] { "Instructions", "Player", "Player" }, Lines(screen, "panel:"));
		Assert.Equal(new[] { "hidden, loading", "hidden, loading", "hidden" }, Lines(screen, "controls:"));
		Assert.Contains(Playing("hx360doll02"), screen);
		// The third tune line comes from the last show, taken while the video plays.
		Assert.EndsWith("paused", Lines(screen, "tune:")[2]);
		Run("tap Screen", "tap Back", "wait 2");
		// With the instructions already seen, a second video plays at once, after an interstitial.
		screen = Run("tap 2", "wait 2", "show");
		Assert.Contains("AdMob interstitial shown", screen);
		Assert.Contains("banner: none", screen);
		Assert.Contains(Playing("hx360wood03"), screen);
	}

	[Fact]
	public void Past_the_free_views_a_reward_or_its_interstitial_plays_the_video()
	{
		Play();
		Run("tap Screen", "tap Back", "wait 2");
		// Setting watch to 3 puts the next tap past the free views.
		PlayerPrefs.SetInt("watch", 3);
		// A skipped reward leaves watch at 3 and the player stopped.
		admob.Admob.Instance().viewerSkips = true;
		var screen = Run("tap 2", "wait 2", "show");
		Assert.Contains("AdMob rewarded video shown", screen);
		Assert.Equal(3, PlayerPrefs.GetInt("watch"));
		Assert.Contains("player: STOPPED", screen);
		// With no interstitial ready either, only a message is shown and nothing plays.
		admob.Admob.Instance().interstitialReady = false;
		screen = Run("tap 2", "wait 0.5", "show");
		Assert.Contains("No Video Ad Availale", screen);
		Assert.Equal(3, PlayerPrefs.GetInt("watch"));
		Assert.Contains("player: STOPPED", screen);
		admob.Admob.Instance().viewerSkips = false;
		admob.Admob.Instance().rewardedReady = true;
		screen = Run("tap 2", "wait 2", "show");
		Assert.Single(Lines(screen, "Banner Ad Destroyed"));
		Assert.Contains(Playing("hx360doll02"), screen);
		Run("tap Screen", "tap Back", "wait 2");
		PlayerPrefs.SetInt("watch", 3);
		admob.Admob.Instance().rewardedReady = false;
		screen = Run("tap 0", "wait 2", "show");
		Assert.Contains("AdMob interstitial shown", screen);
		Assert.Contains(Playing("hx360doll02"), screen);
		// Unity Ads rewards only a finished view.
		PlayerPrefs.SetInt("watch", 3);
		// Unity Ads is driven directly here. A skipped result leaves watch unchanged, while a
		// finished one after Initialize sets it to 1.
		Advertisement.viewerResult = ShowResult.Skipped;
		AdManager.o.unity.ShowRewarded();
		Assert.Equal(3, PlayerPrefs.GetInt("watch"));
		Advertisement.viewerResult = ShowResult.Finished;
		AdManager.o.unity.Initialize(true);
		AdManager.o.unity.ShowRewarded();
		Assert.Equal(1, PlayerPrefs.GetInt("watch"));
	}

	[Fact]
	public void Remove_ads_is_unpaid_in_a_run_and_sets_full_once_paid()
	{
		// Billing.paid starts false, so the purchase does not complete and full stays 0.
		Assert.Contains("Billing: not paid", Run("tap Start", "wait 1", "tap RemoveAds"));
		Assert.Equal(0, PlayerPrefs.GetInt("full"));
		Billing.paid = true;
		Run("tap RemoveAds");
		Assert.Equal(1, PlayerPrefs.GetInt("full"));
	}

	[Fact]
	public void Player_controls_pause_play_seek_switch_view_hide_and_open_help()
	{
		Play();
		var screen = Run("tap Screen", "tap Pause", "show", "tap Play", "tap Info", "slide 0.5", "show", "tap VR", "show", "wait 4", "show");
		// The four states come from the shows after Pause, after the slide, after VR and after the
		// wait of 4.
		Assert.Equal(new[] { "PAUSED", "PLAYING", "PLAYING", "PLAYING" }, Lines(screen, "player:").Select(l => l.Split(' ')[0]));
		// The second player line comes from the show after the 0.5 slide.
		Assert.EndsWith(" 15.02s", Lines(screen, "player:")[1]);
		// The controls hide again after the wait of 4.
		Assert.Equal(new[] { "shown", "shown", "shown", "hidden" }, Lines(screen, "controls:"));
		Assert.Equal(2, Lines(screen, "vr:").Length);
		Assert.Contains("OpenURL https://support.google.com/cardboard", screen);
		// A paused video of the same id resumes.
		Assert.Contains(Playing("hx360doll02"), Run("tap Screen", "tap Pause", "drag Player 300", "wait 1", "tap 1", "wait 0.5", "show"));
	}

	[Fact]
	public void At_the_end_the_next_video_plays_and_after_the_last_the_first()
	{
		Play();
		// Each wait of 32 passes the end of a video, so play moves through the catalogue order.
		Assert.Contains(Playing("hx360wood03"), Run("wait 32", "show"));
		Assert.Contains(Playing("hx360hall04"), Run("wait 32", "show"));
		// Each of the three views so far added one to watch.
		Assert.Equal(3, PlayerPrefs.GetInt("watch"));
		// Resetting watch lets the wrap to the first video play without an ad.
		PlayerPrefs.SetInt("watch", 0);
		Assert.Contains(Playing("hx360ward01"), Run("wait 32", "show"));
	}

	[Fact]
	public void At_the_free_view_limit_the_end_goes_back_to_the_list_with_a_rewarded_ad_in_camera_view()
	{
		Play();
		PlayerPrefs.SetInt("watch", 3);
		admob.Admob.Instance().viewerSkips = true;
		var screen = Run("tap Screen", "tap VR", "wait 31", "show");
		Assert.Contains("AdMob rewarded video shown", screen);
		Assert.Contains("panel: VideoList", screen);
		// No vr line appears, because the list replaces the camera view.
		Assert.DoesNotContain("vr:", screen);
	}

	[Fact]
	public void Back_key_goes_from_player_to_list_to_start_view_then_quits()
	{
		Play();
		var screen = Run("key escape", "wait 1", "show", "key escape", "wait 1", "show", "key escape", "show");
		Assert.Equal(new[] { "VideoList", "StartView" }, Lines(screen, "panel:"));
		// The third Back press happens on StartView and sets the quit flag.
		Assert.True(Application.quit);
	}

	[Fact]
	public void Refresh_loads_the_current_video_again_and_hides_the_error()
	{
		Play();
		Run("tap Screen", "tap Back", "wait 2");
		Environment.SetEnvironmentVariable("SERVICES_URL", FreeUrl());
		// Pointing SERVICES_URL at an unused port makes the Old search fail and show an error.
		Assert.Contains("error:", Run("tap Old", "wait 1", "show"));
		Environment.SetEnvironmentVariable("SERVICES_URL", services);
		var screen = Run("tap Refresh", "wait 2", "show");
		Assert.DoesNotContain("error:", screen);
		// Refresh loads the current video again, so the player reports READY with the same link.
		Assert.Contains("player: READY https://videos.example/hx360doll02.mp4", screen);
	}

	[Fact]
	public void Gyro_turns_the_VR_camera_with_the_phones_attitude()
	{
		Play();
		Assert.Contains("vr: camera (67.7, 297.3, 295.5)", Run("tap Screen", "tap VR", "gyro 10 20 0", "show"));
	}

	[Fact]
	public void Gaze_resting_on_a_control_fills_the_knob_then_clicks_it()
	{
		Play();
		// The second gyro reading aims the gaze pointer at a control. After 2 s the knob is 0.57
		// full, and 1.5 s later the control has been clicked.
		var screen = Run("tap Screen", "tap VR", "wait 4", "show", "gyro 31.640625 -126.5 0", "wait 2", "show", "wait 1.5", "show");
		Assert.Equal(new[] { "hidden", "shown", "shown" }, Lines(screen, "controls:"));
		Assert.EndsWith("pointer (450.0, -300.0) knob 0.57", Lines(screen, "vr:")[1]);
		Assert.Equal(2, Lines(screen, "vr:").Length);
	}

	[Fact]
	public void Log_shows_each_message_until_cleared()
	{
		Assert.Contains("\t1, , Log", Run("wait 1", "show"));
		// Once cleared, the screen ends with an empty "log:" line.
		Assert.EndsWith("log:", Run("tap CLear Log", "wait 0.1", "show").Trim());
	}

	[Fact]
	public void Store_links_open_the_store_pages()
	{
		// The button names are given as the scene spells them.
		var screen = Run("tap RateUs", "tap MoreGames");
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.virtualhorror", screen);
		Assert.Contains("OpenURL https://play.google.com/store/apps/developer?id=ExampleStudio", screen);
	}
}
