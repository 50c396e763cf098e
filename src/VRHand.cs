/*
 * Connects a VRLaserPointer's events on the same object to a VRPointerData owned by this hand.
 * Start subscribes the handlers, then creates the pointer data. Each handler passes its event on,
 * and the state and up events also drive drag start, drag and drag end.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace telnotia
{
    public class VRHand : MonoBehaviour
    {
        [Header("Interaction Info")]
        [HideInInspector]
        public VRLaserPointer laserPointer;
        VRPointerData pointerData;

        void Start()
        {
            InitDelegate();
            InitData();
        }

        public void OnPointerEnter(PointerEventArgs eventArgs)
        {
            pointerData.OnEnter(eventArgs);
        }
        public void OnPointerExit(PointerEventArgs eventArgs)
        {
            pointerData.OnExit(eventArgs);
        }
        public void OnPointerClick(PointerEventArgs eventArgs)
        {
            pointerData.OnClick(eventArgs);
        }
        public void OnPointerUp(PointerEventArgs eventArgs)
        {
            // Drag end is checked before OnUp handles the release.
            pointerData.CheckEndDrag();
            pointerData.OnUp(eventArgs);
        }
        public void OnPointerDown(PointerEventArgs eventArgs)
        {
            pointerData.OnDown(eventArgs);
        }
        public void OnPointerState(PointerEventArgs eventArgs)
        {
            pointerData.OnState(eventArgs);

            // Each state event first records the state, then checks for a drag start and then for
            // continued drag, in that order.
            pointerData.CheckBeginDrag();
            pointerData.CheckDrag();
        }
        public void OnPointerUpdate(PointerEventArgs eventArgs)
        {
            // Only the hit point is passed on.
            pointerData.Process(eventArgs.point);
        }

        private void InitData()
        {
            pointerData = new VRPointerData();
            pointerData.InitData();
        }
        private void InitDelegate()
        {
            laserPointer = GetComponent<VRLaserPointer>();
            // Without a VRLaserPointer no handler is attached and the pointer data never receives
            // events.
            if (null != laserPointer)
            {
                laserPointer.PointerEnter += new PointerEventHandler(OnPointerEnter);
                laserPointer.PointerExit += new PointerEventHandler(OnPointerExit);
                laserPointer.PointerClick += new PointerEventHandler(OnPointerClick);
                laserPointer.PointerUp += new PointerEventHandler(OnPointerUp);
                laserPointer.PointerDown += new PointerEventHandler(OnPointerDown);
                laserPointer.PointerUpdate += new PointerEventHandler(OnPointerUpdate);
                laserPointer.PointerState += new PointerEventHandler(OnPointerState);
            }
        }
    }
}
