/*
 * In Awake, turns off automatic XR tracking for the attached camera when CamTracked is false. A
 * missing Camera is logged, and nothing else happens.
 */
using UnityEngine;
using UnityEngine.XR;

namespace telnotia
{
        public class VRCameraTracked : MonoBehaviour 
        {
                public bool CamTracked;
                void Awake() {
                        Camera attachedCamera = GetComponent<Camera>();
                        if (null == attachedCamera) {
                                Debug.LogError("VR_CameraTracked: " + gameObject.name + " do not have a CameraComponent");
                                return;
                        }

                        // The call takes a disable flag, hence the negation. CamTracked true
                        // passes false and keeps tracking on.
                        XRDevice.DisableAutoXRCameraTracking(attachedCamera, !CamTracked);
                }
        }
}
