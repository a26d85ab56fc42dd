/*
 * Handles network access for the menu and the player through coroutines that those scripts start.
 * SearchYoutube asks the YouTube Data API for matching videos, adds each result to Player.o.videos
 * and shows it as a menu panel. PlayVideoFromNetwork sends a video ID to a conversion endpoint and
 * loads the response text into the MediaPlayerCtrl as the stream address. DownloadImage fetches a
 * thumbnail into a list panel. videoUrl keeps the last requested ID, which Menu compares to decide
 * between resuming and reloading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// Holds the data for one list entry; SearchYoutube fills only ID, title, channel and published.
/// </summary>
[System.Serializable]
public class Video
{
    public string ID;
    public string title;
    public string channel;
    public string published;
    public string views;
    public string length;
}

public class Web : MonoBehaviour
{
    public static Web o;
    [HideInInspector]
    public string videoUrl;

    string youtube_search_api = "https://www.googleapis.com/youtube/v3/search?part=snippet&q=";
    string youtube_search_api_key = "&type=video&maxResults=20&key=YOUR_API_KEY";
    string youtube_url_to_mp4_api = "http://mp4api.example/projects/apis/video_url_to_mp4.php?url=www.youtube.com/watch?v=";

    void Awake()
    {
        o = this;
    }

    public IEnumerator SearchYoutube() {
		Menu.o.ClearVideoPanels();
        Menu.o.loading.gameObject.SetActive(true);
        Menu.o.loading.enabled = false;
        yield return new WaitForSeconds(0.2f);
        Menu.o.loading.enabled = true;
        Menu.o.errorMsg.transform.parent.gameObject.SetActive(false);
		
		WWW www = new WWW(youtube_search_api + "_360_horror" + youtube_search_api_key);
        Debug.Log(youtube_search_api + "_360_horror");
        yield return www;
		
		Menu.o.ClearVideoPanels();
        Menu.o.loading.gameObject.SetActive(false);
        if (string.IsNullOrEmpty(www.error))
        {
            // An empty JSON array leaves the current list unchanged.
            if (www.text != "[]")
            {
                Player.o.videos.Clear();
                JsonData myJson = JsonMapper.ToObject(www.text);

                // A response with no items shows a message instead of an empty list.
                if (myJson["items"].Count > 0)
                {
                    for (int i = 0; i < myJson["items"].Count; i++)
                    {
                        Video video = new Video();
                        video.ID = myJson["items"][i]["id"]["videoId"].ToString();
                        video.title = myJson["items"][i]["snippet"]["title"].ToString();
                        video.channel = myJson["items"][i]["snippet"]["channelTitle"].ToString();
                        // Keeps only the date part of the timestamp, before the 'T'.
                        video.published = myJson["items"][i]["snippet"]["publishedAt"].ToString().Split('T')[0];
                        Player.o.videos.Add(video);
                        Menu.o.AddVideoPanel(video);
                    }
                }
                else
                {
                    Menu.o.errorMsg.text = "Open This App Again";
                    Menu.o.errorMsg.transform.parent.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            Menu.o.errorMsg.text = "Check Your Internet Connection.";
            Menu.o.errorMsg.transform.parent.gameObject.SetActive(true);
        }
    }

    public IEnumerator PlayVideoFromNetwork(string url)
    {
        videoUrl = url;
        WWW www = new WWW(youtube_url_to_mp4_api + videoUrl);

        yield return www;
        // Turns Player's Update back on, since it stops itself on pause and at the end of a clip.
        Player.o.enabled = true;
        if (string.IsNullOrEmpty(www.error))
        {
            Player.o.player.UnLoad();
            Player.o.player.Load(www.text);

            // Waits until the load has either succeeded or failed.
            yield return new WaitUntil(() => Player.o.player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY || Player.o.player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR);

            if (Player.o.player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR)
            {
                Debug.Log("An error occurred while loading the video");
            }
            else if (Player.o.GetComponent<RectTransform>().pivot.x == 0.5f)
            {
                // The video plays only when the Player panel is centred; Slide snaps pivots to
                // exactly 0.5, so this equality holds once its slide has ended.
                Player.o.player.Play();
            }
        }
        else
        {
            Debug.Log(string.Format("An error occurred while getting the link: {0}", www.error));
        }
    }
	
	public IEnumerator DownloadImage(string id, Image img)
    {
        var url = "https://i.ytimg.com/vi/" + id + "/hqdefault.jpg";
        WWW www = new WWW(url);

        yield return www;
        
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            yield return new WaitForSeconds(1);
            print(img.name);
            // The sprite covers the whole texture and has a centred pivot.
            img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            Debug.Log(url + "  " + string.Format("An error occurred while getting the imgae: {0}", www.error));
        }
    }
}
