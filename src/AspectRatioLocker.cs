/*
 * Letterboxes or pillarboxes every camera so the rendered area keeps the targetAspect
 * width-to-height ratio. The viewport rects are set in Start and again every frame, so a resized
 * window is picked up at once.
 */
using UnityEngine;

public class AspectRatioLocker : MonoBehaviour
{
    [SerializeField] private float targetAspect = 16f / 9f;

    private void Start()
    {
        SetAspectRatio();
    }

    private void Update()
    {
        SetAspectRatio();
    }

    private void SetAspectRatio()
    {
        float windowAspect = (float)Screen.width / Screen.height;
        float scaleHeight = windowAspect / targetAspect;

        foreach (Camera cam in Camera.allCameras)
        {
            Rect rect = cam.rect;

            // A window narrower than the target keeps full width and gets bars above and below.
            // For example, a 4:3 window against 16:9 gives 1.333 / 1.778 = 0.75, so the view is
            // 75% high with 0.125 bars at top and bottom; wider windows get side bars instead.
            if (scaleHeight < 1.0f)
            {
                rect.width = 1.0f;
                rect.height = scaleHeight;
                rect.x = 0;
                rect.y = (1.0f - scaleHeight) / 2.0f;
            }
            else
            {
                float scaleWidth = 1.0f / scaleHeight;
                rect.width = scaleWidth;
                rect.height = 1.0f;
                rect.x = (1.0f - scaleWidth) / 2.0f;
                rect.y = 0;
            }

            cam.rect = rect;
        }
    }
}
