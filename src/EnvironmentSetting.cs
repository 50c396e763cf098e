/*
 * Applies scene-wide rendering settings once at startup and keeps the floor and skybox following
 * the camera. Start turns off VSync, writes the fog fields into RenderSettings, shows or hides the
 * skybox, records where the main camera began and hides the back light when it is not wanted.
 * Every frame, Update turns the sun light and moves the floor and skybox by the camera's
 * horizontal movement since start.
 */
using UnityEngine;

namespace telnotia
{
    public class EnvironmentSetting : MonoBehaviour
    {
        [Header("Floor")]
        public GameObject floor;

        [Header("Lights")]
        public bool ligntAnimate = true;
        public GameObject sunLight;
        public bool useBackLight = true;
        public GameObject backLight;
        public float sunLightRotSpeed = 10f;

        [Header("Fog")]
        public bool fogEnable = true;
        public Color fogColor = Color.gray;
        public float fogDensity = 0.05f;
        public FogMode fogMode = FogMode.Exponential;
        /// <summary>
        /// The start and end distances apply to linear fog, and the density applies to the
        /// exponential modes.
        /// </summary>
        public float fogStartDistance = 100f;
        public float fogEndDistance = 5000f;

        [Header("Skybox")]
        public bool showSkybox = true;
        public GameObject skybox;
        private Vector3 camInitialPosition;
        
        // Start is called before the first frame update
        void Start()
        {
            DisableVSync();
            ApplyFog();
            ApplySkybox();
            camInitialPosition = Camera.main.transform.position;

            if (!useBackLight && backLight != null)
            {
                backLight.SetActive(false);
            }
        }

        // Update is called once per frame
        void Update()
        {
            ApplyLights();

            // apply floor and skybox position/
            Vector3 camPos = Camera.main.transform.position - camInitialPosition;
            // Height is dropped so the floor and skybox follow only sideways movement: a camera
            // moving from (0,5,0) to (10,8,-3) puts them at (10,0,-3).
            camPos.y = 0f;
            if(skybox != null)
            {
                skybox.transform.position = camPos;
            }
            if (floor != null)
            {
                floor.transform.position = camPos;
            }
        }

        private void ApplyFog()
        {
            RenderSettings.fog = fogEnable;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
        }

        private void ApplySkybox()
        {
            if(skybox != null)
            {
                skybox.SetActive(showSkybox);
            }
        }

        private void ApplyLights()
        {
            if(ligntAnimate)
            {
                if( sunLight != null )
                {
                    // Rotates about the light's own up axis at sunLightRotSpeed degrees per
                    // second.
                    sunLight.transform.Rotate(Vector3.up, Time.deltaTime * sunLightRotSpeed);
                }
            }
        }

        private void DisableVSync()
        {
            // With 0, the frame rate is no longer tied to the display refresh.
            QualitySettings.vSyncCount = 0;
        }


    }

}
