/*
 * Slides full-screen UI panels sideways by animating the x of each RectTransform pivot: 0.5 is
 * centred, 1.5 is one panel width off to the left, and -0.5 is one width off to the right. For a
 * single drag, UI_Begin, UI_Still and UI_End must run in that order, because they share
 * lastPositionX and dragX. Together they move the current panel with the pointer, keep its
 * neighbours one width to either side, and on release either finish the move or let it spring
 * back. Next, Previous and their Reverse forms each start two Slide coroutines on this component.
 */
using System.Collections;
using UnityEngine;

public class Drag : MonoBehaviour {
    float lastPositionX;
    float dragX;

    public static Drag o;

    void Awake() {
        o = this;
    }

    public void Next(Dragable item)
    {
        StartCoroutine(Slide(item.currPanel, "LeftOut"));
        StartCoroutine(Slide(item.nextPanel, "LeftIn"));
    }
	
    public void Previous(Dragable item)
    {
        StartCoroutine(Slide(item.currPanel, "RightOut"));
        StartCoroutine(Slide(item.prevPanel, "RightIn"));
    }

    public void NextReverse(Dragable item)
    {
        StartCoroutine(Slide(item.currPanel, "RightIn"));
        StartCoroutine(Slide(item.nextPanel, "RightOut"));
    }

    public void PreviousReverse(Dragable item)
    {
        StartCoroutine(Slide(item.currPanel, "LeftIn"));
        StartCoroutine(Slide(item.prevPanel, "LeftOut"));
    }

    public void UI_Begin()
    {
        lastPositionX = Input.mousePosition.x;
    }

    public void UI_Still(Dragable item)
    {
        // dragX holds only the last frame's movement in pixels, and UI_End reads it as the flick.
        dragX = Input.mousePosition.x - lastPositionX;
        lastPositionX = Input.mousePosition.x;

        // Dividing by the screen width turns pixels into pivot units: dragging 100 px right on a
        // 1000 px screen lowers pivot.x by 0.1, which moves the panel right.
        item.currPanel.pivot = new Vector2(item.currPanel.pivot.x - dragX / Screen.width, item.currPanel.pivot.y);
        if (item.prevPanel)
            item.prevPanel.pivot = new Vector2(item.currPanel.pivot.x + 1, item.prevPanel.pivot.y);
        else
            item.currPanel.pivot = new Vector2(item.currPanel.pivot.x < 0.5f ? 0.5f : item.currPanel.pivot.x, item.currPanel.pivot.y);
        if (item.nextPanel)
            item.nextPanel.pivot = new Vector2(item.currPanel.pivot.x - 1, item.nextPanel.pivot.y);
        else
            item.currPanel.pivot = new Vector2(item.currPanel.pivot.x > 0.5f ? 0.5f : item.currPanel.pivot.x,item.currPanel.pivot.y);
    }

    public void UI_End(Dragable item)
    {
        print(Screen.width);
        // This is integer division, so a 1080 px screen gives a threshold of 5 px of movement in
        // the last frame.
        int acceptableDistance = Screen.width / 200;
        if (item.prevPanel && item.currPanel.pivot.x<0.5f)
        {
            // The move back completes on a rightward flick, or, when not flicking left, once the
            // panel is past halfway (pivot below 0); otherwise both panels return.
            if (dragX > acceptableDistance || (dragX > -acceptableDistance && item.currPanel.pivot.x < 0))
                Previous(item);
            else
                PreviousReverse(item);
        }
        else if (item.nextPanel)
        {
            if (dragX < -acceptableDistance || (dragX < acceptableDistance && item.currPanel.pivot.x > 1))
                Next(item);
            else
                NextReverse(item);
        }
    }

    public static IEnumerator Slide(RectTransform trans, string direction)
    {
        int dir = 0;
        float target = 0;
        switch (direction)
        {
            case "LeftIn":
                dir = 1;
                target = 0.5f;
                break;
            case "LeftOut":
                dir = 1;
                target = 1.5f;
                break;
            case "RightIn":
                dir = -1;
                target = 0.5f;
                break;
            case "RightOut":
                dir = -1;
                target = -0.5f;
                break;
        }

        // Each fixed update moves the pivot 0.06 toward the target, then it snaps there exactly:
        // going from 0.5 to 1.5 takes 17 steps, reaches 1.52 and is set to 1.5. An unrecognised
        // direction leaves dir and target at zero, so the loop is skipped and pivot.x becomes 0.
        while (trans.pivot.x * dir < target * dir)
        {
            yield return new WaitForFixedUpdate();
            trans.pivot = new Vector2(trans.pivot.x + 0.06f * dir, trans.pivot.y);
        }
        trans.pivot = new Vector2(target, trans.pivot.y);
    }
}
