/*
 * Chooses at startup between an ordinary camera and a SteamVR rig, then keeps UI canvases ordered
 * by distance each frame. Awake reads the stored account record to decide whether VR is wanted,
 * checks the headset model and calls CameraSetting. CameraSetting toggles XR, reparents the main
 * camera, switches canvas render modes and shows or hides the UI camera, hand and cursors. In VR
 * mode canvases are parented to the UI camera and LoadData then places them from a JSON asset.
 * Default mode destroys the SteamVR object and disables this component, so the sorting in Update
 * runs only in VR.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using Valve.VR;

namespace telnotia
{
    public class VRManager : MonoBehaviour
    {
        /// <summary>
        /// Set by DeviceCheck, kept in the static deviceType and passed to vrInput.
        /// </summary>
        public enum DeviceType { Vive, Oculus }
        public enum CameraType { Default, VR }

        [Header("VR State")]
        public CameraType camType = CameraType.VR;

        [Header("Start Setting")]
        public CameraCommon cameraCommon;
        public GameObject cameraRig;
        public GameObject Hand;
        public Camera mainCamera;
        public Camera uiCamera;
        /// <summary>
        /// Sorted in place by Update every frame, so its order matches the inspector order only
        /// until the first Update.
        /// </summary>
        public List<Canvas> canvasList;
        public GameObject[] cursorList;

        [Header("Utility")]
        public VRInput vrInput;
        /// <summary>
        /// JSON that LoadData reads into position, rotation and scale arrays indexed like
        /// canvasList.
        /// </summary>
        public TextAsset jsonAsset;

        /// <summary>
        /// Static and written only by DeviceCheck; it holds its default, Vive, until a headset is
        /// recognised.
        /// </summary>
        public static DeviceType deviceType;

        private GameObject steamVR;

        /// <summary>
        /// The record's useVRDeviceCheck flag alone decides the requested mode.
        /// </summary>
        private void CheckAccountRecord()
        {
            AccountRecord.Load();

            if (AccountRecord.useVRDeviceCheck)
                camType = CameraType.VR;
            else
                camType = CameraType.Default;
        }

        void Awake()
        {
            CheckAccountRecord();

            switch (camType)
            {
                case CameraType.Default:
                    CameraSetting(camType);

                    break;
                case CameraType.VR:
                    // A VR request with no recognised headset falls back to the default camera,
                    // and vrInput is initialised only when a device was found.
                    if (DeviceCheck())
                    {
                        CameraSetting(camType);

                        vrInput.initialize(deviceType);
                    }
                    else
                    {
                        camType = CameraType.Default;
                        CameraSetting(camType);
                    }

                    break;
            }

            // Every pose-driven hand found is shown only in VR mode.
            SteamVR_Behaviour_Pose[] hands = FindObjectsOfType<SteamVR_Behaviour_Pose>();

            for (int i = 0; i < hands.Length; i++)
                hands[i].gameObject.SetActive(camType == CameraType.VR);
        }

        private void Update()
        {
            // Greater puts the farthest canvas first, and Less then uses the index as
            // sortingOrder, so nearer canvases draw above farther ones.
            VRUISorting.CanvasSortingDistance(canvasList, uiCamera, VRUISorting.SortingType.Greater);
            VRUISorting.CanvasSortingOrderInLayer(canvasList, VRUISorting.SortingType.Less);
        }

        #region Camera Util

        /// <summary>
        /// Check the device model
        /// </summary>
        public bool DeviceCheck()
        {
            string model = XRDevice.model;
            // Case-sensitive substring test on the reported model; the first match wins, and any
            // other model returns false with deviceType unchanged.
            if (0 <= model.IndexOf("VIVE"))
            {
                deviceType = DeviceType.Vive;
                return true;
            }
            else if (0 <= model.IndexOf("Oculus"))
            {
                deviceType = DeviceType.Oculus;
                return true;
            }

            return false;
        }


        /// <summary>
        /// When the user switch the vr state from testui
        /// </summary>
        /// <param name="camtype"></param>
        public void CameraTypeChange(CameraType camtype)
        {
            // Toggles only canvas render mode and the UI camera, hand and cursor objects, skipping
            // null lists and entries; XR, camera parenting and the SteamVR object are left as they
            // are.
            switch (camtype)
            {
                case CameraType.Default:
                    if (null != canvasList)
                    {
                        for (int i = 0; i < canvasList.Count; i++)
                        {
                            if (null != canvasList[i])
                                canvasList[i].renderMode = RenderMode.ScreenSpaceOverlay;
                        }
                    }

                    if (null != uiCamera)
                        uiCamera.gameObject.SetActive(false);

                    if (null != Hand)
                        Hand.gameObject.SetActive(false);

                    if (null != cursorList)
                    {
                        for (int i = 0; i < cursorList.Length; i++)
                        {
                            if (null != cursorList[i])
                                cursorList[i].gameObject.SetActive(false);
                        }
                    }

                    break;
                case CameraType.VR:
                    if (null != canvasList)
                    {
                        for (int i = 0; i < canvasList.Count; i++)
                        {
                            if (null != canvasList[i])
                                canvasList[i].renderMode = RenderMode.WorldSpace;
                        }
                    }

                    if (null != uiCamera)
                        uiCamera.gameObject.SetActive(true);

                    if (null != Hand)
                        Hand.gameObject.SetActive(true);

                    if (null != cursorList)
                    {
                        for (int i = 0; i < cursorList.Length; i++)
                        {
                            if (null != cursorList[i])
                                cursorList[i].gameObject.SetActive(true);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Camera setting
        /// </summary>
        /// <param name="camType">DEFAULT or VR state type</param>
        public void CameraSetting(CameraType camType)
        {
            // Lookups by object name fill references not set in the inspector.
            if (null == steamVR)
                steamVR = GameObject.Find("[SteamVR]");

            if (null == cameraRig)
            {
                cameraRig = GameObject.Find("[CameraRig]");
                // In VR mode a missing rig returns before any setting changes; default mode
                // continues without one.
                if (null == cameraRig && CameraType.VR == camType)
                    return;
            }

            if (null == cameraCommon && null != GameObject.Find("CameraSetting"))
                cameraCommon = GameObject.Find("CameraSetting").GetComponent<CameraCommon>();

            if (null == mainCamera)
                mainCamera = Camera.main;

            switch (camType)
            {
                case CameraType.Default:
                    // Use non vr camera
                    XRSettings.enabled = false;

                    mainCamera.transform.SetParent(null);                   // Clear Camera parent
                    // -1 enables every layer for the flat camera.
                    mainCamera.cullingMask = -1;

                    if (null != uiCamera)
                        uiCamera.gameObject.SetActive(false);               // Ui camera deactive

                    if(null != Hand)
                        Hand.gameObject.SetActive(false);                   // Deactive play tool hand

                    // Change camera common settings
                    if (null != cameraCommon)
                        cameraCommon.InitMainCamera(mainCamera.transform);

                    // Close vr ui
                    for (int i = 0; i < canvasList.Count; i++)
                    {
                        if (null != canvasList[i])
                            canvasList[i].renderMode = RenderMode.ScreenSpaceOverlay;
                    }

                    for (int i = 0; i < cursorList.Length; i++)
                    {
                        if (null != cursorList[i])
                            cursorList[i].SetActive(false);
                    }

                    // Close action items
                    if (null != steamVR)
                        Destroy(steamVR.gameObject);

                    // Disabling the component stops Update, so canvases are no longer re-sorted in
                    // default mode.
                    enabled = false;

                    break;
                case CameraType.VR:
                    // Use vr camera
                    XRSettings.enabled = true;

                    // cameraRig is non-null here because of the early return above.
                    mainCamera.transform.SetParent(cameraRig.transform);

                    // Open action items
                    if (null != steamVR)
                        steamVR.transform.SetParent(transform);

                    // A fixed layer mask replaces the all-layers mask used in default mode.
                    mainCamera.cullingMask = 279;
                    if (null != uiCamera)
                        uiCamera.gameObject.SetActive(true);            // Ui camera active

                    if(null != Hand)
                        Hand.gameObject.SetActive(true);               // Active play tool hand

                    // Change camera common settings
                    if (null != cameraCommon)
                        cameraCommon.InitMainCamera(cameraRig.transform);

                    // Open vr ui
                    for (int i = 0; i < canvasList.Count; i++)
                    {
                        if (null != canvasList[i])
                        {
                            canvasList[i].renderMode = RenderMode.WorldSpace;
                            // Canvases become children of the UI camera, so the local values
                            // LoadData applies next are relative to it.
                            canvasList[i].transform.SetParent(uiCamera.transform);
                        }
                    }

                    // Runs after reparenting and before any Update has reordered canvasList, so
                    // JSON entry i goes to canvas i.
                    LoadData();

                    for (int i = 0; i < cursorList.Length; i++)
                    {
                        if (null != cursorList[i])
                            cursorList[i].SetActive(true);
                    }

                    break;
            }
        }

        public void LoadData()
        {
            if (null == jsonAsset)
                return;

            // Texts of six characters or fewer are skipped without parsing.
            if (jsonAsset.text.Length <= 6)
                return;

            try
            {
                // Each array present has to hold at least as many entries as canvasList; a shorter
                // one throws like a parse error and is caught below.
                int max = canvasList.Count;
                VRDataConfig dataConfig = JsonUtility.FromJson<VRDataConfig>(jsonAsset.text);
                if (null != dataConfig.localPosition)
                {
                    for (int i = 0; i < max; i++)
                        canvasList[i].transform.localPosition = dataConfig.localPosition[i];
                }

                if (null != dataConfig.localRotation)
                {
                    for (int i = 0; i < max; i++)
                        canvasList[i].transform.localRotation = dataConfig.localRotation[i];
                }

                if (null != dataConfig.localScale)
                {
                    for (int i = 0; i < max; i++)
                        canvasList[i].transform.localScale = dataConfig.localScale[i];
                }
            }
            catch (System.Exception e)
            {
                // Errors are only logged; canvases keep whatever values were applied before the
                // failure.
                Debug.LogErrorFormat("VRManager.LoadData> {0}", e.Message);
            }
        }

        #endregion
    }
}
