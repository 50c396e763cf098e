/*
 * Selects which camera controller is active and adds a highlighting renderer to the main camera.
 * Start enables FreeCameraController when useFreeCamera is set and OrbitalCameraController
 * otherwise. It stops at the first missing component, leaving the later components as they were.
 */
using UnityEngine;

namespace telnotia
{
public class CameraCommon : MonoBehaviour {

    [HideInInspector]
    public Transform mainCamera;
    private CameraSmooth cameraSmooth;

    /// <summary>
    /// A null camera is logged and nothing else happens. Otherwise the renderer is added to
    /// Camera.main, not to the given transform, and each call adds another one.
    /// </summary>
    public void InitMainCamera(Transform camera)
    {
        mainCamera = camera;

        if (mainCamera == null)
        {
            Debug.LogError("CameraCommon mainCamera is Null");
            return;
        }
        
        AddCameraHighLight();
    }

    /// <summary>
    /// Read once, in Start; changing it later does not switch controllers.
    /// </summary>
    public bool useFreeCamera = false;

    public void AddCameraHighLight()
    {
        if (null != Camera.main)
            Camera.main.gameObject.AddComponent<HighlightingSystem.HighlightingRenderer>();
        else
            Debug.LogError("Camera.main is Null");
    }

    private void Start()
    {
        var freeCameraController = GetComponent<FreeCameraController>();
        if (freeCameraController == null)
        {
            Debug.LogError("CameraCommon.Start> Component<FreeCameraController> not exist.");
            return;
        }
        freeCameraController.enabled = useFreeCamera;

        var orbitalCameraController = GetComponent<OrbitalCameraController>();
        if (orbitalCameraController == null)
        {
            Debug.LogError("CameraCommon.Start> Component<OrbitalCameraController> not exist.");
            return;
        }
        orbitalCameraController.enabled = !useFreeCamera;


        cameraSmooth = GetComponent<CameraSmooth>();
        if(cameraSmooth == null)
        {
            Debug.LogError("CameraCommon.Start> Component<CameraSmooth> not exist.");
            return;
        }
    }
}
}
