using UnityEngine;
using Xunit;

public class DragTests
{
    [Fact]
    public void A_long_drag_goes_on_and_a_short_one_slides_back()
    {
        foreach (var (dx, pivot) in new[] { (-100f, 1.5f), (-20f, 0.5f) })
        {
            Loop.Reset();
            var drag = new GameObject("Managers").AddComponent<Drag>();
            var start = new GameObject("StartView").AddComponent<Dragable>();
            var list = (RectTransform)new GameObject("VideoList").transform;
            list.pivot = new Vector2(-0.5f, 0.5f);
            start.nextPanel = list;
            Loop.Frame();
            Input.mousePosition = new Vector3(640, 360);
            drag.UI_Begin();
            for (int i = 1; i <= 10; i++) { Input.mousePosition = new Vector3(640 + dx * i / 10, 360); drag.UI_Still(start); }
            drag.UI_End(start);
            Loop.Wait(1);
            Assert.Equal(pivot, start.currPanel.pivot.x, 3);
        }
    }
}
