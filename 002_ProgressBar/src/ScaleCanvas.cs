/*
 * Keeps the reference resolution of the scene's CanvasScalers matched to the main camera's aspect
 * ratio. Awake caches the camera and applies once, then Update re-checks every frame, but the scan
 * only runs when the aspect differs from the last stored value.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired.UI.ControlMapper;

public class ScaleCanvas : MonoBehaviour {

	private Camera mainCamera = null;
	/// <summary>
	/// Starting at -1 means the first call never matches a real aspect, so it always applies.
	/// </summary>
	private float oldAspect = -1;

    private void Awake()
    {
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        HandleCanvasScalers();
    }

    private void Update()
    {
        HandleCanvasScalers();
    }

    public void HandleCanvasScalers()
	{
        float aspect = mainCamera.aspect;

        // only resize if the aspect ratio changed
        if (oldAspect == aspect)
			return;

        CanvasScaler[] scalers = FindObjectsOfType<CanvasScaler>();
        foreach (CanvasScaler scaler in scalers)
		{
			// Scalers tagged "Map" or parented under "ControlMapper" keep their own resolution.
			if (scaler.tag == "Map")
				continue;

            if (scaler.transform.parent != null && scaler.transform.parent.name == "ControlMapper")
                continue;

            // A 16:9 screen (about 1.78) falls through to 1280x720, while 21:9 (about 2.33) gets
            // 1600x900.
            if (aspect >= 3.8f)
                scaler.referenceResolution = new Vector2(3840f, 2160f);
            else if (aspect >= 2.9f)
                scaler.referenceResolution = new Vector2(2560f, 1440f);
            else if (aspect >= 2.4f)
                scaler.referenceResolution = new Vector2(1920f, 1080f);
            else if (aspect >= 1.85f)
                scaler.referenceResolution = new Vector2(1600f, 900f);
            else if (aspect < 1.2f)
                scaler.referenceResolution = new Vector2(1280f, 720f);
            else
                scaler.referenceResolution = new Vector2(1280f, 720f);
        }

        // store new aspect ratio
        oldAspect = aspect;
	}
}
