using UnityEngine;

public class AutoAdjustFOV : MonoBehaviour
{
    public Camera theCamera;

    private void Update() {
        // aim for
        const float renderWidth = 100f;
        // don't expand or squeeze the visible width if the aspect ratio
        // bars in too much
        const float badRatioWeight = 0.8f;
        float ratio = (float)Screen.width / Screen.height;
        const float renderHeight = 60f;

        // Field of view is mostly fixed at 100, with 20% taken from the height-based term: at a
        // 16:9 ratio 60 / 1.78 is about 33.8, giving about 86.8.
        theCamera.fieldOfView = renderWidth * badRatioWeight + (renderHeight / ratio) * (1 - badRatioWeight);
    }
}
