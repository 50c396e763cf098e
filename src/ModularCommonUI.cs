/*
 * Drives the shared viewer interface: title labels, a progress bar, an option panel whose toggles
 * persist in PlayerPrefs, a popup of detail images and a list of unit slots for the current
 * assemble or disassemble mode. Start does nothing unless a CameraCommon exists. When one does, it
 * resets panels and state, wires and loads the options, then loads the DataHolder graph and
 * collects unit nodes per start flow to position the progress bar. Opening the option or detail
 * panel locks the orbital camera and hides the pause and option buttons, and closing the panel
 * restores both. Because of ExecuteInEditMode, Awake and Start also run in the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

namespace telnotia
{
    [ExecuteInEditMode]
    public class ModularCommonUI : MonoBehaviour
    {
        private static ModularCommonUI instance;
        public static ModularCommonUI Instance
        {
            get
            {
                return instance;
            }
        }

        private CameraCommon cameraCommon;

        /// <summary>
        /// Indexed by the CommonUI enum (Default 0, Option 1, Detail 2), so it needs at least three
        /// entries in that order.
        /// </summary>
        public GameObject[] commonUI;

        public Button pauseButton;
        public Button optionButton;

        [Header("Default UserInterface")]
        public GameObject titleObject;

        public Text assembleLabel;
        public Text partLabel;
        public Text actionLabel;

        public Slider progressbar;

        public enum PlayState
        {
            Pause,
            Play
        }
        /// <summary>
        /// Set to Pause by Initialized and flipped only by OnClickPlayButton.
        /// </summary>
        private PlayState playState;

        public enum AssembleState
        {
            Disassemble,
            Assemble
        }
        private AssembleState assembleState;

        public Text playButtonText;

        [Header("Detail UserInterface")]
        public GameObject detailContent;
        public GameObject detailSlotPrefab;

        /// <summary>
        /// Unit nodes of the assemble and disassemble flows, filled by SetupSliderInfo. A node's
        /// position in its list sets the progress bar.
        /// </summary>
        public List<Node> assemSliderUnits = new List<Node>();
        public List<Node> disassemSliderUnits = new List<Node>();
        public List<Sprite> detailSprites = new List<Sprite>();

        [Header("Option UserInterface")]
        public Text assembleToggle;

        /// <summary>
        /// Defaults in Option enum order, used when PlayerPrefs has no value: part names and
        /// section repeat start off, while help, sound and the detail popup start on.
        /// </summary>
        private int[] optInitialValues = { 0, 0, 1, 1, 1 };

        public enum Option
        {
            ShowPartname,
            RepeatSection,
            ShowHelp,
            SoundOn,
            ShowDetailPopup
        }

        /// <summary>
        /// Must follow the Option enum order, because the option properties and the save and load
        /// code all index it by that enum.
        /// </summary>
        public Toggle[] optToggles;

        public GameObject listContents;
        public GameObject slotPrefab;
        /// <summary>
        /// OnClickSlot uses these colors for slots after, at and before the clicked one.
        /// </summary>
        public Color slotNormal;
        public Color slotSelected;
        public Color slotPassed;

        [HideInInspector]
        public List<SlotItem> assemUnitSlotItems = new List<SlotItem>();

        [HideInInspector]
        public List<SlotItem> disassemUnitSlotItems = new List<SlotItem>();

        [Serializable]
        public struct SlotItem
        {
            public Sprite sprite;
            public string desc;
        }

        /// <summary>
        /// Found in LoadVisualScriptSystem. If no DataHolder exists it stays null, and every flow
        /// method then does nothing.
        /// </summary>
        private DataHolder dataHolder;

        private void Awake()
        {
            // Only the first instance to wake is kept; later instances leave it unchanged.
            if (instance == null)
            {
                instance = this;
            }
        }

        public enum CommonUI
        {
            Default,
            Option,
            Detail
        }

        private void Start()
        {
            // Without a camera, everything below is skipped, including option loading and the
            // DataHolder setup.
            cameraCommon = FindObjectOfType<CameraCommon>();
            if (cameraCommon == null)
            {
                return;
            }

            Initialized();

            InitializeOption();

            LoadVisualScriptSystem();
        }

        public void Initialized()
        {
            TitleStringEmpty();

            if (titleObject != null)
            {
                titleObject.SetActive(false);
            }

            if (progressbar != null)
            {
                progressbar.gameObject.SetActive(false);
            }

            playState = PlayState.Pause;

            // Goes through the property, which rebuilds the slot list only when the state changes.
            // Because the field starts at Disassemble, the first call builds nothing, while a
            // later call made from Assemble rebuilds the disassemble slots.
            AssembleStatePublic = AssembleState.Disassemble;

            commonUI[(int)CommonUI.Option].SetActive(false);
            commonUI[(int)CommonUI.Detail].SetActive(false);

            pauseButton.gameObject.SetActive(false);
            optionButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the pause and option buttons and the progress bar when use is false or interrupted
        /// is true. Other combinations change nothing, and nothing here hides them.
        /// </summary>
        public void OnInterrupted(bool use, bool interrupted)
        {
            if (use == false || interrupted == true)
            {
                if (pauseButton != null)
                {
                    pauseButton.gameObject.SetActive(true);
                }

                if (optionButton != null)
                {
                    optionButton.gameObject.SetActive(true);
                }

                if (progressbar != null)
                {
                    progressbar.gameObject.SetActive(true);
                }
            }
        }

        public string AssembleName
        {
            get
            {
                return assembleLabel.text;
            }
            set
            {
                assembleLabel.text = value;
            }
        }

        public string PartName
        {
            get
            {
                return partLabel.text;
            }
            set
            {
                partLabel.text = value;
            }
        }

        public string ActionName
        {
            get
            {
                return actionLabel.text;
            }
            set
            {
                actionLabel.text = value;
            }
        }

        /// <summary>
        /// Reads and writes the slider directly; UpdateSliderUnits also writes the same value.
        /// </summary>
        public float ProgressRate
        {
            get
            {
                return progressbar.value;
            }
            set
            {
                progressbar.value = value;
            }
        }

        private void ActivateOrbitalCamera(bool active)
        {
            if (cameraCommon == null)
            {
                return;
            }

            // Looks for the controller on the same GameObject as CameraCommon; without one the
            // call does nothing.
            OrbitalCameraController orbital = cameraCommon.GetComponent<OrbitalCameraController>();
            if (orbital == null)
            {
                return;
            }

            orbital.Interactable = active;
        }

        private void ActivateDefaultButtons(bool active)
        {
            if (pauseButton != null)
            {
                pauseButton.gameObject.SetActive(active);
            }

            if (optionButton != null)
            {
                optionButton.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// The option and detail panels follow the same steps: show the panel, lock the camera,
        /// hide the buttons, then pause. Their closing methods reverse each step.
        /// </summary>
        public void OnOptionClicked()
        {
            commonUI[(int)CommonUI.Option].SetActive(true);
            ActivateOrbitalCamera(false);
            ActivateDefaultButtons(false);

            OnPause();
        }

        public void OnOptionClosed()
        {
            commonUI[(int)CommonUI.Option].SetActive(false);
            ActivateOrbitalCamera(true);
            ActivateDefaultButtons(true);

            OnResume();
        }

        public void TitleStringEmpty()
        {
            assembleLabel.text = string.Empty;
            partLabel.text = string.Empty;
            actionLabel.text = string.Empty;
        }

        public void ActivateTitles(bool active)
        {
            if (titleObject != null)
            {
                // Clearing the text on hide keeps stale names from showing when the titles come
                // back.
                if (active == false)
                {
                    TitleStringEmpty();
                }

                titleObject.SetActive(active);
            }
        }

        public bool IsTitlesActive()
        {
            // activeSelf reflects only this object's own flag, not whether a parent is hidden.
            return titleObject.activeSelf;
        }

        public void ActivateProgressbar(bool active)
        {
            if (progressbar != null)
            {
                progressbar.gameObject.SetActive(active);
            }
        }

        public bool IsProgressbarActive()
        {
            return progressbar.gameObject.activeSelf;
        }

        public void OnClickPlayButton()
        {
            // Play and pause clicks are ignored while the option panel is open.
            if (commonUI[(int)CommonUI.Option].activeSelf == true)
            {
                return;
            }

            // The label names the action the next click performs, so switching to Play makes it
            // read Pause.
            if (playState == PlayState.Pause)
            {
                playState = PlayState.Play;
                playButtonText.text = "Pause";
            }
            else if (playState == PlayState.Play)
            {
                playState = PlayState.Pause;
                playButtonText.text = "Play";
            }
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        private void InitializeDetail()
        {
            if (detailContent == null)
            {
                Debug.Log("ModularCommonUI.InitializeDetail> detailContent not assinged.");
                return;
            }

            // Destroyed immediately, so the old slots are gone before new ones are added under the
            // same parent.
            ImageSlotHandler[] slots = detailContent.GetComponentsInChildren<ImageSlotHandler>();
            foreach (ImageSlotHandler slot in slots)
            {
                DestroyImmediate(slot.gameObject);
            }

            foreach (Sprite detailSprite in detailSprites)
            {
                GameObject go = Instantiate<GameObject>(detailSlotPrefab);
                go.transform.SetParent(detailContent.transform);
                // SetParent keeps the world transform by default, which can leave an altered local
                // scale under a scaled canvas. Resetting the scale restores the prefab's size.
                go.transform.localScale = Vector3.one;

                go.GetComponent<Image>().sprite = detailSprite;
            }
        }

        public void UpdateDetailSlots()
        {
            ImageSlotHandler[] slots = detailContent.GetComponentsInChildren<ImageSlotHandler>();
            foreach (ImageSlotHandler slot in slots)
            {
                var newSize = slot.GetComponent<RectTransform>().sizeDelta;
                // A zero width, as before layout has run, is skipped so the division below never
                // divides by zero.
                if (newSize.x != 0)
                {
                    Vector2 original = slot.GetComponent<Image>().sprite.rect.size;
                    // Keeps the sprite's aspect at the slot's current width: a 400×300 sprite in a
                    // 200-wide slot gets a preferred height of 150.
                    slot.GetComponent<LayoutElement>().preferredHeight = original.y * newSize.x / original.x;
                }
            }
        }

        public void ActivateDetailPopup()
        {
            commonUI[(int)CommonUI.Detail].SetActive(true);
            ActivateOrbitalCamera(false);
            ActivateDefaultButtons(false);

            OnPause();
        }

        public void DeactivateDetailPopup()
        {
            commonUI[(int)CommonUI.Detail].SetActive(false);
            ActivateOrbitalCamera(true);
            ActivateDefaultButtons(true);

            OnResume();
        }

        public void SetDetailSlots(List<Sprite> sprites)
        {
            if (detailSprites == null)
            {
                return;
            }

            detailSprites.Clear();

            // From here on the caller's list object is held, so a later ClearDetailSlots empties
            // that same list.
            detailSprites = sprites;

            InitializeDetail();
        }

        public void ClearDetailSlots()
        {
            if (detailSprites == null)
            {
                return;
            }

            detailSprites.Clear();

            InitializeDetail();
        }

        public void OnDetailPopupClosed()
        {
            // The slots are cleared before the panel hides, so the next popup starts empty.
            ClearDetailSlots();

            DeactivateDetailPopup();
        }

        public AssembleState AssembleStatePublic
        {
            get
            {
                return assembleState;
            }

            set
            {
                if (value != assembleState)
                {
                    // UpdateUnitSlots receives the new value while the field still holds the old
                    // one. Setting the same state again does not rebuild.
                    UpdateUnitSlots(value);
                }

                assembleState = value;
            }
        }

        /// <summary>
        /// Each option property reads or writes its toggle directly. Setting a different value
        /// fires onValueChanged, and the listener added in InitializeOption saves it.
        /// </summary>
        public bool ShowPartname
        {
            get
            {
                return optToggles[(int)Option.ShowPartname].isOn;
            }

            set
            {
                optToggles[(int)Option.ShowPartname].isOn = value;
            }
        }

        public bool RepeatSection
        {
            get
            {
                return optToggles[(int)Option.RepeatSection].isOn;
            }

            set
            {
                optToggles[(int)Option.RepeatSection].isOn = value;
            }
        }

        public bool ShowHelp
        {
            get
            {
                return optToggles[(int)Option.ShowHelp].isOn;
            }

            set
            {
                optToggles[(int)Option.ShowHelp].isOn = value;
            }
        }

        public bool SoundOn
        {
            get
            {
                return optToggles[(int)Option.SoundOn].isOn;
            }

            set
            {
                optToggles[(int)Option.SoundOn].isOn = value;
            }
        }

        public bool ShowDetailPopup
        {
            get
            {
                return optToggles[(int)Option.ShowDetailPopup].isOn;
            }

            set
            {
                optToggles[(int)Option.ShowDetailPopup].isOn = value;
            }
        }

        public void UpdateUnitSlots(AssembleState state)
        {
            if (listContents == null)
            {
                Debug.Log("ModularCommonUI.InitializeUnitSlots> listContents not assigned.");
                return;
            }

            // Destroyed immediately, so OnClickSlot, which finds slots by component, sees only the
            // rebuilt ones.
            SlotItemHandler[] slots = listContents.GetComponentsInChildren<SlotItemHandler>();
            foreach (SlotItemHandler slot in slots)
            {
                DestroyImmediate(slot.gameObject);
            }

            List<SlotItem> nameItems = null;
            if (state == AssembleState.Disassemble)
            {
                nameItems = new List<SlotItem>(disassemUnitSlotItems);
            }
            else
            {
                nameItems = new List<SlotItem>(assemUnitSlotItems);
            }

            foreach (SlotItem item in nameItems)
            {
                GameObject go = Instantiate<GameObject>(slotPrefab);
                go.transform.SetParent(listContents.transform);
                go.transform.localScale = Vector3.one;

                SlotItemHandler slot = go.GetComponent<SlotItemHandler>();
                // When an item has no sprite, the prefab's own image stays.
                if (item.sprite != null)
                {
                    slot.image.sprite = item.sprite;
                }
                slot.description.text = item.desc;
                slot.onClick = OnClickSlot;
            }
        }

        private void OnClickSlot(SlotItemHandler handler)
        {
            // Walks the slots in hierarchy order, and found flips at the clicked one. With four
            // slots and the third clicked, the colors come out passed, passed, selected, normal.
            bool found = false;
            SlotItemHandler[] slots = listContents.GetComponentsInChildren<SlotItemHandler>();
            foreach (SlotItemHandler slot in slots)
            {
                if (slot == handler)
                {
                    slot.OnColorChanged(slotSelected);
                    slot.OnFontChanged(true);
                    found = true;
                }
                else
                {
                    slot.OnFontChanged(false);
                    slot.OnColorChanged(found ? slotNormal : slotPassed);
                }
            }
        }

        private void InitializeOption()
        {
            // The listeners are added before LoadOption, so loading a value that differs from a
            // toggle's current state also writes it back to PlayerPrefs.
            optToggles[(int)Option.ShowPartname].onValueChanged.AddListener((bool on) => OnPartnameValueChanged());
            optToggles[(int)Option.RepeatSection].onValueChanged.AddListener((bool on) => OnRepeatSectionValueChanged());
            optToggles[(int)Option.ShowHelp].onValueChanged.AddListener((bool on) => OnHelpValueChanged());
            optToggles[(int)Option.SoundOn].onValueChanged.AddListener((bool on) => OnSoundOnValueChanged());
            optToggles[(int)Option.ShowDetailPopup].onValueChanged.AddListener((bool on) => OnDetailPopupValueChanged());

            LoadOption();
        }

        private void SaveOption(Option opt)
        {
            // Stored under the enum name, such as SoundOn, as 1 for on and 0 for off.
            PlayerPrefs.SetInt(opt.ToString(), optToggles[(int)opt].isOn ? 1 : 0);
        }

        private void LoadOption()
        {
            Array values = Enum.GetValues(typeof(Option));
            foreach (Option opt in values)
            {
                string name = Enum.GetName(typeof(Option), opt);
                // A missing key falls back to optInitialValues, and any stored value other than 1
                // reads as off.
                optToggles[(int)opt].isOn = PlayerPrefs.GetInt(name, optInitialValues[(int)opt]) == 1;
            }
        }

        public void OnClickAssembleToggle()
        {
            // The property setter rebuilds the slot list for the new mode, then both labels are
            // set to that mode's name.
            if (AssembleStatePublic == AssembleState.Disassemble)
            {
                AssembleStatePublic = AssembleState.Assemble;
                assembleToggle.text = "Assemble";
                assembleLabel.text = "Assemble";
            }
            else if (AssembleStatePublic == AssembleState.Assemble)
            {
                AssembleStatePublic = AssembleState.Disassemble;
                assembleToggle.text = "Disassemble";
                assembleLabel.text = "Disassemble";
            }
        }

        public void OnPartnameValueChanged()
        {
            SaveOption(Option.ShowPartname);
        }

        public void OnRepeatSectionValueChanged()
        {
            SaveOption(Option.RepeatSection);
        }

        public void OnHelpValueChanged()
        {
            SaveOption(Option.ShowHelp);
        }

        public void OnSoundOnValueChanged()
        {
            SaveOption(Option.SoundOn);
        }

        public void OnDetailPopupValueChanged()
        {
            SaveOption(Option.ShowDetailPopup);
        }

        private void LoadVisualScriptSystem()
        {
            dataHolder = FindObjectOfType<DataHolder>();
            if (dataHolder == null)
            {
                Debug.Log("ModularCommonUI.Start> dataHolder not assigned");
                return;
            }

            dataHolder.Load(false);

            SetupOptionInfo();

            SetupSliderInfo();
        }

        private void SetupOptionInfo()
        {
            if (dataHolder == null)
            {
                return;
            }

            List<Node> nodes = dataHolder.FindActiveStartNode();
            if (nodes == null)
            {
                return;
            }

            // Each active start node is treated as a FlowStart; the as cast yields null for any
            // other type.
            foreach (Node node in nodes)
            {
                (node as FlowStart).SetOptionInfo();
            }
        }

        private void SetupSliderInfo()
        {
            if (dataHolder == null)
            {
                return;
            }

            List<Node> nodes = dataHolder.FindActiveStartNode();
            if (nodes == null)
            {
                return;
            }

            foreach (Node node in nodes)
            {
                // Any type other than Disassemble fills the assemble list. Each start node clears
                // its list before filling it, so with several start nodes of one type the last one
                // processed wins.
                if ((node as FlowStart).assemblyType == UICommandState.ProcessState.Disassemble)
                {
                    disassemSliderUnits.Clear();
                    dataHolder.FindUnitNodes(node, ref disassemSliderUnits);
                }
                else
                {
                    assemSliderUnits.Clear();
                    dataHolder.FindUnitNodes(node, ref assemSliderUnits);
                }
            }

            DebugSliderUnits();

            // Slider 초기 상태 설정
            UpdateSliderUnits(-1);
        }

        public void UpdateSliderUnits(int nodeID)
        {
            Debug.Log("ModularCommonUI.UpdateSliderUnits> nodeID = " + nodeID);

            if (progressbar == null)
            {
                return;
            }

            progressbar.gameObject.SetActive(true);

            // -1 is the reset value used during setup: the bar is shown and set to 0.
            if (nodeID == -1)
            {
                progressbar.value = 0.0f;
                return;
            }

            int i = 0;

            // Progress is the node's index divided by the count of the current mode's list: with 5
            // units, the third gives 2/5 = 0.4. The first unit gives 0 and the last gives 4/5, so
            // this path never reaches 1. An ID that is not in the list leaves the value unchanged.
            if (Instance.AssembleStatePublic == AssembleState.Disassemble)
            {
                int total = disassemSliderUnits.Count;
                foreach (Node node in disassemSliderUnits)
                {
                    if (node.uid == nodeID)
                    {
                        progressbar.value = (float)i / total;
                        Debug.Log("progressbar.value = " + progressbar.value);
                        return;
                    }

                    i++;
                }
            }
            else
            {
                int total = assemSliderUnits.Count;
                foreach (Node node in assemSliderUnits)
                {
                    if (node.uid == nodeID)
                    {
                        progressbar.value = (float)i / total;
                        Debug.Log("progressbar.value = " + progressbar.value);
                        return;
                    }

                    i++;
                }
            }
        }

        private void DebugSliderUnits()
        {
        }

        /// <summary>
        /// These flow methods forward to the DataHolder found at Start and do nothing when there
        /// was none.
        /// </summary>
        public void ResetActiveTrees()
        {
            if (dataHolder == null)
            {
                return;
            }

            dataHolder.ResetActiveTrees();
        }

        public void ClearActiveTrees()
        {
            if (dataHolder == null)
            {
                return;
            }

            dataHolder.ClearActiveTrees();
        }

        public void StartFlow(string flowName)
        {
            if (dataHolder == null)
            {
                return;
            }

            // An unknown flow name does nothing; a found flow is handed to DataHolder as an active
            // flow.
            DataHolder.Tree foundFlow = dataHolder.FindStartFlow(flowName);
            if (foundFlow == null)
            {
                return;
            }

            dataHolder.AddActiveFlow(foundFlow);
        }

        public void ResetFlow(string flowName)
        {
            if (dataHolder == null)
            {
                return;
            }

            DataHolder.Tree foundFlow = dataHolder.FindStartFlow(flowName);
            if (foundFlow == null)
            {
                return;
            }

            // The reset is keyed by the found tree's nodeID rather than by its name.
            dataHolder.ResetFlow(foundFlow.nodeID);
        }
    }
}
