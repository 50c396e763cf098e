/*
 * Casts a ray each frame from this object along its forward axis against UI colliders. It turns
 * the hits into hover enter and exit events and into button down, up, click and held events, and
 * draws a line and cursor to the nearest hit. Raycast first ends hovers missing from this frame's
 * hits, then begins new ones, then sorts the hits nearest first and reports pointer state. After
 * that it moves the laser and stores the hits as the hover list the next frame compares against. A
 * hit ScrollRect is replaced by its content child under the cursor, which gets its own enter and
 * exit events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace telnotia
{
    /// <summary>
    /// Requires a SteamVR_Behaviour_Pose on the same object, a cursor assigned in laserInfo and a
    /// camera tagged as main, since InitData, UpdateLaser and Raycast use them directly.
    /// </summary>
    public class VRLaserPointer : MonoBehaviour
    {
        #region Event Handler

        public event PointerEventHandler PointerEnter;

        public event PointerEventHandler PointerExit;

        public event PointerEventHandler PointerClick;

        public event PointerEventHandler PointerUp;

        public event PointerEventHandler PointerDown;

        public event PointerEventHandler PointerUpdate;

        public event PointerEventHandler PointerState;

        #endregion

        #region Variable

        [System.Serializable]
        public class LaserInfo
        {
            public GameObject cursor;                                       // The cursor in the scene
            public Material laserMaterial;                                  // The material color of the laser pointer
            /// <summary>
            /// Applied as both start and end width, and only when InitLaser adds a new
            /// LineRenderer.
            /// </summary>
            public float laserWidth = 0.0002f;                              // The width of the laser pointer
        }

        private SteamVR_Behaviour_Pose pose;                                // Receive message from controller
        /// <summary>
        /// Fixed buffer for RaycastNonAlloc, so hits beyond ten are dropped; the array is sorted in
        /// place and later copied into the hover list.
        /// </summary>
        private RaycastHit[] raycastResult = new RaycastHit[10];            // Raycast collider result

        [Header("Raycast Info")]
        public Camera uiCamera;                                             // The UI camera
        /// <summary>
        /// Passed as the raycast layer mask, so only colliders on these layers are hit.
        /// </summary>
        public LayerMask UILayer;                                           // The laser can keep working with this layer
        public SteamVR_Action_Boolean interactWithUI;                       // The button when you interact with the UI

        [Header("Laser Info")]
        public LaserInfo laserInfo;                                         // Laser config

        private LineRenderer lineRenderer;                                  // The componenet of showing the laser
        /// <summary>
        /// Created in InitData; its hoverList holds the previous frame's hit objects until
        /// UpdateHoverList rebuilds it at the end of Raycast.
        /// </summary>
        private PointerEventArgs pointerArgs;                               // The current state of the pointer
        /// <summary>
        /// Source of the laser end point and of the args used when nothing is hit; written by
        /// UpdatePointerEventArgs whenever updatePrevious is true.
        /// </summary>
        private PointerEventArgs prevPointerArgs;                           // The previous state of the pointer
        /// <summary>
        /// Content child of a ScrollRect currently under the cursor, or null; it gets an exit event
        /// when the cursor moves to another child or the scroll rect is left.
        /// </summary>
        private GameObject contentHover;                                    // The content object of the scroll rect

        #endregion

        #region Main

        void Awake()
        {

        }

        /// <summary>
        /// InitLaser runs before InitData, and both finish before the first Update because Raycast
        /// needs pose and pointerArgs.
        /// </summary>
        void Start()
        {
            InitLaser();
            InitData();
        }

        void Update()
        {
            Raycast();
        }

        #endregion

        #region Event Method

        /// <summary>
        /// Invokes when the collider hit the UI
        /// </summary>
        public void OnPointerEnter(PointerEventArgs eventArgs)
        {
            if (PointerEnter != null)
                PointerEnter(eventArgs);
        }

        /// <summary>
        /// Invokes when the collider left UI
        /// </summary>
        public void OnPointerExit(PointerEventArgs eventArgs)
        {
            if (PointerExit != null)
                PointerExit(eventArgs);
        }

        /// <summary>
        /// Invokes when the button of the interact with UI was pressed
        /// </summary>
        public void OnPointerClick(PointerEventArgs eventArgs)
        {
            if (PointerClick != null)
                PointerClick(eventArgs);
        }

        /// <summary>
        /// Invokes when the button of the interact with UI was up
        /// </summary>
        public void OnPointerUp(PointerEventArgs eventArgs)
        {
            if (PointerUp != null)
                PointerUp(eventArgs);
        }

        /// <summary>
        /// Invokes when the button of the interact with UI was down
        /// </summary>
        public void OnPointerDown(PointerEventArgs eventArgs)
        {
            if (PointerDown != null)
                PointerDown(eventArgs);
        }

        /// <summary>
        /// Raised each frame: with the hit args when something is hit, otherwise with the args
        /// passed in for the no-hit case.
        /// </summary>
        public void OnPointerUpdate(PointerEventArgs eventArgs)
        {
            if (PointerUpdate != null)
                PointerUpdate(eventArgs);
        }

        /// <summary>
        /// Raised on every frame the interact button is held.
        /// </summary>
        public void OnPointerState(PointerEventArgs eventArgs)
        {
            if (PointerState != null)
                PointerState(eventArgs);
        }

        #endregion

        #region Raycast

        /// <summary>
        /// Collider hit check
        /// </summary>
        private void Raycast()
        {
            // Ray length is the main camera's far clip plane; the returned count, at most the
            // buffer length, bounds every later loop over raycastResult.
            int count = Physics.RaycastNonAlloc(new Ray(transform.position, transform.forward), raycastResult, Camera.main.farClipPlane, UILayer.value);
            // Runs before the begin check so exits from last frame's hovers fire before enters in
            // the same frame.
            CheckHoverEnd(raycastResult, count);
            // With hits, the nearest one becomes the target; with none, the previous distance is
            // kept with a null target so the laser keeps its length and button events still fire.
            if (0 < count)
            {
                CheckHoverBegin(raycastResult, count);
                CheckPointerState(raycastResult, count);
            }
            else
                CheckPointerState(prevPointerArgs);

            // Reads prevPointerArgs just written by the state check, so the cursor sits at the
            // nearest hit or at the last distance.
            UpdateLaser(prevPointerArgs);
            // Has to come last: the list it rebuilds is what CheckHoverEnd and CheckHoverBegin
            // compare against next frame, and with hits the buffer is already sorted nearest
            // first.
            UpdateHoverList(raycastResult, count);
        }

        private void CheckPointerState(RaycastHit[] hitArray, int count)
        {
            // Sorting first makes index 0 the nearest hit.
            CompareSortingDistance(hitArray, count);
            GameObject target = hitArray[0].transform.gameObject;
            target = CheckScrollRectContent(target);
            UpdatePointerEventArgs(target, hitArray[0].distance, true);

            OnPointerUpdate(prevPointerArgs);
            // Each button check stands on its own, so one release raises PointerUp and then
            // PointerClick in the same frame.
            if (interactWithUI.GetStateDown(pose.inputSource))
                OnPointerDown(pointerArgs);
            if (interactWithUI.GetStateUp(pose.inputSource))
                OnPointerUp(pointerArgs);
            if (interactWithUI.GetStateUp(pose.inputSource))
                OnPointerClick(pointerArgs);
            if (interactWithUI.GetState(pose.inputSource))
                OnPointerState(pointerArgs);
        }

        private void CheckPointerState(PointerEventArgs prevArgs)
        {
            // A null target at the previous distance keeps the point at the same length along the
            // current ray.
            UpdatePointerEventArgs(null, prevArgs.distance, true);

            OnPointerUpdate(prevArgs);
            if (interactWithUI.GetStateDown(pose.inputSource))
                OnPointerDown(prevArgs);
            if (interactWithUI.GetStateUp(pose.inputSource))
                OnPointerUp(prevArgs);
            if (interactWithUI.GetStateUp(pose.inputSource))
                OnPointerClick(prevArgs);
            if (interactWithUI.GetState(pose.inputSource))
                OnPointerState(prevArgs);
        }

        /// <summary>
        /// When the transform was hited check
        /// </summary>
        private void CheckHoverBegin(RaycastHit[] hitArray, int count)
        {
            // Hits are visited in raycast order, before sorting; each one absent from last frame's
            // hover list sets pointerArgs to that object and raises PointerEnter, so several new
            // hits give several enters in one frame.
            for (int i = 0; i < count; i++)
            {
                if (!FindUtilty.FindTarget(pointerArgs.hoverList, pointerArgs.hoverList.Count, hitArray[i].transform))
                {
                    UpdatePointerEventArgs(hitArray[i].transform.gameObject, hitArray[i].distance);
                    OnPointerEnter(pointerArgs);
                }
            }
        }

        /// <summary>
        /// When the transform which had been hited check
        /// </summary>
        /// <param name="hitArray"></param>
        /// <param name="count"></param>
        private void CheckHoverEnd(RaycastHit[] hitArray, int count)
        {
            // Walks last frame's hover list; entries FindTarget does not find among this frame's
            // hits are exited and removed.
            for (int i = 0; i < pointerArgs.hoverList.Count; i++)
            {
                if (!FindUtilty.FindTarget(hitArray, count, pointerArgs.hoverList[i]))
                {
                    // If the leaving object is a scroll rect whose content child is resolved, that
                    // child is exited first and contentHover is cleared.
                    if (null != contentHover)
                    {
                        if (CheckScrollRectContent(pointerArgs.hoverList[i]) != pointerArgs.hoverList[i])
                        {
                            pointerArgs.target = contentHover;
                            OnPointerExit(pointerArgs);
                            contentHover = null;
                        }
                    }

                    // Distance 0 puts the point at the pointer origin; updatePrevious is false so
                    // prevPointerArgs keeps its last distance.
                    UpdatePointerEventArgs(pointerArgs.hoverList[i].gameObject, 0f, false);
                    OnPointerExit(pointerArgs);
                    pointerArgs.hoverList.Remove(pointerArgs.hoverList[i]);
                    // Steps back after removal so the element shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        /// <summary>
        /// Sort list by distance
        /// </summary>
        private void CompareSortingDistance(RaycastHit[] hitArray, int count)
        {
            // Exchange sort into ascending distance: each slot i is compared with every later slot
            // and takes the nearer hit.
            for (int i = 0; i < count; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    // Distances equal to two decimals count as a tie, e.g. 1.231 and 1.234 both
                    // give 1.23; then a BlockingMask in slot i is swapped behind the other hit.
                    if (hitArray[i].distance.ToString("F2") == hitArray[j].distance.ToString("F2"))
                    {
                        if (null != hitArray[i].transform.GetComponent<BlockingMask>())
                        {
                            RaycastHit temp = hitArray[i];
                            hitArray[i] = hitArray[j];
                            hitArray[j] = temp;
                        }
                    }
                    else if (hitArray[i].distance > hitArray[j].distance)
                    {
                        RaycastHit temp = hitArray[i];
                        hitArray[i] = hitArray[j];
                        hitArray[j] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the target unchanged unless it has a ScrollRect, in which case
        /// FindScrollRectContent chooses the result.
        /// </summary>
        private GameObject CheckScrollRectContent(GameObject target)
        {
            ScrollRect scrollRect = target.transform.GetComponent<ScrollRect>();

            if (null == scrollRect)
                return target;

            return FindScrollRectContent(scrollRect);
        }

        private GameObject FindScrollRectContent(ScrollRect scrollRect)
        {
            // Each content child's rect is tested against the cursor position set by UpdateLaser
            // at the end of the previous frame; the first child containing it wins.
            for (int i = 0; i < scrollRect.content.childCount; i++)
            {
                RectTransform rect = scrollRect.content.GetChild(i).GetComponent<RectTransform>();
                if (CheckUtility.CheckPointInsideRect(
                    uiCamera,
                    rect,
                    laserInfo.cursor.transform.position))
                {
                    // Moving from one child to another exits the old one before entering the new;
                    // staying on the same child raises nothing.
                    if (null != contentHover && contentHover != rect.gameObject)
                    {
                        pointerArgs.target = contentHover;
                        OnPointerExit(pointerArgs);

                        contentHover = rect.gameObject;
                        pointerArgs.target = contentHover;
                        OnPointerEnter(pointerArgs);
                    }
                    else if (contentHover != rect.gameObject)
                    {
                        contentHover = rect.gameObject;
                        pointerArgs.target = contentHover;
                        OnPointerEnter(pointerArgs);
                    }

                    return rect.gameObject;
                }
            }

            // With no child under the cursor the scroll rect itself is the target and contentHover
            // is left as it was.
            return scrollRect.gameObject;
        }

        #endregion

        #region Update UI Related

        /// <summary>
        /// UI Sorting
        /// </summary>
        /// <param name="hitArray">Raycast results</param>
        /// <param name="count">Result size</param>
        private void UpdateHoverList(RaycastHit[] hitArray, int count)
        {
            // Rebuilt from the buffer every frame, so with no hits the list is emptied.
            pointerArgs.hoverList.Clear();
            for (int i = 0; i < count; i++)
                pointerArgs.hoverList.Add(hitArray[i].transform.gameObject);
        }

        /// <summary>
        /// Update the pointerargs settings
        /// </summary>
        private void UpdatePointerEventArgs(GameObject target, float dist, bool updatePrevious = true)
        {
            pointerArgs.target = target;
            pointerArgs.distance = dist;
            // The point lies dist units along the forward ray, e.g. dist 2 places it 2 units ahead
            // of the origin.
            pointerArgs.point = transform.position + transform.forward * dist;

            if (updatePrevious)
                prevPointerArgs = pointerArgs;
        }

        #endregion

        #region Init

        /// <summary>
        /// Init variables
        /// </summary>
        private void InitData()
        {
            // The pose's input source is used for every button query and is stored in the args.
            pose = GetComponent<SteamVR_Behaviour_Pose>();
            pointerArgs = new PointerEventArgs();
            pointerArgs.fromInputSource = pose.inputSource;
            pointerArgs.hoverList = new List<GameObject>();
            prevPointerArgs = pointerArgs;
        }

        #endregion

        #region Laser

        /// <summary>
        /// Update the show form laser(Render or cursor position)
        /// </summary>
        /// <param name="eventArgs"></param>
        private void UpdateLaser(PointerEventArgs eventArgs)
        {
            // The cursor moves to the chosen point and the line runs from the pointer origin to
            // it.
            laserInfo.cursor.transform.position = eventArgs.point;
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, eventArgs.point);
        }

        /// <summary>
        /// Init the the laser and cursor
        /// </summary>
        private void InitLaser()
        {
            // An existing LineRenderer is reused as it is; material and width go only to one added
            // here.
            if (null == GetComponent<LineRenderer>())
            {
                lineRenderer = gameObject.AddComponent<LineRenderer>();
                lineRenderer.material = laserInfo.laserMaterial;
                lineRenderer.startWidth = laserInfo.laserWidth;
                lineRenderer.endWidth = laserInfo.laserWidth;
            }
            else
                lineRenderer = GetComponent<LineRenderer>();

            // A VRCursorState on the cursor receives enter, exit, down and up; click, update and
            // state are not forwarded to it.
            if (null != laserInfo.cursor.GetComponent<VRCursorState>())
            {
                VRCursorState cursorState = laserInfo.cursor.GetComponent<VRCursorState>();

                PointerEnter += cursorState.OnPointerEnter;
                PointerExit += cursorState.OnPointerExit;
                PointerDown += cursorState.OnPointerDown;
                PointerUp += cursorState.OnPointerUp;
            }
        }

        #endregion
    }
}
