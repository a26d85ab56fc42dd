/*
 * Runs the video-list menu, filling a scrolling list with one panel per video from either a web
 * search through Web or static_videos. When a panel is chosen, playback is allowed or refused
 * based on the "watch" count and "full" flag in PlayerPrefs, or on a pending reward. The first
 * video chosen only slides to the current next panel and repoints it at the Player panel. After
 * that, each choice starts or resumes playback through Web and Player. Other scripts reach this
 * menu through the static o, which is set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
	#region Variables
	public List<Video> static_videos = new List<Video>();
	[SerializeField] RectTransform contents;
	[SerializeField] GameObject videoPanelPrefab;
	public Text errorMsg;
	public Animator loading;
	public AudioClip[] audios;
	[HideInInspector]
	public AudioSource audio;
	/// <summary>
	/// Because it is static, creating a new Menu does not reset it.
	/// </summary>
	private static bool instructed;
	private int videoId;
	public static Menu o;
	public GameObject old_video;
	public GameObject purchaseMsg;
	public Button o_btn;
	public Button n_btn;
	public Text video_id;
	#endregion
	public void UI_RemoveAdds()
	{
		Debug.Log("Remove Adds Purchased");
		PlayerPrefs.SetInt("full", 1);
	}

	public void UI_StartView(Dragable dragable)
	{
		Player.o.isVideoList = true;
		Drag.o.Next(dragable);
	}

	IEnumerator returnAgain(Dragable dragable)
	{
		yield return new WaitForSeconds(2);
		Drag.o.PreviousReverse(dragable);
	}

	public void UI_Refresh()
	{
		StopAllCoroutines();
		StartCoroutine(Web.o.PlayVideoFromNetwork(Web.o.videoUrl));
		o.errorMsg.transform.parent.gameObject.SetActive(false);
	}

	public void UI_PlayVideo(Text id)
	{
		Player.o.isVideoIsPlaying = true;
		// Playback is allowed while fewer than three videos have been counted, after the purchase,
		// or once after a rewarded ad; otherwise a rewarded ad is offered.
		if (PlayerPrefs.GetInt("watch", 0) < 3 || PlayerPrefs.GetInt("full", 0) == 1 || Player.o.reward_video)
		{
			Drag.o.Next(GetComponent<Dragable>());
			// The ID text holds the video's index in Player.o.videos, as written by AddVideoPanel.
			videoId = int.Parse(id.text);
			Video video = Player.o.videos[videoId];
			video_id = id;
			Player.o.reward_video = false;
			// An ad is shown at counts 1, 2 and 3 and skipped at 0 and 4.
			if (PlayerPrefs.GetInt("watch") % 4 != 0)
			{
				AdManager.o.ShowVideo();
			}

			if (instructed)
			{
				// When the same video is paused it resumes instead of reloading.
				if (Player.o.player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED && Web.o.videoUrl == video.ID)
				{
					Player.o.player.Play();
				}
				else
				{
					Player.o.video = video;
					StopAllCoroutines();
					StartCoroutine(Web.o.PlayVideoFromNetwork(video.ID));
					PlayerPrefs.SetInt("watch", PlayerPrefs.GetInt("watch", 0) + 1);
				}

				Player.o.Reset();
				Input.gyro.enabled = false;
				Input.gyro.enabled = true;
			}
			else
			{
				// On the first choice the slide went to whatever nextPanel held, and
				// UI_Instructions later starts this video; repointing nextPanel sends later
				// choices straight to the Player panel.
				GetComponent<Dragable>().nextPanel = Player.o.GetComponent<RectTransform>();
				instructed = true;
			}

			audio.Pause();
			AdManager.o.Remove_banner();
		}
		else
		{
			AdManager.o.ShowRewarded();
		}
	}

	public void UI_Instructions(Dragable dragable)
	{
		Video video = Player.o.videos[videoId];
		Drag.o.Next(dragable);
		Player.o.video = video;

		StartCoroutine(Web.o.PlayVideoFromNetwork(video.ID));
		PlayerPrefs.SetInt("watch", PlayerPrefs.GetInt("watch", 0) + 1);

	}

	//Functions
	public void AddVideoPanel(Video video)
	{
		RectTransform trans = Instantiate(videoPanelPrefab).GetComponent<RectTransform>();
		trans.SetParent(contents);
		// The height grows with each child and the new panel stacks below the others: with
		// 200-high panels, the third one makes contents 600 high and sits at y = -400.
		contents.sizeDelta = new Vector2(contents.sizeDelta.x, contents.childCount * trans.sizeDelta.y);
		trans.anchoredPosition = new Vector3(0, -(contents.childCount - 1) * trans.sizeDelta.y);
		trans.sizeDelta = new Vector2(0, trans.sizeDelta.y);
		trans.localScale = Vector3.one;
		// The video must already be in Player.o.videos; UI_PlayVideo parses this index back.
		trans.Find("ID").GetComponent<Text>().text = Player.o.videos.IndexOf(video).ToString();
		trans.Find("Title").GetComponent<Text>().text = video.title;
		trans.Find("Channel").GetComponent<Text>().text = video.channel;
		trans.Find("Published").GetComponent<Text>().text = video.published;
		trans.Find("Views").GetComponent<Text>().text = video.views;
		trans.Find("Length/Value").GetComponent<Text>().text = video.length;
		StartCoroutine(Web.o.DownloadImage(video.ID, trans.Find("Thumbnail").GetComponent<Image>()));
	} 

	public void ClearVideoPanels()
	{
		for (int i = 0; i < contents.childCount; i++)
			Destroy(contents.GetChild(i).gameObject);
	}	

	public void old_video_btn()
	{
		o_btn.GetComponent<Image>().color = Color.red;
		n_btn.GetComponent<Image>().color = Color.gray;
		ClearVideoPanels();
		StartCoroutine(Web.o.SearchYoutube());
	}

	public void new_video_btn()
	{
		o_btn.GetComponent<Image>().color = Color.gray;
		n_btn.GetComponent<Image>().color = Color.red;
		ClearVideoPanels();
		Player.o.videos.Clear();
		// The wait lets the panels destroyed above leave contents at the end of the frame, since
		// AddVideoPanel lays panels out by childCount.
		StartCoroutine(Load_videos(0.5f));
	}
	IEnumerator Load_videos(float WaitTime)
	{
		yield return new WaitForSeconds(WaitTime);
		for (int i = 0; i < static_videos.Count; i++)
		{
			Player.o.videos.Add(static_videos[i]);
			Menu.o.AddVideoPanel(static_videos[i]);
		}
	}

	IEnumerator banner(float WaitTime)
	{
		yield return new WaitForSeconds(WaitTime);
		AdManager.o.ShowBanner();
	}

	#region Start_Awake
	void Awake()
	{
		o = this;
	}

	void Start()
	{
		print("1");
		o_btn.GetComponent<Image>().color = Color.red;
		n_btn.GetComponent<Image>().color = Color.gray;

		Player.o.player.Stop();
		StartCoroutine(Web.o.SearchYoutube());

		audio = GetComponent<AudioSource>();
		// Integer Random.Range excludes its upper bound, so the index always falls inside audios.
		audio.clip = audios[UnityEngine.Random.Range(0, audios.Length)];
		audio.Play();

		StartCoroutine(banner(1.5f));

	}
	#endregion

	public void clickOnRateUs()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.virtualhorror&hl=en");
	}

	public void clickOnMoreGames()
	{
		Application.OpenURL("https://play.google.com/store/apps/developer?id=ExampleStudio&hl=en");
	}

}
