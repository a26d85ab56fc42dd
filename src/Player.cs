/*
 * Drives the playback screen. Every frame, Update treats Escape as a back step across three states
 * (playing, video list, start view), copies the playback position onto the slider, reacts when a
 * clip ends, and hides the controls once inactiveTime has passed. Disabling the component stops
 * that loop; this happens while seeking, while paused and after a clip ends, and
 * Web.PlayVideoFromNetwork switches it back on. Each interaction pushes inactiveTime 3.5 s ahead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Player : MonoBehaviour {
    #region Variables
    #region Predefined
    public Dragable videoList;
    public Dragable startView;
    public Image back;
    public Slider slider;
    public Pointer pointer;
    public GameObject UI;
    public GameObject play;
    public GameObject pause;
    public GameObject VRView;
    public GameObject camView;
    public GameObject loading;
    public MediaPlayerCtrl player; 
    [SerializeField] GameObject vrBtn;
    [SerializeField] GameObject camBtn;
    #endregion
    [HideInInspector]
    public Video video;
    [HideInInspector]
    public float inactiveTime;
    [HideInInspector]
    public float clipTime;
    private float clipLength;
    public List<Video> videos = new List<Video>();
    public bool reward_video;
    public bool isVideoIsPlaying;
    public bool isVideoList;
    public static Player o;
    #endregion

    #region Start_Awake_Update
    void Awake()
    {
        o = this;
    }

    void Update()
    {
        // Only the first matching branch runs, so each press goes back one level: player to list,
        // list to start view, and start view to quitting.
        if (Input.GetKeyDown(KeyCode.Escape) && isVideoIsPlaying)
        {
            AdManager.o.ShowVideo();
            UI_Back(videoList);
            isVideoIsPlaying = false;
            isVideoList = true;
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && !isVideoIsPlaying && isVideoList)
        {
            AdManager.o.ShowVideo();
            isVideoList = false;
            Drag.o.PreviousReverse(startView);
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && !isVideoIsPlaying && !isVideoList)
        {
            Application.Quit();
        }

        clipTime = player.GetSeekPosition();
        clipLength = player.GetDuration();
        if (clipLength > 0)
        {
            // The slider holds a fraction from 0 to 1, and it is only set once a duration is
            // known, so there is no division by zero.
            slider.value = clipTime / clipLength;
        }
        if (Player.o.player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
        {
            // Uses the same gate as Menu.UI_PlayVideo, and the next video wraps around: from index
            // 4 of 5, (4+1) % 5 gives 0.
            if (PlayerPrefs.GetInt("watch", 0) < 3 || PlayerPrefs.GetInt("full", 0) == 1 || reward_video)
            {
                video = videos[(videos.IndexOf(video) + 1) % videos.Count];
                StopAllCoroutines();
                StartCoroutine(Web.o.PlayVideoFromNetwork(video.ID));
                PlayerPrefs.SetInt("watch", PlayerPrefs.GetInt("watch", 0) + 1);
                reward_video = false;
            }

            else
            {
                UI_Back(GetComponent<Dragable>());
                print("Calling");
                AdManager.o.ShowRewarded();
                UI_VRView(false); 
            }

            // Stopping Update means the END state is handled once, until the next load turns
            // Update back on.
            enabled = false;
        }
        if (UI.activeSelf && Time.time > inactiveTime)
            UI_SetActive(false);
        loading.SetActive(Player.o.player.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING);
    }
    #endregion

    public void UI_SetSlider(bool isDown)
    {
        // While the knob is held, Update is stopped so it cannot overwrite the slider.
        if (isDown)
            enabled = false;
        
        else
        {
            // Seeks to the slider's share of the duration, so 0.25 of 120000 seeks to 30000.
            player.SeekTo((int)(slider.value * clipLength));
            enabled = true;
        }
        inactiveTime = Time.time + 3.5f;
    }
   
	public void UI_Play(bool flag)
    {
        if (flag == true)
        {
            print("i am calling");
            this.player.Play();
            this.loading.SetActive(false);
        }
        else
        {
            player.Pause();
        }
        // Pausing stops Update as well, and playing restarts it.
        enabled = flag;
        play.SetActive(!flag);
        pause.SetActive(flag);
        inactiveTime = Time.time + 3.5f;
    }

    public void UI_Info()
    {
        print("https://support.google.com/cardboard");
        Application.OpenURL("https://support.google.com/cardboard");
    }

    public void UI_Back(Dragable dragable)
    {
        isVideoIsPlaying = false;
        player.Stop();
		AdManager.o.ShowVideo();
		AdManager.o.ShowBanner();
        Drag.o.Previous(dragable);
        Menu.o.audio.Play();
    }

    public void UI_VRView(bool flag)
    {
        VRView.SetActive(flag);
        camView.SetActive(!flag);
        vrBtn.SetActive(!flag);
        camBtn.SetActive(flag);
        pointer.gameObject.SetActive(flag);
        inactiveTime = Time.time + 3.5f;
    }

    public void UI_SetActive(bool flag)
    {
        UI.SetActive(flag);
        pointer.pointer.gameObject.SetActive(flag);
        inactiveTime = Time.time + 3.5f;
    }

    public void Reset()
    {
        slider.value = 0;
        UI.SetActive(false);
        play.SetActive(false);
        pause.SetActive(true);
    }
}
