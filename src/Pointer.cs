/*
 * Turns head movement into a gaze pointer: each frame the gyroscope attitude sets the pointer's
 * position on the canvas. When the pointer rests in one area for 3.3 s, it clicks whatever UI
 * element lies frontmost beneath it. stillTime holds that deadline, and pushing it 10000 s ahead
 * disarms it until the pointer moves again; the knob fills over the last 3 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Pointer : MonoBehaviour {
    public RectTransform pointer;
    [SerializeField] Image knob;

    Vector2 screenSize;
    Vector2 lastPosition;
    float stillTime;

    public static Pointer o;
    PointerEventData pointerEventData;
    List<RaycastResult> objectsHit = new List<RaycastResult>();

    void Awake() {
        o = this;
    }

	void Start ()
    {
        screenSize = new Vector2(Screen.width, Screen.height);
        GetComponent<CanvasScaler>().referenceResolution = screenSize;
        objectsHit = new List<RaycastResult>();
        pointerEventData = new PointerEventData(EventSystem.current);

        stillTime = Time.time + 10000;
    }

    void Update()
    {
        // A 90° turn moves the pointer a full screen, so 30° on a 1000 px screen moves it 333 px;
        // it is then kept 10 px inside the edges.
        pointer.anchoredPosition = new Vector2(
         -Mathf.DeltaAngle(Input.gyro.attitude.eulerAngles.x, 0) / 90 * screenSize.x,
          (Gyro.orientation == 0 ? 1 : -1) * Mathf.DeltaAngle(Input.gyro.attitude.eulerAngles.y, Gyro.orientation - 90) / 90 * screenSize.y);

        pointer.anchoredPosition = new Vector2(
            Mathf.Clamp(pointer.anchoredPosition.x, -screenSize.x / 2 + 10, screenSize.x / 2 - 10),
            Mathf.Clamp(pointer.anchoredPosition.y, -screenSize.y / 2 + 10, screenSize.y / 2 - 10));

        if (Time.time > stillTime)
        {
            // The deadline is disarmed before acting, so one dwell clicks only once.
            stillTime = Time.time + 10000;
            pointerEventData.position = pointer.position;
            EventSystem.current.RaycastAll(pointerEventData, objectsHit);
            if (objectsHit.Count > 0)
            {
                // RaycastAll sorts its results, so the first hit is the frontmost one.
                var go = objectsHit[0].gameObject;
                var button = go.GetComponent<Button>();
                if (button)
                    button.onClick.Invoke();

                var evt = go.GetComponent<EventTrigger>();
                if (evt)
                    evt.OnPointerDown(pointerEventData);

                var inputField = go.GetComponent<InputField>();
                if (inputField)
                    inputField.OnSelect(pointerEventData);

                var scrollBar = go.GetComponent<Scrollbar>();
                if(scrollBar)
                {
                    scrollBar.OnPointerDown(pointerEventData);
                    scrollBar.OnPointerUp(pointerEventData);
                }
            }
        }
        if (Time.time > stillTime - 3f)
        {
            knob.fillAmount = (3 - stillTime + Time.time) / 3f;
        }
        // Movement is measured from the last recorded spot rather than the last frame, so slow
        // drift still re-arms the timer once it passes a twentieth of the screen height. The first
        // move only records a position, since lastPosition starts at zero.
        if (Vector2.Distance(lastPosition, pointer.anchoredPosition) > screenSize.y / 20)
        {
            if (lastPosition != Vector2.zero)
            {
                stillTime = Time.time + 3.3f;
                knob.fillAmount = 0;
                Player.o.UI_SetActive(true);
            }
            lastPosition = pointer.anchoredPosition;
        }
    }
}
