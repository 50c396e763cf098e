/*
 * Flies the main camera freely with keyboard movement, right-mouse look and a scroll-wheel dolly,
 * but only after OnInterrupted has marked the intro flyover as finished; until then Update does
 * nothing. Start caches Camera.main's transform, and every later step moves it. OnInterrupted
 * matches the (use, interrupted) signature of IntroCamera's onInterrupted event. Movement uses
 * unscaled delta time, so the camera still flies when Time.timeScale is 0.
 */
using UnityEngine;

namespace telnotia
{
    [RequireComponent(typeof(CameraCommon))]
    public class FreeCameraController : MonoBehaviour
    {
        public float movementSpeed = 10f;
        public float fastMovementSpeed = 30f;
        public float freeLookSensitivity = 3;
        public float zoomSensitivity = 10f;
        /// <summary>
        /// Distance per unit of the scroll axis; it is not multiplied by frame time, so one scroll
        /// step moves the same amount at any frame rate.
        /// </summary>
        public float fastZoomSensitivity = 50f;

        private Transform mainCameraTransform;
        public Transform MainCameraTransform { get { return mainCameraTransform; } }

        private bool looking = false;

        //intro camera
        IntroCamera introCamera;
        /// <summary>
        /// Stays false until OnInterrupted sets it, so input cannot move the camera during the
        /// intro.
        /// </summary>
        protected bool isIntroCameraCompleted;

        private void Start()
        {
            Camera mainCamera = Camera.main;
            if (mainCamera==null)
            {
                Debug.LogError("FreeCameraController> MainCamera not exist!");
                return;
            }
            mainCameraTransform = mainCamera.transform;

            introCamera = GetComponentInChildren<IntroCamera>();
            if (introCamera == null)
            {
                Debug.LogError("FreeCameraController> Component<IntroCamera> not exist.");
                return;
            }
        }

        /// <summary>
        /// The intro counts as completed if it was switched off (use false) or if the user
        /// interrupted it.
        /// </summary>
        public void OnInterrupted(bool use, bool interrupted)
        {
            if (!use||interrupted)
            {
                isIntroCameraCompleted = true;
            }
        }

        void Update()
        {
            if (!isIntroCameraCompleted)
            {
                return;
            }

            if (mainCameraTransform == null)
            {
                return;
            }

            bool fastMode = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            float speed = fastMode ? fastMovementSpeed : movementSpeed;

            // Each held key adds its own step, so opposite keys cancel and keys on different axes
            // combine; e.g. W+D at speed 10 over 0.02 s moves 0.2 along forward and 0.2 along
            // right.
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            {
                mainCameraTransform.position += -mainCameraTransform.right * speed * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            {
                mainCameraTransform.position += mainCameraTransform.right * speed * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            {
                mainCameraTransform.position += mainCameraTransform.forward * speed * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            {
                mainCameraTransform.position += -mainCameraTransform.forward * speed * Time.unscaledDeltaTime;
            }
            // Q and E move along the camera's own up axis, while R/F and PageUp/PageDown below
            // move along world up whatever the tilt.
            if (Input.GetKey(KeyCode.Q))
            {
                mainCameraTransform.position += mainCameraTransform.up * speed * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.E))
            {
                mainCameraTransform.position += -mainCameraTransform.up * speed * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.R) || Input.GetKey(KeyCode.PageUp))
            {
                mainCameraTransform.position += Vector3.up * speed * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.F) || Input.GetKey(KeyCode.PageDown))
            {
                mainCameraTransform.position += -Vector3.up * speed * Time.unscaledDeltaTime;
            }

            if (looking)
            {
                // Mouse Y is subtracted, so pushing the mouse up tilts the view up; roll is forced
                // to 0 each frame.
                float newRotationY = mainCameraTransform.localEulerAngles.y + Input.GetAxis("Mouse X") * freeLookSensitivity;
                float newRotationX = mainCameraTransform.localEulerAngles.x - Input.GetAxis("Mouse Y") * freeLookSensitivity;
                mainCameraTransform.localEulerAngles = new Vector3(newRotationX, newRotationY, 0f);
            }

            float axis = Input.GetAxis("Mouse ScrollWheel");
            if (axis != 0)
            {
                float sensitivity = fastMode ? fastZoomSensitivity : zoomSensitivity;
                mainCameraTransform.position = mainCameraTransform.position + mainCameraTransform.forward * axis * sensitivity;
            }

            // Press and release of the right button toggle looking; the look step above runs
            // first, so looking starts on the next frame.
            if (Input.GetKeyDown(KeyCode.Mouse1))
            {
                StartLooking();
            }
            else if (Input.GetKeyUp(KeyCode.Mouse1))
            {
                StopLooking();
            }                
        }
        /// <summary>
        /// Releases the cursor so disabling the controller mid-drag never leaves it hidden and
        /// locked.
        /// </summary>
        void OnDisable()
        {
            StopLooking();
        }

        public void StartLooking()
        {
            looking = true;
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        public void StopLooking()
        {
            looking = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None; 
        }

    }

}
