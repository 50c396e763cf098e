/*
 * Flies the main camera in a circle around targetPos until the user presses a mouse button or a VR
 * trigger. It then hands the current pose to an OrbitalCamera on the parent, fires
 * onInterrupted(use, interrupted) and disables itself; with use off it does the last two at once.
 * The parent must carry a CameraCommon whose mainCamera is the camera moved here.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR;

namespace telnotia
{
    public class IntroCamera : MonoBehaviour
    {
        /// <summary>
        /// Serializable so the (use, interrupted) listeners can be assigned in the Inspector.
        /// </summary>
        [System.Serializable]
        public class ParamEvent : UnityEvent<bool,bool>
        {
        }
        public bool use = true;

        private Transform mainCameraTransform;
        public Transform MainCameraTransform { get { return mainCameraTransform; } }
        public Vector3 targetPos;
        public float radius;
        public float altitude;
        public float rotSpeed = 1f;

        [HideInInspector]
        public bool interrupted;
        public ParamEvent onInterrupted;

        private void Start()
        {
            if (!use)
            {
                return;
            }

            Transform introCamera = transform.parent.GetComponent<CameraCommon>().mainCamera;
            if (introCamera==null)
            {
                Debug.LogError("IntroCamera> MainCamera not exist.");
                return;
            }
            mainCameraTransform = introCamera.transform;

            // Starts behind and above the target; e.g. targetPos (0,0,0), radius 10 and altitude 5
            // give (0,5,-10).
            mainCameraTransform.position = targetPos - Vector3.forward * radius + Vector3.up * altitude;
        }

        void Update()
        {
            if (!use)
            {
                onInterrupted.Invoke(use, interrupted);
                this.enabled = false;
                return;
            }

            if (mainCameraTransform != null)
            {
                // Aiming first and then rotating about world up through targetPos keeps the camera
                // circling at rotSpeed degrees per second while it faces the target.
                mainCameraTransform.LookAt(targetPos);
                mainCameraTransform.RotateAround(targetPos, Vector3.up, Time.unscaledDeltaTime * rotSpeed);
            }

            if (XRSettings.enabled)
            {
                if (VRInput.VRKeyDown(VRInput.VRKeyCode.Trigger, Valve.VR.SteamVR_Input_Sources.LeftHand) || VRInput.VRKeyDown(VRInput.VRKeyCode.Trigger, Valve.VR.SteamVR_Input_Sources.RightHand))
                {
                    interrupted = true;
                }
            }
            else
            {
                if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
                {
                    interrupted = true;
                }
            }

            if (interrupted)
            {
                OrbitalCamera orbitalCamera = transform.parent.GetComponent<OrbitalCamera>();
                if (orbitalCamera != null)
                {
                    orbitalCamera.targetPos = this.targetPos;
                    orbitalCamera.offset = Vector3.zero;
                    // Copies yaw into x and pitch into y, the order OrbitalCamera uses, so the
                    // orbit takes over from the same angle and distance without a jump.
                    orbitalCamera.orbitAngle = new Vector2(mainCameraTransform.eulerAngles.y,mainCameraTransform.eulerAngles.x);
                    orbitalCamera.distance = Vector3.Distance(mainCameraTransform.position, targetPos);
                }

                onInterrupted.Invoke(use,interrupted);
                enabled = false;
            }
        }
    }
}
