/*
 * Orbits the main camera around targetPos. orbitAngle holds yaw in x and pitch in y, distance sets
 * how far back the camera sits, and offset pans in the rotated frame. Each LateUpdate computes
 * that pose and eases the real camera toward it, so the setters only change the goal. An optional
 * ground limit raises pitch until the computed position is not below limitGroundY. Start reads the
 * camera's current angles so the first frame does not snap.
 */
using UnityEngine;
using UnityEngine.Events;

namespace telnotia
{
    [RequireComponent(typeof(CameraCommon))]
    public class OrbitalCamera : MonoBehaviour
     {
        public Vector2 orbitAngle = Vector2.zero;
        public float distance = 30;
        public float rotSpeed = 2.5f;
        public float minLimitY = -90f;
        public float maxLimitY = 90f;
        public float distanceMin = .5f;
        public float distanceMax = 50f;
        public Vector3 targetPos;
        /// <summary>
        /// Blend factor per second: at 10 and 60 fps each frame covers about 0.17 of the remaining
        /// way; a factor of 1 or more snaps.
        /// </summary>
        public float damping = 10f;
        /// <summary>
        /// x and y pan the view; z is overwritten with -distance every frame.
        /// </summary>
        public Vector3 offset;
        public AnimationCurve zoomCurve;

        public bool limitGround;
        public float limitGroundY;

        private Transform mainCameraTransform;
        public Transform MainCameraTransform { get { return mainCameraTransform; } }
        protected IntroCamera introCamera;

        protected bool interactable = true;
        public bool Interactable { get => interactable; set => interactable = value; }

        protected virtual void Start()
        {
            interactable = true;

            introCamera = GetComponentInChildren<IntroCamera>();
            if (introCamera == null)
            {
                Debug.LogError("OrbitalCameraController> Component<IntroCamera> not exist.");
                return;
            }

            Transform orbitCamera = GetComponent<CameraCommon>().mainCamera;
            if (orbitCamera==null)
            {
                Debug.LogError("OrbitalCamera> MainCamera not exist!");
                return;
            }
            mainCameraTransform = orbitCamera.transform;

            Vector3 angles = mainCameraTransform.eulerAngles;
            orbitAngle.x = angles.y;
            orbitAngle.y = angles.x;
        }

        protected virtual void LateUpdate()
        {
            // Falls back to unscaled time while the game is paused, so easing continues at
            // timeScale 0.
            UpdateCamera(Time.timeScale>0f? Time.deltaTime: Time.unscaledDeltaTime);
        }

        private void UpdateCamera(float deltaTime)
        {
            if (mainCameraTransform == null)
            {
                return;
            }

            orbitAngle.y = ClampAngle(orbitAngle.y, minLimitY, maxLimitY);

            Quaternion rotation = Quaternion.Euler(orbitAngle.y, orbitAngle.x, 0);

            offset.z = -distance;
            // E.g. zero angles, distance 30 and no pan put the camera at targetPos plus (0,0,-30).
            Vector3 position = rotation * offset + targetPos;

            float blend = damping * deltaTime;

            mainCameraTransform.rotation = Quaternion.Lerp(mainCameraTransform.rotation, rotation, blend);
            mainCameraTransform.position = Vector3.Lerp(mainCameraTransform.position, position, blend);
        }

        /// <summary>
        /// Wraps once into -180..180 before clamping; e.g. 350 becomes -10 and 370 becomes 10, and
        /// the result is then clamped to the range.
        /// </summary>
        private float ClampAngle(float angle, float min, float max)
        {
            if (angle < -180f)
            {
                angle += 360f;
            }
            if (angle > 180f)
            {
                angle -= 360f;
            }

            return Mathf.Clamp(angle, min, max);
        }

        public void SetRotate(float x, float y)
        {
            // Positive y lowers the pitch; with the ground limit on, the move goes through
            // LimitRotY instead and y is zeroed so it is not applied twice.
            if (limitGround && y > 0f)
            {
                LimitRotY(orbitAngle.y - y * rotSpeed);
                y = 0f;
            }

            orbitAngle.x += x * rotSpeed;
            orbitAngle.y -= y * rotSpeed;
        }

        /// <summary>
        /// Evaluated at the normalized distance and capped at 1, it scales zoom and pan steps by
        /// how far out the camera is.
        /// </summary>
        public float GetZoomCurve()
        {
            float curve = zoomCurve.Evaluate(GetDistanceRate());
            if (curve > 1f)
            {
                curve = 1f;
            }
            return curve;
        }
        public void SetZoom(float zoom)
        {
            // Positive zoom moves closer; e.g. distance 30, curve 0.5 and zoom 4 give 28, kept
            // within distanceMin..distanceMax.
            distance = Mathf.Clamp(distance - GetZoomCurve() * zoom, distanceMin, distanceMax);
            if (limitGround)
            {
                LimitRotY(orbitAngle.y);
            }
        }

        public void SetFocus(Vector3 pos, float d)
        {
            targetPos = pos;
            distance = d;

            offset = Vector3.zero;
        }

        public float GetDistanceRate()
        {
            // 0 at distanceMin and 1 at distanceMax; e.g. 25.25 in the range 0.5..50 gives 0.5.
            return (distance - distanceMin) / (distanceMax - distanceMin);
        }
        public void SetDistance(float val)
        {
            distance = distanceMin + (distanceMax - distanceMin) * val;
            if (limitGround)
            {
                LimitRotY(orbitAngle.y);
            }
        }

        public void SetLimitGround(bool on)
        {
            limitGround = on;
            if (limitGround)
            {
                LimitRotY(orbitAngle.y);
            }
        }

        /// <summary>
        /// Raises the pitch in steps of 0.001 degrees until the camera sits at or above
        /// limitGroundY, giving up after one second of real time; a 10-degree climb takes 10000
        /// steps.
        /// </summary>
        private void LimitRotY(float y)
        {
            float angle = ClampAngle(y, minLimitY, maxLimitY);
            float time = Time.realtimeSinceStartup + 1f;
            while (Time.realtimeSinceStartup < time)
            {
                Quaternion rotation = Quaternion.Euler(angle, orbitAngle.x, 0);
                offset.z = -distance;
                Vector3 position = rotation * offset + targetPos;

                if (position.y >= limitGroundY)
                {
                    break;
                }

                angle += 0.001f;
            }

            orbitAngle.y = angle;
        }
    }
}
