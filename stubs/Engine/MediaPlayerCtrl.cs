// Stand-in for the MediaPlayerCtrl video plug-in: Load keeps the link and turns READY after a moment of loading;
// Play counts the position up with time until the clip's length, then END.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public string link;
	public int length = 30000; // the clip's length in ms, which a device reads from the file
	MEDIAPLAYER_STATE state;
	float position, readyAt;

	public MEDIAPLAYER_STATE GetCurrentState() => state;
	public int GetSeekPosition() => (int)position;
	public int GetDuration() => link == null ? 0 : length;
	public void SeekTo(int ms) => position = Mathf.Clamp(ms, 0, length);
	public void UnLoad() { link = null; state = MEDIAPLAYER_STATE.NOT_READY; }

	public void Load(string url)
	{
		link = url;
		position = 0;
		state = MEDIAPLAYER_STATE.NOT_READY;
		readyAt = Time.time + 1;
	}

	public void Play() { if (state != MEDIAPLAYER_STATE.NOT_READY) state = MEDIAPLAYER_STATE.PLAYING; }
	public void Pause() { if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED; }

	public void Stop()
	{
		if (state != MEDIAPLAYER_STATE.NOT_READY) state = MEDIAPLAYER_STATE.STOPPED;
		position = 0;
	}

	void Update()
	{
		if (state == MEDIAPLAYER_STATE.NOT_READY && link != null && Time.time >= readyAt) state = MEDIAPLAYER_STATE.READY;
		if (state == MEDIAPLAYER_STATE.PLAYING && (position += Loop.step * 1000) >= length)
		{
			position = length;
			state = MEDIAPLAYER_STATE.END;
		}
	}
}
