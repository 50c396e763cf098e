/*
 * Drives Unity UI scroll views and sliders from a VR laser pointer. Start runs only when XR is
 * enabled. InitData picks whichever of Slider or ScrollRect sits on the same object, and Start
 * then launches an elastic coroutine that runs for the life of the component. OnBeginDrag, OnDrag
 * and OnEndDrag move the content or set the slider value from the pointer, then pass the same drag
 * to VRInputModule for the DragEvent component. For scroll views, isDrag and isInertia gate the
 * coroutines: a release starts an inertia coroutine that glides the content, and after it ends the
 * elastic coroutine pulls out-of-range content back within bounds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

namespace telnotia
{
    public class VRDragSystem : MonoBehaviour
    {
        /// <summary>
        /// Which widget InitData found; End means neither, so the drag handlers do nothing locally
        /// and only forward to VRInputModule.
        /// </summary>
        public enum DragType
        {
            ScrollRect = 0,
            Slider,
            End,
        }
        /// <summary>
        /// Axis of a scroll view. Horizontal and Vertical double as indices into
        /// pointerData.deltaPosition (0 is x, 1 is y), so their order must stay as it is.
        /// </summary>
        public enum ScrollType
        {
            Horizontal = 0,
            Vertical,
            End
        }

        [HideInInspector]
        public DragType dragType = DragType.End;
        [HideInInspector]
        public ScrollType scrollType = ScrollType.End;

        /// <summary>
        /// Unit direction of the last drag delta, captured in OnEndDrag; ScrollRectInertia zeroes
        /// its off-axis components before use.
        /// </summary>
        Vector3 InertiaDirection = Vector3.zero;


        ScrollRect scrollRect;
        Slider slider = null;
        RectTransform rectTransform = null;
        /// <summary>
        /// Handles of the running coroutines, kept so a restart can stop the old run first and two
        /// copies never move the content at once.
        /// </summary>
        Coroutine elasticRoutine, inertiaRoutine;
        /// <summary>
        /// Length of the last drag delta at release, later rescaled by the inverse canvas scale in
        /// ScrollRectInertia.
        /// </summary>
        float InertiaValue = 0;
        DragEvent dragEvent = null;

        /// <summary>
        /// While either flag is true the elastic coroutine leaves the content alone.
        /// </summary>
        bool isDrag = false;
        bool isInertia = false;

        void Start()
        {
            // Without XR the component turns itself off, so InitData never runs and every field
            // keeps its default.
            if (XRSettings.enabled == false)
            {
                this.enabled = false;
                return;
            }
            InitData();
            StartElastic();
        }

        public void StartElastic()
        {
            if (null == scrollRect)
            {
                return;
            }
            if (null != elasticRoutine)
            {
                StopCoroutine(elasticRoutine);
            }
            // Started by name, so renaming ScrollRectElastic breaks this lookup without a compile
            // error. The previous run is stopped first, which also resets its lerp accumulator to
            // zero.
            elasticRoutine = StartCoroutine("ScrollRectElastic");
        }

        public void StartInertia()
        {
            if (null == scrollRect)
            {
                return;
            }
            if (null != inertiaRoutine)
            {
                StopCoroutine(inertiaRoutine);
            }
            // Set here as well as in OnEndDrag; it keeps the elastic loop idle for as long as the
            // glide runs, and EndInertia clears it.
            isInertia = true;
            inertiaRoutine = StartCoroutine("ScrollRectInertia");
        }

        public void EndInertia()
        {
            // With no glide running, isInertia is left unchanged.
            if (null == inertiaRoutine)
            {
                return;
            }
            StopCoroutine(inertiaRoutine);
            inertiaRoutine = null;
            isInertia = false;
        }

        public void OnBeginDrag(VRPointerData pointerData)
        {
            switch (dragType)
            {
                case DragType.ScrollRect:
                    {
                        // Grabbing the content cancels any glide still running from the previous
                        // release.
                        EndInertia();
                        isDrag = true;
                    }
                    break;
                case DragType.Slider: break;
            }
            // Forwarded for every drag type after the local state change; dragEvent is whatever
            // DragEvent component sits on this object.
            VRInputModule.Instance.DragBegin(dragEvent, pointerData);
        }
        public void OnDrag(VRPointerData pointerData)
        {
            switch (dragType)
            {
                case DragType.ScrollRect: CalculationScrollDrag(pointerData); break;
                case DragType.Slider: CalculationSliderDrag(pointerData); break;
            }
            VRInputModule.Instance.Drag(dragEvent, pointerData);
        }
        public void OnEndDrag(VRPointerData pointerData)
        {
            switch (dragType)
            {
                case DragType.ScrollRect:
                    {
                        isDrag = false;
                        isInertia = true;
                        // Direction and length are stored separately; ScrollRectInertia turns them
                        // into a glide target in the content's local space.
                        InertiaDirection = pointerData.deltaPosition.normalized;
                        InertiaValue = (pointerData.deltaPosition.magnitude);
                        StartInertia();
                    }
                    break;
                case DragType.Slider: break;
            }
            VRInputModule.Instance.DragEnd(dragEvent, pointerData);
        }

        /// <summary>
        /// Moves the content in world space by the full length of the drag delta along its own
        /// right or up axis; only the sign of the delta's x (horizontal) or y (vertical) picks the
        /// direction. Example: delta (3, -4) on a horizontal view has positive x, so the content
        /// moves 5 units along content.right.
        /// </summary>
        public void CalculationScrollDrag(VRPointerData pointerData)
        {
            if (null == scrollRect)
            {
                return;
            }

            Transform content = scrollRect.content;

            Vector3 destPosition = content.position;
            Vector3 direction = Vector3.zero;
            switch (scrollType)
            {
                case ScrollType.Horizontal: { direction = content.right; } break;
                case ScrollType.Vertical: { direction = content.up; } break;
            }

            // A zero or negative component takes the else branch; with a zero delta the magnitude
            // is 0 and the content stays put.
            if (0 < pointerData.deltaPosition[(int)scrollType])
            {
                destPosition = (content.position + (direction * pointerData.deltaPosition.magnitude));
            }
            else
            {
                destPosition = (content.position + (-direction * pointerData.deltaPosition.magnitude));
            }
            content.position = destPosition;
        }

        /// <summary>
        /// Returns where the pointer lies along the bar as a fraction of this component's own width
        /// or height, not the scrollbar's. The pointer is taken into the scrollbar's local space,
        /// where the centre is 0, and half the length is added or subtracted by direction. Example:
        /// width 200, LeftToRight, local x -50 gives 100 + (-50) = 50, so 0.25.
        /// </summary>
        public float CalculationScrollBar(Scrollbar scrollbar, VRPointerData pointerData)
        {
            float valueMax = 0, value = 0, valueDist = 0;
            switch (scrollbar.direction)
            {
                case Scrollbar.Direction.RightToLeft:
                    {
                        valueMax = rectTransform.rect.width;
                        float v = (valueMax * 0.5f);
                        valueDist = scrollbar.transform.InverseTransformPoint(pointerData.position).x;
                        value = Mathf.Abs(v) - valueDist;
                    }
                    break;
                case Scrollbar.Direction.LeftToRight:
                    {
                        valueMax = rectTransform.rect.width;
                        float v = (-valueMax * 0.5f);
                        valueDist = scrollbar.transform.InverseTransformPoint(pointerData.position).x;
                        value = Mathf.Abs(v) + valueDist;
                    }
                    break;
                case Scrollbar.Direction.TopToBottom:
                    {
                        valueMax = rectTransform.rect.height;
                        float v = (valueMax * 0.5f);
                        valueDist = scrollbar.transform.InverseTransformPoint(pointerData.position).y;
                        value = Mathf.Abs(v) - valueDist;
                    }
                    break;
                case Scrollbar.Direction.BottomToTop:
                    {
                        valueMax = rectTransform.rect.height;
                        float v = (-valueMax * 0.5f);
                        valueDist = scrollbar.transform.InverseTransformPoint(pointerData.position).y;
                        value = Mathf.Abs(v) + valueDist;
                    }
                    break;
            }
            return value / valueMax;
        }

        /// <summary>
        /// Same mapping as CalculationScrollBar, written into slider.normalizedValue. Example:
        /// height 300, TopToBottom, local y 60 gives 150 - 60 = 90, so 0.3. Slider's setter lerps
        /// between its min and max with a clamped factor, so a pointer past either end pins the
        /// value there.
        /// </summary>
        public void CalculationSliderDrag(VRPointerData pointerData)
        {
            if (null == slider)
            {
                return;
            }

            float valueMax = 0, value = 0, valueDist = 0;
            Vector3 position = pointerData.position;
            switch (slider.direction)
            {
                case Slider.Direction.LeftToRight:
                    {
                        valueMax = rectTransform.rect.width;
                        float v = (-valueMax * 0.5f);
                        value = slider.transform.InverseTransformPoint(position).x;
                        valueDist = Mathf.Abs(v) + value;
                    }
                    break;
                case Slider.Direction.RightToLeft:
                    {
                        valueMax = rectTransform.rect.width;
                        float v = (valueMax * 0.5f);
                        value = slider.transform.InverseTransformPoint(position).x;
                        valueDist = Mathf.Abs(v) - value;
                    }
                    break;
                case Slider.Direction.BottomToTop:
                    {
                        valueMax = rectTransform.rect.height;
                        float v = (-valueMax * 0.5f);
                        value = slider.transform.InverseTransformPoint(position).y;
                        valueDist = Mathf.Abs(v) + value;
                    }
                    break;
                case Slider.Direction.TopToBottom:
                    {
                        valueMax = rectTransform.rect.height;
                        float v = (valueMax * 0.5f);
                        value = slider.transform.InverseTransformPoint(position).y;
                        valueDist = Mathf.Abs(v) - value;
                    }
                    break;
            }
            slider.normalizedValue = (valueDist / valueMax);
        }

        /// <summary>
        /// Sums the widths (horizontal) or heights (vertical) of the content's direct children;
        /// spacing or padding between them is not counted, and ScrollType.End returns 0. Each
        /// child's RectTransform is read directly.
        /// </summary>
        public float CalculationScrollRectTotalLength()
        {
            Transform content = scrollRect.content;
            float Totallength = 0;
            switch (scrollType)
            {
                case ScrollType.Horizontal:
                    {
                        for (int i = 0; content.childCount > i; ++i)
                        {
                            Totallength += content.GetChild(i).GetComponent<RectTransform>().rect.width;
                        }
                    }
                    break;
                case ScrollType.Vertical:
                    {
                        for (int i = 0; content.childCount > i; ++i)
                        {
                            Totallength += content.GetChild(i).GetComponent<RectTransform>().rect.height;
                        }
                    }
                    break;
            }
            return Totallength;
        }

        /// <summary>
        /// Tells whether the content's local position lies outside its scroll range and, if so,
        /// where to pull it. Horizontally the range is x in [-max, 0], vertically y in [0, max],
        /// with max = summed child length minus viewport length; 0.1 units of slack keep tiny
        /// overshoots from counting. Example: three 100-wide children in a 200-wide view give max
        /// 100, so x = -130 returns target x = -100 and x = 20 returns x = 0. Inside the range it
        /// returns false with a zero vector.
        /// </summary>
        public bool CalculationAreaOut(out Vector3 destPosition)
        {
            Transform content = scrollRect.content;
            Vector3 contentPosition = content.localPosition;

            float TotalContentScrollMoveMaxSize = CalculationScrollRectTotalLength();

            float contentScrollMoveMaxSize = 0f;

            switch (scrollType)
            {
                case ScrollType.Horizontal:
                    {
                        float scrollRectLength = rectTransform.rect.width;
                        contentScrollMoveMaxSize = TotalContentScrollMoveMaxSize - scrollRectLength;

                        // Past the start by more than the slack, or content no longer than the
                        // view sitting at or left of 0, sends the content back to x = 0; the
                        // second case returns true even when x is already 0.
                        if (0.1f < contentPosition.x)
                        {
                            destPosition = content.localPosition;
                            destPosition.x = 0f;
                            return true;
                        }
                        else if (0f >= contentScrollMoveMaxSize && 0f >= contentPosition.x)
                        {
                            destPosition = content.localPosition;
                            destPosition.x = 0f;
                            return true;
                        }
                        // Past the far end. When max is 0 or less the current position is returned
                        // unchanged, so the caller's lerp holds still.
                        if (-contentScrollMoveMaxSize - 0.1f > contentPosition.x)
                        {
                            if (contentScrollMoveMaxSize <= 0f)
                            {
                                destPosition = content.localPosition;
                                return true;
                            }
                            destPosition = content.localPosition;
                            destPosition.x = -contentScrollMoveMaxSize;
                            return true;
                        }
                    }
                    break;
                case ScrollType.Vertical:
                    {
                        // Mirrors the horizontal case with the range on positive y: below -0.1, or
                        // fitting content at or above 0, goes to 0; above max + 0.1 goes to max.
                        contentScrollMoveMaxSize = TotalContentScrollMoveMaxSize - rectTransform.rect.height;

                        if (-0.1f > contentPosition.y)
                        {
                            destPosition = content.localPosition;
                            destPosition.y = 0f;
                            return true;
                        }
                        else if (0f >= contentScrollMoveMaxSize && 0f <= contentPosition.y)
                        {
                            destPosition = content.localPosition;
                            destPosition.y = 0f;
                            return true;
                        }
                        else if (contentScrollMoveMaxSize + 0.1f < contentPosition.y)
                        {
                            if (contentScrollMoveMaxSize <= 0f)
                            {
                                destPosition = content.localPosition;
                                return true;
                            }
                            destPosition = content.localPosition;
                            destPosition.y = contentScrollMoveMaxSize;
                            return true;
                        }
                    }
                    break;
            }
            destPosition = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Only when neither dragging nor gliding and out of range does it lerp toward the
        /// CalculationAreaOut target, with a factor that grows by unscaled frame time. The content
        /// therefore lands on the target once about one second of such frames has accumulated. The
        /// accumulator is reset only when StartElastic restarts the coroutine.
        /// </summary>
        System.Collections.IEnumerator ScrollRectElastic()
        {
            Transform content = scrollRect.content;
            Vector3 destPosition = Vector3.zero;
            float LerpTimeStack = 0;
            while (true)
            {
                if (false == isDrag && false == isInertia)
                {
                    if (CalculationAreaOut(out destPosition))
                    {
                        LerpTimeStack += Time.unscaledDeltaTime;
                        content.localPosition = Vector3.Lerp(content.localPosition, destPosition, LerpTimeStack);
                    }
                    else
                    {
                        // Inside the range it waits an extra frame before the end-of-frame wait.
                        yield return null;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Turns the release into a glide: the direction is flattened onto the scroll axis, a
        /// target is fixed once in local space, and each frame the content lerps toward it. When
        /// the distance grows, drops to 0.01 or the content leaves its range, inertia ends and the
        /// elastic loop takes over.
        /// </summary>
        System.Collections.IEnumerator ScrollRectInertia()
        {
            Transform content = scrollRect.content;

            switch (scrollType)
            {
                // Flattening does not renormalize: a release direction of (0.6, 0.8) on a
                // horizontal view keeps only 0.6.
                case ScrollType.Horizontal: { InertiaDirection.y = 0; InertiaDirection.z = 0; } break;
                case ScrollType.Vertical: { InertiaDirection.x = 0; InertiaDirection.z = 0; } break;
            }

            Vector3 parentScale = scrollRect.GetComponentInParent<Canvas>().transform.localScale;

            float olddistance = 0;
            float LerpTimeStack = 0;

            // Only the 1 is divided, giving 500 plus the inverse canvas scale. Example: canvas
            // scale 0.001 on each axis has magnitude about 0.00173, so factor is about 500 + 577 =
            // 1077.
            float factor = 500 + (1.0f) / parentScale.magnitude;

            // Rescales the release length by the same inverse scale; a length of 0.01 becomes
            // about 5.77 for the canvas above.
            InertiaValue *= (1.0f / parentScale.magnitude);

            // Fixed once from the first frame's unscaled delta time: with the numbers above and a
            // 0.011 s frame, the target lies about 5.77 × 1077 × 0.011 ≈ 68 units along the
            // direction.
            Vector3 InertiaPosition = content.localPosition + (InertiaDirection * InertiaValue * factor * Time.unscaledDeltaTime);
            Vector3 destposition;
            while (true)
            {
                float dist = Vector3.Distance(content.localPosition, InertiaPosition);
                // A growing distance means the target is no longer being approached, so the glide
                // is handed to the elastic loop.
                if (dist > olddistance)
                {
                    EndInertia();
                    StartElastic();
                }
                olddistance = dist;
                // The factor shrinks with the distance and with the square of frame time: 68 units
                // at 0.011 s gives about 0.008.
                LerpTimeStack = dist * Time.unscaledDeltaTime * Time.unscaledDeltaTime;

                if (0.01f < dist && false == CalculationAreaOut(out destposition))
                {
                    content.localPosition = Vector3.Lerp(content.localPosition, InertiaPosition, LerpTimeStack);
                }
                else
                {
                    EndInertia();
                    StartElastic();
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// A Slider wins over a ScrollRect on the same object. The ScrollRect is set to
        /// Unrestricted so it never clamps content on its own, leaving bounds to CalculationAreaOut
        /// and the elastic loop. A view with vertical enabled is treated as vertical even if
        /// horizontal is also on.
        /// </summary>
        public void InitData()
        {
            slider = GetComponent<Slider>();
            if (null != slider)
            {
                rectTransform = slider.GetComponent<RectTransform>();
                dragType = DragType.Slider;
            }
            else
            {
                scrollRect = GetComponent<ScrollRect>();
                if (null != scrollRect)
                {
                    scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
                    rectTransform = scrollRect.GetComponent<RectTransform>();
                    dragType = DragType.ScrollRect;

                    if (true == scrollRect.vertical)
                    {
                        scrollType = ScrollType.Vertical;
                    }
                    else
                    {
                        scrollType = ScrollType.Horizontal;
                    }
                }
            }

            dragEvent = GetComponent<DragEvent>();
        }
    }
}
