/*
 * Runs a step-through player for assembly and disassembly sequences. It loads flow data from a
 * DataHolder in the scene and copies the unit nodes of the disassemble flow and of the assemble
 * flow into two ordered lists. Buttons, a slider and a full list all move through those lists by
 * index. Each button's state is stored as an int in commandStates at the position given by its
 * UICommandType value, and typed Get/Set helpers read and write it. A click flips the state,
 * refreshes the sprite, then applies the change in a matching On... method. Pausing is done by
 * setting Time.timeScale to zero, and PlayFlow restarts the active flow tree from a chosen unit
 * index. Static events raised by flow nodes push names and progress back into the UI, while Update
 * checks state every frame to drive twinkling buttons and camera input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace telnotia
{
    /// <summary>
    /// Needs a DataHolder and a CameraCommon in the scene; Awake stops early without them, and the
    /// event handlers are then never registered.
    /// </summary>
    public class ModularGenericUI : MonoBehaviour
    {
        /// <summary>
        /// Set by LoadVisualScriptSystem. While it is null, Start, PlayFlow and both StartFlow
        /// overloads return without touching any flow.
        /// </summary>
        DataHolder dataHolder;

        public UITextInfo textInfo;
        public ExitPopupInfo exitPopupInfo;
        public DetailPopupInfo detailPopupInfo;
        /// <summary>
        /// Time.timeScale used at speed One. Half and Quarter multiply it by 0.5 and 0.25, so with
        /// 0.5 they give 0.25 and 0.125.
        /// </summary>
        public float defaultTimeScale = 0.5f;

        /// <summary>
        /// Unit nodes of the assemble flow in flow order, filled by SetupUnitInfo. The integer
        /// slider value indexes this list, and the slider's maxValue is set to Count, so a value
        /// equal to Count means past the last unit.
        /// </summary>
        private List<Node> assembleUnits = new List<Node>();
        /// <summary>
        /// Same as assembleUnits, for the disassemble flow; GetProcessState decides which of the
        /// two lists every method reads.
        /// </summary>
        private List<Node> disassembleUnits = new List<Node>();
        /// <summary>
        /// Every Get/Set helper indexes this list by casting a UICommandType to int, so entry i
        /// must be the button whose commandType has value i.
        /// </summary>
        public List<UICommandState> commandStates;

        /// <summary>
        /// Found in Awake. Most camera code checks this field for null, then uses
        /// orbitalCameraController, which is read from the same GameObject.
        /// </summary>
        private CameraCommon cameraCommon = null;
        private OrbitalCameraController orbitalCameraController = null;

        /// <summary>
        /// Awake calls Prepare on each entry before anything else runs.
        /// </summary>
        public List<FontStyleCache> fontStyleCaches = null;

        // event
        [Serializable]
        public class ParamEvent_Int : UnityEvent<int>
        {
        }
        /// <summary>
        /// UnityEvent subclasses marked Serializable so listeners taking an int or a bool can be
        /// wired in the inspector.
        /// </summary>
        [Serializable]
        public class ParamEvent_bool : UnityEvent<bool>
        {
        }

        /// <summary>
        /// onRulerInitialized gets the unit count of the current process. onRulerUpdated gets the
        /// slider value truncated to int. onRulerActivated gets true when the pointer enters or
        /// seeks and false when it leaves.
        /// </summary>
        [Header("RulerSnap Events")]
        public ParamEvent_Int onRulerInitialized = null;
        public ParamEvent_Int onRulerUpdated = null;
        public ParamEvent_bool onRulerActivated = null;

        /// <summary>
        /// True from pointer down to pointer up on the slider (set in the EventHandler overloads).
        /// While true, ProcessDetailPopup does not re-enable camera input.
        /// </summary>
        bool isSliderControl = false;
        /// <summary>
        /// Set by OnClickExit and cleared by OnClickExitCancel; while true, ProcessDetailPopup
        /// keeps camera input off.
        /// </summary>
        bool isExitPopup = false;

        /// <summary>
        /// Release means no detail popup is pending. PopupReady is set by ProcessUnitDetail and
        /// makes the next Detail click open the popup instead of toggling the Detail state.
        /// </summary>
        private enum DetailAppendState
        {
            Release,
            PopupReady
        };
        /// <summary>
        /// Reset to Release by CheckDetailPopup and by OnControl when playback resumes.
        /// </summary>
        private DetailAppendState detailAppendState = DetailAppendState.Release;

        /// <summary>
        /// Handle to the detail image twinkle coroutine. OnDetail stops the previous run before
        /// starting a new one, so this component keeps at most one running.
        /// </summary>
        private Coroutine co_twinkleContinuedImage = null;

        void CacheFontStyles()
        {
            foreach(FontStyleCache cache in fontStyleCaches)
            {
                cache.Prepare();
            }
        }

        /// <summary>
        /// The steps below depend on their order: the data must be loaded and the unit lists filled
        /// before InitTextInfo sizes the slider and builds the full list.
        /// </summary>
        void Awake()
        {
            CacheFontStyles();

            // Keeps the device screen from dimming while the viewer is open.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Starts frozen; time only runs once Control is switched to Play and OnPlaybackSpeed
            // sets the scale.
            Time.timeScale = 0.0f;
            // If no DataHolder is found, nothing below runs: no unit lists, no camera lookup and
            // no event subscriptions.
            if (false == LoadVisualScriptSystem()) 
            {
                Debug.Log("ModularGenericUI.Awake> ModularGenericUI cannot start!");
                return;
            }
            // Must run before InitTextInfo, which reads the list counts for the slider maximum.
            SetupUnitInfo();

            cameraCommon = FindObjectOfType<CameraCommon>();
            if (cameraCommon == null)
            {
                Debug.LogError("ModularGenericUI.Awake> cameraCommon == null");
                return;
            }

            orbitalCameraController = cameraCommon.GetComponent<OrbitalCameraController>();
            // Registered only after the camera lookup succeeds, because several handlers set
            // orbitalCameraController.Interactable.
            RegisterEventHandler();

            // Runs before InitUICommands; OnFullList inside it already reads the Process state
            // from commandStates.
            InitTextInfo();
            InitDetailPopup();
            InitUICommands();
            InitExitPopup();
        }

        void Start()
        {
            // Starts or stops the background music to match the Sound state saved on its button.
            InitSound();

            if (dataHolder != null)
            {
                // Checked again here because Awake may have returned before SetupUnitInfo; the
                // start nodes themselves are not used, only their presence.
                List<Node> startNodes = dataHolder.FindActiveStartNode();
                if (startNodes != null)
                {
                    // Puts the current process's flow at the first unit and processes that unit so
                    // its name reaches the text UI.
                    PlayFlow(GetProcessState(),
                             0,
                             true);
                }
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so running this again does not subscribe
        /// twice. The events are static, which is why OnDestroy has to unsubscribe them.
        /// </summary>
        void RegisterEventHandler()
        {
            FlowStart.onUpdateProcessName -= OnUpdateProcessName;
            FlowStart.onUpdateProcessName += OnUpdateProcessName;

            UnitNameUpdate.onUpdateUnitName -= OnUpdateUnitName;
            UnitNameUpdate.onUpdateUnitName += OnUpdateUnitName;
            // OnRemoveUnitName listens to both UnitNameUpdate and UnitNameRemove, and
            // OnRemoveActionName to both action events.
            UnitNameUpdate.onRemoveUnitName -= OnRemoveUnitName;
            UnitNameUpdate.onRemoveUnitName += OnRemoveUnitName;

            UnitNameRemove.onRemoveUnitName -= OnRemoveUnitName;
            UnitNameRemove.onRemoveUnitName += OnRemoveUnitName;

            ActionNameUpdate.onUpdateActionName -= OnUpdateActionName;
            ActionNameUpdate.onUpdateActionName += OnUpdateActionName;
            ActionNameUpdate.onRemoveActionName -= OnRemoveActionName;
            ActionNameUpdate.onRemoveActionName += OnRemoveActionName;

            ActionNameRemove.onRemoveActionName -= OnRemoveActionName;
            ActionNameRemove.onRemoveActionName += OnRemoveActionName;

            ActionStart.onUpdateActionName -= OnUpdateActionName;
            ActionStart.onUpdateActionName += OnUpdateActionName;

            UnitStart.onUpdateSlider -= OnUpdateSlider;
            UnitStart.onUpdateSlider += OnUpdateSlider;
            UnitStart.onUpdateUnitName -= OnUpdateUnitName;
            UnitStart.onUpdateUnitName += OnUpdateUnitName;
            FlowEnd.onUpdateSliderCompleted -= OnUpdateSliderCompleted;
            FlowEnd.onUpdateSliderCompleted += OnUpdateSliderCompleted;
            DetailPopupUpdate.onUpdateDetailPopup -= OnUpdateDetailPopup;
            DetailPopupUpdate.onUpdateDetailPopup += OnUpdateDetailPopup;


            UIHoverEvent.onPlayHoverSound -= OnPlayHoverSound;
            UIHoverEvent.onPlayHoverSound += OnPlayHoverSound;

            ActionNameUpdateAsync.onActionNameUpdateAsync -= OnActionNameUpdateAsync;
            ActionNameUpdateAsync.onActionNameUpdateAsync += OnActionNameUpdateAsync;
        }

        /// <summary>
        /// Removes every subscription made in RegisterEventHandler so the static events do not keep
        /// calling a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            FlowStart.onUpdateProcessName -= OnUpdateProcessName;
            UnitNameUpdate.onUpdateUnitName -= OnUpdateUnitName;
            UnitNameUpdate.onRemoveUnitName -= OnRemoveUnitName;
            UnitNameRemove.onRemoveUnitName -= OnRemoveUnitName;
            ActionNameUpdate.onUpdateActionName -= OnUpdateActionName;
            ActionNameUpdate.onRemoveActionName -= OnRemoveActionName;
            ActionNameRemove.onRemoveActionName -= OnRemoveActionName;
            ActionStart.onUpdateActionName -= OnUpdateActionName;
            UnitStart.onUpdateSlider -= OnUpdateSlider;
            UnitStart.onUpdateUnitName -= OnUpdateUnitName;
            FlowEnd.onUpdateSliderCompleted -= OnUpdateSliderCompleted;
            DetailPopupUpdate.onUpdateDetailPopup -= OnUpdateDetailPopup;
            UIHoverEvent.onPlayHoverSound -= OnPlayHoverSound;
            ActionNameUpdateAsync.onActionNameUpdateAsync -= OnActionNameUpdateAsync;
        }

        /// <summary>
        /// Polls the button states each frame. ProcessDetailPopup runs last, so it has the final
        /// say on camera input for the frame.
        /// </summary>
        void Update()
        {
            ProcessCommand();
            ProcessRepeatPlayback();

            ProcessUnitDetail();
            ProcessTextInfo();
            ProcessDetailPopup();
        }

        private void ProcessCommand()
        {
            // While the button bar is collapsed, the Command button is asked to twinkle every
            // frame.
            if (GetCommandState() == UICommandState.CommandState.Collapsed)
            {
                commandStates[(int)UICommandState.UICommandType.Command].Twinkle();
            }
        }

        private void ProcessRepeatPlayback()
        {
            UICommandState.RepeatPlaybackState repeatPlaybackState = GetRepeatPlaybackState();
            // The Repeat button twinkles only while playing with repeat enabled; in any other case
            // it is told to stop.
            if (GetControlState() == UICommandState.ControlState.Play &&
                repeatPlaybackState == UICommandState.RepeatPlaybackState.Enable)
            {
                commandStates[(int)UICommandState.UICommandType.Repeat].Twinkle();
            }
            else
            {
                commandStates[(int)UICommandState.UICommandType.Repeat].StopTwinkle();
            }
        }

        private void ProcessDetailPopup()
        {
            // An open detail popup turns camera input off every frame.
            if (detailPopupInfo.ShowDetailPopup)
            {
                orbitalCameraController.Interactable = false;
            }

            // Camera input is turned back on only when nothing else needs the pointer: full list
            // hidden, slider not pressed, no detail popup and no exit popup. In all other cases it
            // is left as the last handler set it.
            if (textInfo.GetFullListState() == UITextInfo.FullListState.Hide &&
                !isSliderControl &&
                !detailPopupInfo.ShowDetailPopup &&
                !isExitPopup)
            {
                orbitalCameraController.Interactable = true;
            }
        }

        private void ProcessUnitDetail()
        {
            // Needs both lists to be non-empty, even though only the current process's list is
            // read.
            if (disassembleUnits.Count == 0 || assembleUnits.Count == 0)
            {
                return;
            }

            int cs_detail = (int)UICommandState.UICommandType.Detail;
            // Index of the Control button; it twinkles beside Detail while the popup is open.
            int cs_detailPopupSprite = (int)UICommandState.UICommandType.Control;

            if (GetControlState() == UICommandState.ControlState.Pause)
            {
                UnitStart unitStart = null;
                // The slider value is truncated to a unit index. At the end position (value equal
                // to Count) the bounds check leaves unitStart null, so no popup is offered.
                int order = (int)textInfo.slider.value;
                if (GetProcessState() == UICommandState.ProcessState.Disassemble)
                {
                    if (order < disassembleUnits.Count)
                    {
                        unitStart = disassembleUnits[order] as UnitStart;
                    }
                }
                else
                {
                    if (order < assembleUnits.Count)
                    {
                        unitStart = assembleUnits[order] as UnitStart;
                    }
                }

                UICommandState.CommandState commandState = GetCommandState();
                UICommandState.DetailState detailState = GetDetailState();
                // A popup becomes ready only when paused, with the bar expanded, Detail shown,
                // nothing pending yet, and the current unit having detail sprites.
                if (commandState == UICommandState.CommandState.Expanded &&
                    detailState == UICommandState.DetailState.Show &&
                    detailAppendState == DetailAppendState.Release &&
                    unitStart != null &&
                    unitStart.detailSprites.Length != 0)
                {
                    // Runs once per transition, because moving to PopupReady makes this condition
                    // false until CheckDetailPopup or OnControl releases it.
                    commandStates[cs_detail].ForceAppendSprite();
                    
                    detailAppendState = DetailAppendState.PopupReady;
                }
            }

            if (detailAppendState == DetailAppendState.PopupReady)
            {
                // The ready state is kept up by twinkling the Detail button every frame, whether
                // or not playback is still paused.
                commandStates[cs_detail].Twinkle();

                if (detailPopupInfo != null &&
                    detailPopupInfo.ShowDetailPopup)
                {
                    commandStates[cs_detailPopupSprite].Twinkle();
                }
            }
            else
            {
                // Outside the ready state, both twinkles stop and the Detail sprite is refreshed
                // every frame.
                commandStates[cs_detail].StopTwinkle();
                commandStates[cs_detailPopupSprite].StopTwinkle();

                SetSprite(UICommandState.UICommandType.Detail);
            }
        }

        private void ProcessTextInfo()
        {
            textInfo.UpdateTwinkleSlider();
        }

        // -- Init ---
        bool LoadVisualScriptSystem()
        {
            // Locates the scene's DataHolder; returning false makes Awake stop before any other
            // setup.
            dataHolder = FindObjectOfType<DataHolder>();
            if (dataHolder == null)
            {
                Debug.Log("ModularGenericUI.LoadVisualScriptSystem> dataHolder is null.");
                return false;
            }

            // Loads the flow data that SetupUnitInfo and PlayFlow search for start nodes.
            dataHolder.Load(false);

            return true;
        }

        void InitUICommands()
        {
            foreach (UICommandState commandState in commandStates)
            {
                // Only the Command button starts visible; OnCommand shows the others when the bar
                // is expanded.
                commandState.SetActive(commandState.commandType == UICommandState.UICommandType.Command);
                commandState.SetSprite();
            }
        }

        void InitDetailPopup()
        {
            if (detailPopupInfo == null)
            {
                return;
            }

            // Skipped when no popup is assigned in the inspector.
            detailPopupInfo.Initialize();
        }

        void InitTextInfo()
        {
            if (textInfo == null)
            {
                return;
            }

            // The text panel starts hidden; OnInformation at the end of OnFullList's caller
            // decides its later visibility.
            textInfo.SetActive(false);

            textInfo.slideOrder = 0;
            textInfo.actionUI.text = string.Empty;

            if (GetProcessState() == UICommandState.ProcessState.Disassemble)
            {
                // maxValue equals the unit count, so the last unit sits at Count - 1 and Count is
                // the finished position used by OnUpdateSliderCompleted.
                textInfo.slider.maxValue = disassembleUnits.Count;
            }
            else 
            {
                textInfo.slider.maxValue = assembleUnits.Count;
            }

            // Builds the full list of unit names for the current process and makes every unit
            // opaque.
            OnFullList();
        }

        void InitSound()
        {
            OnSound();
        }
        // -- Init --

        void InitExitPopup()
        {
            // Skipped when no exit popup is assigned in the inspector.
            if (exitPopupInfo == null)
                return;

            exitPopupInfo.SetActive(false);
        }

        // -- Functions of CommandState ---
        public void OnClickProcess()
        {
            PlayClickSound();

            // Flips the process: Disassemble becomes Assemble, and any other value becomes
            // Disassemble.
            UICommandState.ProcessState processState = GetProcessState();

            SetProcessState(processState == UICommandState.ProcessState.Disassemble ?
                                UICommandState.ProcessState.Assemble :
                                UICommandState.ProcessState.Disassemble);
            SetSprite(UICommandState.UICommandType.Process);
            
            // OnProcess resets playback for the newly chosen process.
            OnProcess();
        }

        void SetupSliderRulers()
        {
            // Skipped when no listener container is assigned; the ruler then receives the count of
            // the current process's units.
            if (onRulerInitialized == null)
                return;

            if (GetProcessState() == UICommandState.ProcessState.Disassemble)
            {
                onRulerInitialized.Invoke(disassembleUnits.Count);
            }
            else
            {
                onRulerInitialized.Invoke(assembleUnits.Count);
            }
        }

        /// <summary>
        /// Resets everything to the first unit of the process now selected. It closes any popup,
        /// pauses, restarts the flow at index 0 with the unit name, clears the slider and action
        /// text, relabels and rebuilds the list, then resizes the rulers.
        /// </summary>
        void OnProcess()
        {
            UICommandState.ProcessState processState = GetProcessState();

            CheckDetailPopup();

            SetControlState(UICommandState.ControlState.Pause);
            SetSprite(UICommandState.UICommandType.Control);
            // With the state set to Pause, OnControl only sets Time.timeScale to 0.
            OnControl();

            // Runs before the slider reset; processing unit 0 may fire name events that update the
            // text shown below.
            PlayFlow(processState,
                     0,
                     true);

            textInfo.slideOrder = 0;
            textInfo.slider.value = 0.0f;
            textInfo.actionUI.text = string.Empty;
            OnInformation();

            SetupSliderRulers();
        }

        public void OnClickControl()
        {
            PlayClickSound();

            // Toggles between Pause and Play; any state other than Pause becomes Pause.
            UICommandState.ControlState controlState = GetControlState();

            SetControlState(controlState == UICommandState.ControlState.Pause ?
                            UICommandState.ControlState.Play :
                            UICommandState.ControlState.Pause);

            SetSprite(UICommandState.UICommandType.Control);
            OnControl();
        }

        void OnControl()
        {
            // Going to Play restarts the flow if no flow is active any more, applies the speed,
            // enables the camera, closes the detail popup, and makes every unit of the current
            // process opaque.
            if (GetControlState() == UICommandState.ControlState.Play)
            {
                // When no flow is active, for example after the last unit finished, playback
                // restarts from the first unit without pushing its name.
                if (dataHolder.GetActiveFlowCount() == 0)
                {
                    PlayFlow(GetProcessState(),
                             0,
                             false);
                }

                // The time scale is set here only; while paused it stays at 0.
                OnPlaybackSpeed();

                if (cameraCommon != null)
                    orbitalCameraController.Interactable = true;

                CheckDetailPopup();
                // Clears any pending popup so the Detail button stops twinkling once playback
                // resumes.
                detailAppendState = DetailAppendState.Release;
                SetSprite(UICommandState.UICommandType.Detail);

                if (GetProcessState() == UICommandState.ProcessState.Disassemble)
                {
                    SetUntransparent(disassembleUnits);
                }
                else
                {
                    SetUntransparent(assembleUnits);
                }
            }
            else
            {
                // Pausing freezes scaled time for everything in the scene, not only the flow.
                Time.timeScale = 0.0f;
            }
        }

        public void OnClickRepeatPlayback()
        {
            PlayClickSound();

            UICommandState.RepeatPlaybackState repeatPlaybackState = GetRepeatPlaybackState();

            // Toggles repeat: Enable becomes Disable, and any other value becomes Enable.
            SetRepeatPlaybackState(repeatPlaybackState == UICommandState.RepeatPlaybackState.Enable ?
                                   UICommandState.RepeatPlaybackState.Disable :
                                   UICommandState.RepeatPlaybackState.Enable);

            SetSprite(UICommandState.UICommandType.Repeat);
            OnRepeatPlayback();
        }

        public void OnRepeatPlayback()
        {
            // nothing now
        }

        public void OnClickPlaybackSpeed()
        {
            PlayClickSound();

            // Cycles the speed One → Half → Quarter → One; any unexpected value returns to One.
            UICommandState.PlaybackSpeedState state = GetPlaybackSpeedState();
            if (state == UICommandState.PlaybackSpeedState.One)
            {
                SetPlaybackSpeedState(UICommandState.PlaybackSpeedState.Half);
            }
            else if (state == UICommandState.PlaybackSpeedState.Half)
            {
                SetPlaybackSpeedState(UICommandState.PlaybackSpeedState.Quarter);
            }
            else
            {
                SetPlaybackSpeedState(UICommandState.PlaybackSpeedState.One);
            }

            SetSprite(UICommandState.UICommandType.PlaybackSpeed);
            OnPlaybackSpeed();
        }

        void OnPlaybackSpeed()
        {
            // Does nothing while paused; a speed chosen during a pause takes effect when OnControl
            // switches to Play.
            if (GetControlState() != UICommandState.ControlState.Play)
                return;

            UICommandState.PlaybackSpeedState state = GetPlaybackSpeedState();
            if (state == UICommandState.PlaybackSpeedState.One)
            {
                // Example with defaultTimeScale 0.5: One gives 0.5, Half gives 0.25 and Quarter
                // gives 0.125.
                Time.timeScale = defaultTimeScale;
            }
            else if (state == UICommandState.PlaybackSpeedState.Half)
            {
                Time.timeScale = defaultTimeScale * 0.5f;
            }
            else
            {
                Time.timeScale = defaultTimeScale * 0.25f;
            }
        }

        void PlayClickSound()
        {
            // Every sound helper checks the Sound button's state first; the strings are clip keys
            // passed to SoundManager.
            if (GetSoundState() == UICommandState.SoundState.TurnOff)
                return;

            SoundManager.Instance.Play("click");
        }

        void OnPlayHoverSound()
        {
            if (GetSoundState() == UICommandState.SoundState.TurnOff)
                return;

            SoundManager.Instance.Play("hover");
        }

        void PlayRulerSnapSound()
        {
            if (GetSoundState() == UICommandState.SoundState.TurnOff)
                return;

            SoundManager.Instance.Play("ruler_snap");
        }

        void PlayAlarmSound()
        {
            if (GetSoundState() == UICommandState.SoundState.TurnOff)
                return;
            // The alarm is also muted while paused, so unit names pushed while seeking on a paused
            // slider make no alarm.
            if (GetControlState() == UICommandState.ControlState.Pause)
                return;

            SoundManager.Instance.Play("alarm");
        }

        public void OnClickCommand()
        {
            PlayClickSound();

            UICommandState.CommandState currentState = GetCommandState();

            // Toggles the bar: Collapsed becomes Expanded, and any other value becomes Collapsed.
            SetCommandState(currentState == UICommandState.CommandState.Collapsed ?
                            UICommandState.CommandState.Expanded :
                            UICommandState.CommandState.Collapsed);
            SetSprite(UICommandState.UICommandType.Command);

            OnCommand();
        }

        void OnCommand()
        {
            // Shows or hides every button except Command itself, then rebuilds rulers, the text
            // panel and the full list.
            UICommandState.CommandState state = GetCommandState();

            foreach (UICommandState commandState in commandStates)
            {
                if (commandState.commandType != UICommandState.UICommandType.Command)
                {
                    commandState.SetActive(state == UICommandState.CommandState.Expanded);
                    commandState.SetSprite();
                }
            }

            SetupSliderRulers();

            OnInformation();

            textInfo.SetSprite();
        }

        public void OnClickSound()
        {
            // The click sound is checked before the toggle, so switching sound off still clicks
            // and switching it on does not.
            PlayClickSound();
            UICommandState.SoundState state = GetSoundState();
            
            SetSoundState(state == UICommandState.SoundState.TurnOff ?
                            UICommandState.SoundState.TurnOn :
                            UICommandState.SoundState.TurnOff);
            SetSprite(UICommandState.UICommandType.Sound);
            
            OnSound();
        }

        void OnSound()
        {
            // Background music follows the Sound state; InitSound applies the saved state at
            // Start.
            if (GetSoundState() == UICommandState.SoundState.TurnOn)
            {
                SoundManager.Instance.PlayBackground("bgm");
            }
            else
            {
                SoundManager.Instance.StopBackground();
            }
        }

        public void OnClickDetail()
        {
            PlayClickSound();

            // 팝업창이 출력될 준비가 완료되었다면 팝업창을 출력한다.
            if (detailAppendState == DetailAppendState.PopupReady)  
            {
                if (detailPopupInfo.ShowDetailPopup == false)
                {
                    // Reads the unit at the current slider index and passes that unit's detail
                    // sprites to the popup.
                    int order = (int)textInfo.slider.value;
                    if (GetProcessState() == UICommandState.ProcessState.Disassemble)
                    {
                        UnitStart unitStart = disassembleUnits[order] as UnitStart;
                        detailPopupInfo.UpdateSprites(unitStart.GetDetailSprites());
                    }
                    else
                    {
                        UnitStart unitStart = assembleUnits[order] as UnitStart;
                        detailPopupInfo.UpdateSprites(unitStart.GetDetailSprites());
                    }
                    
                    // Camera input is locked while the popup is open; ProcessDetailPopup keeps it
                    // locked on later frames.
                    if (cameraCommon != null)
                        orbitalCameraController.Interactable = false;
                }
                else
                {
                    // PopupReady is only set while paused and is cleared when playback resumes, so
                    // after closing the popup, OnClickControl switches from Pause to Play.
                    CheckDetailPopup();
                    OnClickControl();
                }
            }
            else
            {
                UICommandState.DetailState state = GetDetailState();
                // Toggles Detail: Hide becomes Show, and any other value becomes Hide.
                SetDetailState(state == UICommandState.DetailState.Hide ?
                               UICommandState.DetailState.Show :
                               UICommandState.DetailState.Hide);
                SetSprite(UICommandState.UICommandType.Detail);
            }

            // Runs in every branch, so a Show state always restarts the image twinkle.
            OnDetail();
        }

        void OnDetail()
        {
            UICommandState.DetailState state = GetDetailState();
            // Hiding Detail closes any open popup. Showing it restarts the popup's continued-image
            // coroutine, stopping the previous run first.
            if (state == UICommandState.DetailState.Hide)
            {
                CheckDetailPopup();
            }
            else
            {
                if (co_twinkleContinuedImage != null)
                {
                    StopCoroutine(co_twinkleContinuedImage);
                }

                co_twinkleContinuedImage = StartCoroutine(detailPopupInfo.TwinkleContinuedImage());
            }
        }

        public void OnClickInformation()
        {
            PlayClickSound();

            UICommandState.InformationState state = GetInformationState();
            // Toggles Information: Hide becomes Show, and any other value becomes Hide.
            SetInformationState(state == UICommandState.InformationState.Hide ?
                                UICommandState.InformationState.Show :
                                UICommandState.InformationState.Hide);
            SetSprite(UICommandState.UICommandType.Information);

            OnInformation();
        }

        void OnInformation()
        {
            UICommandState.InformationState informationState = GetInformationState();
            UICommandState.ProcessState processState = GetProcessState();

            // The text panel's visibility follows the Information state, and the process label is
            // localized from a fixed key for each process.
            textInfo.SetActive(informationState == UICommandState.InformationState.Show);
            if (processState == UICommandState.ProcessState.Disassemble)
            {
                textInfo.processUI.text = LanguagePack.Instance.GetText("ID_DISASSEMBLE");
            }
            else
            {
                textInfo.processUI.text = LanguagePack.Instance.GetText("ID_ASSEMBLE");
            }

            // Also rebuilds the full list, so the names follow the current process.
            OnFullList();
        }

        public void OnClickFullList()
        {
            PlayClickSound();

            UITextInfo.FullListState state = textInfo.GetFullListState();
            // Toggles the full list panel, rebuilds its names, then scrolls it to the unit at the
            // current slider index.
            textInfo.SetFullListState(state == UITextInfo.FullListState.Hide ?
                                      UITextInfo.FullListState.Show : UITextInfo.FullListState.Hide);

            textInfo.SetSprite();

            OnFullList();

            if (GetProcessState() == UICommandState.ProcessState.Disassemble)
            {
                textInfo.fullListScrollableList.OnUpdateScrollRect((int)textInfo.slider.value,
                                                                   disassembleUnits.Count);
            }
            else
            {
                textInfo.fullListScrollableList.OnUpdateScrollRect((int)textInfo.slider.value,
                                                                   assembleUnits.Count);
            }
        }

        public void OnFullList()
        {
            // Names are localized unit names in list order. Nodes that are not UnitStart are
            // skipped, and without a LanguagePack the list stays empty.
            List<string> texts = new List<string>();
            if (LanguagePack.Instance != null)
            {
                if (GetProcessState() == UICommandState.ProcessState.Disassemble)
                {
                    foreach (Node node in disassembleUnits)
                    {
                        UnitStart unitStart = node as UnitStart;
                        if (unitStart == null)
                            continue;

                        texts.Add(LanguagePack.Instance.GetText(unitStart.unitName));
                    }

                    // Rebuilding the list also makes every unit of the current process opaque
                    // again.
                    SetUntransparent(disassembleUnits);
                }
                else
                {
                    foreach (Node node in assembleUnits)
                    {
                        UnitStart unitStart = node as UnitStart;
                        if (unitStart == null)
                            continue;

                        texts.Add(LanguagePack.Instance.GetText(unitStart.unitName));
                    }

                    SetUntransparent(assembleUnits);
                }
            }
            // Selecting an entry calls OnClickFullListElement with that entry's index.
            textInfo.PopupFullList(texts, OnClickFullListElement);
        }

        // Exit
        public void OnClickExit()
        {
            // Set before the null check, so camera input stays off from the next frame even when
            // no exit popup exists.
            isExitPopup = true;
            PlayClickSound();

            if (exitPopupInfo == null)
                return;

            exitPopupInfo.text_message.text = LanguagePack.Instance.GetText("ID_CONFIRM_EXIT_PROGRAM");

            exitPopupInfo.SetActive(true);
            
            // Hides every button, including Command; OnClickExitCancel restores them from the
            // saved states.
            foreach (UICommandState commandState in commandStates)
            {
                commandState.SetActive(false);
            }
            
            if (textInfo != null)
            {
                textInfo.SetActive(false);
            }

            SetControlState(UICommandState.ControlState.Pause);
            SetSprite(UICommandState.UICommandType.Control);
            // Pauses playback directly; the Control state and sprite are updated above so that
            // resuming requires a Play click.
            Time.timeScale = 0.0f;
            if (cameraCommon != null)
            {
                orbitalCameraController.Interactable = false;
            }
            if (detailPopupInfo != null)
            {
                if (detailPopupInfo.ShowDetailPopup)
                {
                    // Only the popup object is hidden; OnClickExitCancel shows it again while
                    // ShowDetailPopup is still true.
                    detailPopupInfo.SetActive(false);
                }
            }

            textInfo.ShowFullListCanvas(false);
        }

        /// <summary>
        /// Seeks to the slider position. It pauses, plays the snap sound if the integer index
        /// changed, restarts the flow at that index, fades out every other unit, scrolls the full
        /// list, and updates the ruler.
        /// </summary>
        public void InterruptSlider()
        {
            SetControlState(UICommandState.ControlState.Pause);
            SetSprite(UICommandState.UICommandType.Control);
            OnControl();

            // slideOrder holds the last index seeked to. Example: moving from 2.4 to 2.9 stays at
            // 2 and makes no sound; moving to 3.1 plays it.
            if (textInfo.slideOrder != (int)textInfo.slider.value)
            {
                PlayRulerSnapSound();
            }
            textInfo.slideOrder = (int)textInfo.slider.value;

            UICommandState.ProcessState processState = GetProcessState();
            if (processState == UICommandState.ProcessState.Disassemble)
            {
                textInfo.slider.maxValue = disassembleUnits.Count;

                // Disassemble restarts the flow at the selected unit and processes that unit so
                // its name is shown.
                PlayFlow(processState,
                         (int)textInfo.slider.value,
                         true);
                SetTransparent(disassembleUnits);

                textInfo.fullListScrollableList.OnUpdateScrollRect((int)textInfo.slider.value,
                                                                   disassembleUnits.Count);
            }
            else
            {
                textInfo.slider.maxValue = assembleUnits.Count;

                // 사용자아 직접 슬라이더를 움직이는 거기 때문에 기존 조립 데이터 사용
                UpdateTextInfo(processState,
                               (int)textInfo.slider.value);
                PlayFlow(processState,
                         (int)textInfo.slider.value + 1,
                         false);
                SetTransparent(assembleUnits);

                textInfo.fullListScrollableList.OnUpdateScrollRect((int)textInfo.slider.value,
                                                                   assembleUnits.Count);
            }

            if (onRulerActivated != null)
            {
                // onRulerUpdated is invoked whenever onRulerActivated is assigned.
                onRulerActivated.Invoke(true);
                onRulerUpdated.Invoke((int)textInfo.slider.value);
            }
        }

        void SetTransparent(List<Node> units)
        {
            // Units other than the one at the slider index turn transparent. Example: 5 units with
            // the slider at 2 leaves unit 2 opaque and units 0, 1, 3 and 4 see-through.
            int order = 0;
            foreach (Node node in units)
            {
                UnitStart unitStart = node as UnitStart;
                var meshAlpha = unitStart.unitObject.GetComponent<MeshAlpha>();
                if (meshAlpha != null)
                    meshAlpha.SetTransparent(order != textInfo.slider.value);

                ++order;
            }
        }

        /// <summary>
        /// Clears transparency on every unit in the list that has a MeshAlpha component.
        /// </summary>
        void SetUntransparent(List<Node> units)
        {
            foreach (Node node in units)
            {
                UnitStart unitStart = node as UnitStart;
                var meshAlpha = unitStart.unitObject.GetComponent<MeshAlpha>();
                if (meshAlpha != null)
                    meshAlpha.SetTransparent(false);
            }
        }

        public void OnDragSlider(BaseEventData ed)
        {
            // Each drag event closes the popup and seeks, so the model follows the slider
            // continuously.
            CheckDetailPopup();

            InterruptSlider();
        }

        public void OnBeginDragSlider(BaseEventData ed)
        {
            CheckDetailPopup();

            // Camera input is off for the length of the drag; OnEndDragSlider turns it back on.
            if (cameraCommon != null)
            {
                orbitalCameraController.Interactable = false;
            }
        }

        public void OnEndDragSlider(BaseEventData ed)
        {
            CheckDetailPopup();

            if (cameraCommon != null)
            {
                orbitalCameraController.Interactable = true;
            }
        }

        public void OnPointDownSlider(BaseEventData ed)
        {
            CheckDetailPopup();

            InterruptSlider();
        }

        public void OnPointUpSlider(BaseEventData ed)
        {
            // On release, the slider seeks again, then every unit is made opaque.
            CheckDetailPopup();

            InterruptSlider();
            UICommandState.ProcessState processState = GetProcessState();
            if (processState == UICommandState.ProcessState.Disassemble)
            {
                foreach (Node node in disassembleUnits)
                {
                    UnitStart unitStart = node as UnitStart;
                    var meshAlpha = unitStart.unitObject.GetComponent<MeshAlpha>();
                    if (meshAlpha != null)
                        meshAlpha.SetTransparent(false);
                }
            }
            else
            {
                foreach (Node node in assembleUnits)
                {
                    UnitStart unitStart = node as UnitStart;
                    var meshAlpha = unitStart.unitObject.GetComponent<MeshAlpha>();
                    if (meshAlpha != null)
                        meshAlpha.SetTransparent(false);
                }

                // For Assemble, the flow started at index + 1 by InterruptSlider is replaced by
                // one starting at the selected index, with that unit's name pushed.
                PlayFlow(processState,
                         (int)textInfo.slider.value,
                         true);
            }
        }

        public void OnPointEnterSlider(BaseEventData ed)
        {
            // Shows the ruler at the current index while the pointer is over the slider.
            if (onRulerActivated != null)
            {
                onRulerActivated.Invoke(true);
                onRulerUpdated.Invoke((int)textInfo.slider.value);
            }
        }

        public void OnPointExitSlider(BaseEventData ed)
        {
            if (onRulerActivated != null)
            {
                onRulerActivated.Invoke(false);
            }
        }
 
        public void OnChangeSlider()
        {
            // Starts the slider twinkle in UITextInfo, which Update advances through
            // ProcessTextInfo.
            textInfo.StartTwinkleSlider();
        }

        /// <summary>
        /// True from the moment OnUpdateSlider schedules a repeat until RepeatPlaybackCoroutine
        /// restarts the flow. While true, slider, unit-name and action-name updates from the flow
        /// are ignored.
        /// </summary>
        bool checkRepeatPlayback = false;
        /// <summary>
        /// Called by flow nodes with the uid of the unit now running, or -1. It moves the slider to
        /// that unit's index, or loops the current unit when repeat is on.
        /// </summary>
        public void OnUpdateSlider(int nodeID)
        {
            if (checkRepeatPlayback)
            {
                return;
            }

            if (textInfo.slider == null)
                return;

            // order counts up to the matching uid. If no uid matches, order ends equal to Count;
            // with nodeID -1 it stays 0. maxValue is refreshed only on a match.
            int order = 0;
            UICommandState.ProcessState processState = GetProcessState();
            if (nodeID != -1)
            {
                if (processState == UICommandState.ProcessState.Disassemble)
                {
                    foreach (Node node in disassembleUnits)
                    {
                        if (node.uid == nodeID)
                        {
                            textInfo.slider.maxValue = disassembleUnits.Count;
                            break;
                        }
                        ++order;
                    }
                }
                else
                {
                    foreach (Node node in assembleUnits)
                    {
                        if (node.uid == nodeID)
                        {
                            textInfo.slider.maxValue = assembleUnits.Count;
                            break;
                        }
                        ++order;
                    }
                }
            }

            // 슬라이더의 값을 조정해준다
            UICommandState.ControlState controlState = GetControlState();
            UICommandState.RepeatPlaybackState repeatPlaybackState = GetRepeatPlaybackState();

            // 반복 재생, 플레이 중
            if (controlState == UICommandState.ControlState.Play &&
                repeatPlaybackState == UICommandState.RepeatPlaybackState.Enable)
            {
                // With repeat on, reaching a new unit sends the slider to the one before it and
                // replays from there. Example: slider at 3 and unit 4 reported gives targetOrder
                // 3, so unit 3 plays again; index 0 is clamped to 0.
                if (order != (int)textInfo.slider.value)
                {
                    // 마무리 작업을 하기 위해 바로 이전의 대상으로 --작업
                    int targetOrder = order - 1;
                    if (targetOrder < 0)
                        targetOrder = 0;

                    textInfo.StartTwinkleSlider();
                    textInfo.slider.value = targetOrder;

                    // Set before the coroutine starts, so events that arrive before its next-frame
                    // restart leave the UI unchanged.
                    checkRepeatPlayback = true;
                    if (co_repeatPlayback != null)
                    {
                        StopCoroutine(co_repeatPlayback);
                    }
                    co_repeatPlayback = StartCoroutine(RepeatPlaybackCoroutine());
                }
            }
            else
            {
                // Without repeat, the slider follows the flow unless it sits at maxValue while
                // paused, so the finished position survives late updates during a pause.
                if ((int)textInfo.slider.value != textInfo.slider.maxValue)
                {
                    textInfo.slider.value = order;
                }
                else if (controlState != UICommandState.ControlState.Pause)
                {
                    textInfo.slider.value = order;
                }

                checkRepeatPlayback = false;
            }

            // The full list scrolls along with playback only while playing.
            if (controlState == UICommandState.ControlState.Play)
            {
                if (GetProcessState() == UICommandState.ProcessState.Disassemble)
                {
                    textInfo.fullListScrollableList.OnUpdateScrollRect((int)textInfo.slider.value,
                                                                       disassembleUnits.Count);
                }
                else
                {
                    textInfo.fullListScrollableList.OnUpdateScrollRect((int)textInfo.slider.value,
                                                                       assembleUnits.Count);
                }
            }
        }

        Coroutine co_repeatPlayback = null;
        /// <summary>
        /// Waits one frame, which happens even at time scale 0 because yield null is not scaled. It
        /// then pauses, restarts the flow at the slider index without pushing names, clears the
        /// repeat guard, and returns to Play at the chosen speed.
        /// </summary>
        IEnumerator RepeatPlaybackCoroutine()
        {
            yield return null;

            SetControlState(UICommandState.ControlState.Pause);
            Time.timeScale = 0.0f;

            // Keeps slideOrder in step so the next slider seek compares against the replayed
            // index.
            textInfo.slideOrder = (int)textInfo.slider.value;

            
            UICommandState.ProcessState processState = GetProcessState();
            if (processState == UICommandState.ProcessState.Disassemble)
            {
                textInfo.slider.maxValue = disassembleUnits.Count;

                PlayFlow(processState, (int)textInfo.slider.value, false);
            }
            else
            {
                textInfo.slider.maxValue = assembleUnits.Count;

                PlayFlow(processState, (int)textInfo.slider.value, false);
            }

            checkRepeatPlayback = false;

            SetControlState(UICommandState.ControlState.Play);
            OnPlaybackSpeed();
        }

        /// <summary>
        /// Called when the flow ends. It moves the slider to the finished position (Count), starts
        /// its twinkle, and toggles Control, which pauses when it was playing.
        /// </summary>
        public void OnUpdateSliderCompleted()
        {
            if (textInfo.slider == null)
                return;

            if (GetProcessState() == UICommandState.ProcessState.Disassemble)
            {
                textInfo.slider.value = disassembleUnits.Count;
            }
            else
            {
                textInfo.slider.value = assembleUnits.Count;
            }

            textInfo.StartTwinkleSlider();

            OnClickControl();
        }

        public void OnClickExitYes()
        {
            // Exiting is left to an ExitApplication component on the same GameObject; without one,
            // only an error is logged.
            ExitApplication exitApplication = GetComponent<ExitApplication>();
            if (exitApplication == null)
            {
                Debug.LogError("Component 'ExitApplication' not found.");
                return;
            }

            exitApplication.Confirm();
        }

        public void OnClickExitCancel()
        {
            // Cleared first, so ProcessDetailPopup may re-enable the camera from the next frame.
            isExitPopup = false;

            PlayClickSound();

            if (exitPopupInfo == null)
                return;

            exitPopupInfo.SetActive(false);

            UICommandState.CommandState state = GetCommandState();
            foreach (UICommandState commandState in commandStates)
            {
                // Every button's visibility, Command included, follows the saved Command state,
                // and sprites are refreshed from the stored states.
                commandState.SetActive(state == UICommandState.CommandState.Expanded);
                commandState.SetSprite();
            }

            if (textInfo != null)
            {
                UICommandState.InformationState informationState = GetInformationState();
                textInfo.SetActive(informationState == UICommandState.InformationState.Show);
            }
            // The popup hidden by OnClickExit returns if it was open; otherwise camera input is
            // enabled again.
            if (detailPopupInfo != null && detailPopupInfo.ShowDetailPopup)
            {
                detailPopupInfo.SetActive(true);
            }
            else
            {
                if (cameraCommon != null)
                    orbitalCameraController.Interactable = true;
            }

            // Restores the Detail button's extra sprite that ProcessUnitDetail added before the
            // exit popup opened.
            if (detailAppendState == DetailAppendState.PopupReady)
            {
                commandStates[(int)UICommandState.UICommandType.Detail].ForceAppendSprite();
            }

            // The full list canvas is shown again only if its state is Show.
            textInfo.ShowFullListCanvas(textInfo.GetFullListState() == UITextInfo.FullListState.Show);
        }

        public void OnInterrupted(bool use, bool interrupted)
        {
        }

        /// <summary>
        /// Raised by flow nodes with detail images. It is ignored unless Detail is shown and
        /// playback is running; otherwise it pauses, fills the popup and locks the camera.
        /// </summary>
        public void OnUpdateDetailPopup(List<Sprite> sprites)
        {
            if (GetDetailState() == UICommandState.DetailState.Hide)
            {
                return;
            }

            if (GetControlState() != UICommandState.ControlState.Play)
            {
                return;
            }

            SetControlState(UICommandState.ControlState.Pause);
            SetSprite(UICommandState.UICommandType.Control);
            OnControl();

            detailPopupInfo.UpdateSprites(sprites);

            if (cameraCommon != null)
            {
                orbitalCameraController.Interactable = false;
            }
        }

        /// <summary>
        /// Always releases the pending popup state; if a popup is open, it removes its sprites and
        /// turns camera input back on.
        /// </summary>
        void CheckDetailPopup()
        {
            detailAppendState = DetailAppendState.Release;
            if (detailPopupInfo != null)
            {
                if (detailPopupInfo.ShowDetailPopup)
                {
                    detailPopupInfo.RemoveSprites();
                    if (cameraCommon != null)
                    {
                        orbitalCameraController.Interactable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while no popup is open.
        /// </summary>
        public void OnDetailScrollValueChanged(float value)
        {
            if (detailPopupInfo == null || detailPopupInfo.ShowDetailPopup == false)
                return;

            // 차이가 미비할 경우!?
            if (0.01f >= Mathf.Abs(value - detailPopupInfo.preScrollbarValue))
                return;
            
            detailPopupInfo.preScrollbarValue = value;
            detailPopupInfo.ContinuedImageActivated = false;
        }

        public void OnPointerDownScrollRect()
        {
            // Pressing on a scroll area locks the camera so the same drag does not rotate it;
            // OnEndDragScrollRect re-enables it.
            if (cameraCommon != null)
            {
                orbitalCameraController.Interactable = false;
            }
        }

        public void OnBeginDragScrollRect()
        {
            if (cameraCommon != null)
            {
                orbitalCameraController.Interactable = false;
            }
        }

        public void OnEndDragScrollRect()
        {
            if (cameraCommon != null)
            {
                orbitalCameraController.Interactable = true;
            }
        }

        /// <summary>
        /// Jumps to the full list entry at selectedOrder. It pauses, moves the slider, restarts the
        /// flow there with the unit name, and fades out the other units.
        /// </summary>
        public void OnClickFullListElement(int selectedOrder)
        {
            PlayClickSound();

            SetControlState(UICommandState.ControlState.Pause);
            SetSprite(UICommandState.UICommandType.Control);
            OnControl();

            textInfo.slider.value = selectedOrder;
            // Kept in step so a following slider touch at the same index plays no snap sound.
            textInfo.slideOrder = (int)textInfo.slider.value;

            UICommandState.ProcessState processState = GetProcessState();
            if (processState == UICommandState.ProcessState.Disassemble)
            {
                textInfo.slider.maxValue = disassembleUnits.Count;

                PlayFlow(processState,
                         (int)textInfo.slider.value,
                         true);

                SetTransparent(disassembleUnits);
            }
            else
            {
                textInfo.slider.maxValue = assembleUnits.Count;

                PlayFlow(processState,
                         (int)textInfo.slider.value,
                         true);

                // 완성된 조립품 보여주기
                UnitStart targetUnit = assembleUnits[selectedOrder] as UnitStart;
                if (targetUnit != null)
                {
                    // For Assemble, the selected unit's object is shown and its animation frame is
                    // set as well.
                    targetUnit.ShowObject(true);

                    targetUnit.SetAnimationFrame(true);
                }

                SetTransparent(assembleUnits);
            }

            // Runs last, so any popup made ready by the jump is released.
            CheckDetailPopup();
        }

        // Handler For 2D GUI
        public void OnClickFullList(EventHandler eventHandler)
        {
            // The EventHandler overloads let a 2D GUI event system call the same click logic; the
            // argument is ignored.
            OnClickFullList();
        }

        public void OnClickProcess(EventHandler eventHandler)
        {
            OnClickProcess();
        }

        public void OnClickControl(EventHandler eventHandler)
        {
            OnClickControl();
        }

        public void OnClickRepeatPlayback(EventHandler eventHandler)
        {
            OnClickRepeatPlayback();
        }

        public void OnClickPlaybackSpeed(EventHandler eventHandler)
        {
            OnClickPlaybackSpeed();
        }

        public void OnClickCommand(EventHandler eventHandler)
        {
            OnClickCommand();
        }

        public void OnClickSound(EventHandler eventHandler)
        {
            OnClickSound();
        }

        public void OnClickDetail(EventHandler eventHandler)
        {
            OnClickDetail();
        }

        public void OnClickInformation(EventHandler eventHandler)
        {
            OnClickInformation();
        }

        public void OnClickExit(EventHandler eventHandler)
        {
            OnClickExit();
        }

        public void OnDragSlider(EventHandler eventHandler)
        {
            // Slider overloads forward the event's pointData to the BaseEventData versions.
            OnDragSlider(eventHandler.pointData);
        }

        public void OnBeginDragSlider(EventHandler eventHandler)
        {
            OnBeginDragSlider(eventHandler.pointData);
        }

        public void OnEndDragSlider(EventHandler eventHandler)
        {
            OnEndDragSlider(eventHandler.pointData);
        }

        public void OnPointDownSlider(EventHandler eventHandler)
        {
            // Marks the slider as pressed before seeking, so ProcessDetailPopup keeps the camera
            // locked until pointer up.
            isSliderControl = true;
            OnPointDownSlider(eventHandler.pointData);
        }

        public void OnPointUpSlider(EventHandler eventHandler)
        {
            isSliderControl = false;
            OnPointUpSlider(eventHandler.pointData);
        }

        public void OnPointEnterSlider(EventHandler eventHandler)
        {
            OnPointEnterSlider(eventHandler.pointData);
        }

        public void OnPointExitSlider(EventHandler eventHandler)
        {
            OnPointExitSlider(eventHandler.pointData);
        }

        public void OnClickExitYes(EventHandler eventHandler)
        {
            OnClickExitYes();
        }

        public void OnClickExitCancel(EventHandler eventHandler)
        {
            OnClickExitCancel();
        }

        public void OnPointerDownScrollRect(EventHandler eventHandler)
        {
            OnPointerDownScrollRect();
        }

        public void OnBeginDragScrollRect(EventHandler eventHandler)
        {
            OnBeginDragScrollRect();
        }

        public void OnEndDragScrollRect(EventHandler eventHandler)
        {
            OnEndDragScrollRect();
        }

        public void OnChangeLobbyScene(EventHandler eventHandler)
        {
            // Loads the lobby scene by name; that scene must be in the build settings.
            SceneManager.LoadScene("ModularClientLobby");
        }
        // -- Functions of CommandState ---

        // --- Event Handler ---
        void OnUpdateProcessName(string processName)
        {
            if (textInfo == null || textInfo.processUI == null)
                return;

            // The process name from the flow is used as a LanguagePack key.
            textInfo.processUI.text = LanguagePack.Instance.GetText(processName);
        }

        public void OnUpdateUnitName(string unitName)
        {
            // Skipped during a repeat restart so the replayed unit does not rewrite the name or
            // sound the alarm.
            if (checkRepeatPlayback)
            {
                return;
            }

            if (textInfo == null || textInfo.unitnameUI == null)
                return;

            // The unit name is a LanguagePack key. A new name plays the alarm, which is silent
            // while paused or muted.
            textInfo.unitnameUI.text = LanguagePack.Instance.GetText(unitName);

            PlayAlarmSound();
        }

        public void OnRemoveUnitName()
        {
            if (textInfo == null || textInfo.unitnameUI == null)
                return;

            textInfo.unitnameUI.text = string.Empty;
        }

        public void OnUpdateActionName(string actionName)
        {
            if(checkRepeatPlayback)
            {
                return;
            }

            if (textInfo == null || textInfo.actionUI == null)
                return;

            // The action name is shown as it arrives, without localization, unlike
            // OnActionNameUpdateAsync.
            textInfo.actionUI.text = actionName;
        }

        public void OnRemoveActionName()
        {
            if (textInfo == null || textInfo.actionUI == null)
                return;

            textInfo.actionUI.text = string.Empty;
        }

        public void OnActionNameUpdateAsync(string actionName)
        {
            if (textInfo == null || textInfo.actionUI == null)
                return;

            // The async variant looks the name up in LanguagePack and is not blocked by the repeat
            // guard.
            textInfo.actionUI.text = LanguagePack.Instance.GetText(actionName);
        }
        // --- Event Handler ---

        void SetupUnitInfo()
        {
            if (dataHolder == null)
                return;

            List<Node> startNodes = dataHolder.FindActiveStartNode();
            if (startNodes == null)
                return;

            // 시작 FlowStart의 갯수는 하나만 존재
            foreach (Node node in startNodes)
            {
                // Each start node is cast to FlowStart, and its assemblyType chooses the list to
                // fill. A later start node of the same type clears and replaces the earlier one's
                // units.
                FlowStart flowStart = node as FlowStart;
                if (flowStart.assemblyType == UICommandState.ProcessState.Disassemble)
                {
                    disassembleUnits.Clear();
                    // FindUnitNodes appends the flow's units into the list passed by ref; the
                    // index order here is what the slider and full list use.
                    dataHolder.FindUnitNodes(node, ref disassembleUnits);
                }
                else
                {
                    assembleUnits.Clear();
                    dataHolder.FindUnitNodes(node, ref assembleUnits);
                }
            }
        }

        /// <summary>
        /// Result codes for the parameterless StartFlow.
        /// </summary>
        public enum ErrorStartFlowFunction
        {
            Success,
            Error_DataHolderIsNull,
            Error_ActiveStartNodesAbsent,
            Error_Unknown
        };

        /// <summary>
        /// Adds the named flow to the active set without clearing flows already running, unlike
        /// PlayFlow.
        /// </summary>
        public void StartFlow(string flowName)
        {
            if (dataHolder == null)
            {
                return;
            }

            DataHolder.Tree tree = dataHolder.FindStartFlow(flowName);
            if (tree == null)
            {
                return;
            }

            dataHolder.AddActiveFlow(tree);
        }

        public ErrorStartFlowFunction StartFlow()
        {
            if (dataHolder == null)
            {
                return ErrorStartFlowFunction.Error_DataHolderIsNull;
            }

            // Starts the first start node whose assemblyType matches the current process and whose
            // tree is found. Error_Unknown means no such start node exists.
            List<Node> startNodes = dataHolder.FindActiveStartNode();
            if (startNodes == null)
            {
                return ErrorStartFlowFunction.Error_ActiveStartNodesAbsent;
            }

            UICommandState.ProcessState processState = GetProcessState();

            foreach (Node node in startNodes)
            {
                FlowStart flowStart = node as FlowStart;
                if (flowStart.assemblyType == processState)
                {
                    DataHolder.Tree flowTree = dataHolder.FindStartFlow(flowStart.flowName);
                    if (flowTree != null)
                    {
                        dataHolder.AddActiveFlow(flowTree);
                        return ErrorStartFlowFunction.Success;
                    }
                }
            }

            return ErrorStartFlowFunction.Error_Unknown;
        }

        /// <summary>
        /// Restarts the current process's flow at the unit index order. Index 0 runs the whole tree
        /// from the top. A valid nonzero index fast-forwards to that unit and activates its
        /// subtree. An index at or past Count fast-forwards through every unit.
        /// </summary>
        public void PlayFlow(UICommandState.ProcessState processState,
                             int order,
                             bool updateUnitName = false)
        {
            if (dataHolder == null)
            {
                return;
            }

            // 현재 돌아가는 작업 중지
            dataHolder.ClearActiveTrees();

            // Start nodes are looked up again after the active trees are cleared.
            List<Node> startNodes = dataHolder.FindActiveStartNode();
            if (startNodes == null)
                return;

            DataHolder.Tree newTree = null;
            // The first start node matching the process that has a tree is used; if none has one,
            // the method returns with no flow active.
            foreach (Node node in startNodes)
            {
                FlowStart flowStart = node as FlowStart;
                if (flowStart.assemblyType == processState)
                {
                    DataHolder.Tree tree = dataHolder.FindStartFlow(flowStart.flowName);
                    if (tree != null)
                    {
                        newTree = tree;
                        break;
                    }
                }
            }

            if (newTree == null)
            {
                return;
            }

            // Resets the chosen tree before any fast-forward, so each seek starts from a clean
            // state.
            dataHolder.ResetFlow(newTree.nodeID);
            if (order == 0)
            {
                dataHolder.AddActiveFlow(newTree);
            }
            else
            {
                Node unitNode = null;
                if (processState == UICommandState.ProcessState.Disassemble)
                {
                    if (order < disassembleUnits.Count)
                    {
                        unitNode = disassembleUnits[order];
                    }
                }
                else
                {
                    if (order < assembleUnits.Count)
                    {
                        unitNode = assembleUnits[order];
                    }
                }

                if (unitNode != null)
                {
                    // FastUpdate takes the tree up to the selected unit's uid. That unit's own
                    // tree is then made active, so play continues from the middle. Example: order
                    // 3 of 5 starts at unit 3.
                    dataHolder.FastUpdate(newTree, unitNode.uid);

                    // 중간 단계의 유닛을 동작 목록에 추가
                    DataHolder.Tree processTree = dataHolder.GetTreeByID(unitNode.uid);
                    dataHolder.AddActiveFlow(processTree);
                }
                else
                {
                    // 전체 유닛에 대한 수행
                    dataHolder.FastUpdate(newTree, -1);
                }
            }
            
            // With updateUnitName, the unit at order is processed once and re-initialized, which
            // may raise its name events; an index at or past Count skips this step.
            if (updateUnitName)
            {
                if (processState == UICommandState.ProcessState.Disassemble)
                {
                    if (order < disassembleUnits.Count)
                    {
                        Node node = disassembleUnits[order];
                        node.Process();

                        node.Reinit();
                    }
                }
                else
                {
                    if (order < assembleUnits.Count)
                    {
                        Node node = assembleUnits[order];
                        node.Process();

                        node.Reinit();
                    }
                }
            }
        }

        /// <summary>
        /// Processes and re-initializes the unit at order without touching any flow;
        /// InterruptSlider uses it to show a unit's text while the flow starts one unit later.
        /// </summary>
        public void UpdateTextInfo(UICommandState.ProcessState processState, int order)
        {
            if (processState == UICommandState.ProcessState.Disassemble)
            {
                if (order < disassembleUnits.Count)
                {
                    Node node = disassembleUnits[order];
                    node.Process();

                    node.Reinit();
                }
            }
            else
            {
                if (order < assembleUnits.Count)
                {
                    Node node = assembleUnits[order];
                    node.Process();

                    node.Reinit();
                }
            }
        }

        // -- Global Variables Function --
        public UICommandState.ProcessState GetProcessState()
        {
            // States are stored as int on each button; these helpers cast them to the matching
            // enum type, so each enum must match the button at that index.
            return (UICommandState.ProcessState)commandStates[(int)UICommandState.UICommandType.Process].currentState;
        }
        public void SetProcessState(UICommandState.ProcessState state)
        {
            commandStates[(int)UICommandState.UICommandType.Process].currentState = (int)state;
        }

        public UICommandState.ControlState GetControlState()
        {
            return (UICommandState.ControlState)commandStates[(int)UICommandState.UICommandType.Control].currentState;
        }
        public void SetControlState(UICommandState.ControlState state)
        {
            commandStates[(int)UICommandState.UICommandType.Control].currentState = (int)state;
        }

        public UICommandState.RepeatPlaybackState GetRepeatPlaybackState()
        {
            return (UICommandState.RepeatPlaybackState)commandStates[(int)UICommandState.UICommandType.Repeat].currentState;
        }
        public void SetRepeatPlaybackState(UICommandState.RepeatPlaybackState state)
        {
            commandStates[(int)UICommandState.UICommandType.Repeat].currentState = (int)state;
        }

        public UICommandState.PlaybackSpeedState GetPlaybackSpeedState()
        {
            return (UICommandState.PlaybackSpeedState)commandStates[(int)UICommandState.UICommandType.PlaybackSpeed].currentState;
        }
        public void SetPlaybackSpeedState(UICommandState.PlaybackSpeedState state)
        {
            commandStates[(int)UICommandState.UICommandType.PlaybackSpeed].currentState = (int)state;
        }

        public UICommandState.CommandState GetCommandState()
        {
            return (UICommandState.CommandState)commandStates[(int)UICommandState.UICommandType.Command].currentState;
        }
        public void SetCommandState(UICommandState.CommandState state)
        {
            commandStates[(int)UICommandState.UICommandType.Command].currentState = (int)state;
        }

        public UICommandState.SoundState GetSoundState()
        {
            return (UICommandState.SoundState)commandStates[(int)UICommandState.UICommandType.Sound].currentState;
        }
        public void SetSoundState(UICommandState.SoundState state)
        {
            commandStates[(int)UICommandState.UICommandType.Sound].currentState = (int)state;
        }

        public UICommandState.DetailState GetDetailState()
        {
            return (UICommandState.DetailState)commandStates[(int)UICommandState.UICommandType.Detail].currentState;
        }
        public void SetDetailState(UICommandState.DetailState state)
        {
            commandStates[(int)UICommandState.UICommandType.Detail].currentState = (int)state;
        }

        public UICommandState.InformationState GetInformationState()
        {
            return (UICommandState.InformationState)commandStates[(int)UICommandState.UICommandType.Information].currentState;
        }
        public void SetInformationState(UICommandState.InformationState state)
        {
            commandStates[(int)UICommandState.UICommandType.Information].currentState = (int)state;
        }

        /// <summary>
        /// Refreshes the sprite of the button at the index given by commandType from that button's
        /// current state.
        /// </summary>
        public void SetSprite(UICommandState.UICommandType commandType)
        {
            commandStates[(int)commandType].SetSprite();
        }
        // -- Global Variables Function --
    }
}
