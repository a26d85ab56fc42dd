/*
 * Names the panel Drag moves and its optional neighbours; currPanel is taken from this object's
 * own RectTransform.
 */
using UnityEngine;

public class Dragable : MonoBehaviour {
    [HideInInspector]
    public RectTransform currPanel;
    public RectTransform prevPanel;
    public RectTransform nextPanel;

    void Start() {
        currPanel = GetComponent<RectTransform>();
    }
}
