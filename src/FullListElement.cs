/*
 * One entry of a selectable text list. Initialize stores its index, label and two callbacks. A
 * click highlights this entry, un-highlights the previous one through a static shared by all
 * entries, and reports the index. Pointer down turns off the orbital camera's input and calls the
 * stop-scrolling callback; the click turns camera input back on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
public class FullListElement : MonoBehaviour
{
	public Text textComponent = null;
	public Image image = null;
	private Color defaultColor;
	private Color defaultTextColor;

	public System.Action<int> onElementClicked;
	public System.Action onStopScrolling;

	/// <summary>
	/// Static, so at most one entry across all instances is highlighted at a time.
	/// </summary>
	private static FullListElement selectedElement = null;
	private bool isSelected = false;
	private int order = 0;
	private string unitName = "";

	void Awake()
	{
		// The colors captured here are what a deselected entry returns to. image and textComponent
		// must be assigned before Awake, or it throws.
		this.defaultColor = this.image.color;
		this.defaultTextColor = this.textComponent.color;
		this.isSelected = false;
	}

	public void Initialize(int order, string unitName, System.Action onStopScrolling, System.Action<int> onElementClicked)
	{
		this.order = order;
		this.unitName = unitName;
		this.onStopScrolling = onStopScrolling;
		this.onElementClicked = onElementClicked;
		this.textComponent.text = unitName;
		// Each Initialize drops the shared selection, so the next Selected call has no previous
		// entry to restore.
		FullListElement.selectedElement = null;
		this.isSelected = false;
	}

	private void OnClick()
	{
		if (this.image == null)
			return;
		this.Selected();
		if (this.onElementClicked != null)
		{
			this.onElementClicked(this.order);
		}
	}

	public void Selected()
	{
		// The previous entry's bold style and colors are undone before this entry takes the
		// highlight.
		if (FullListElement.selectedElement != null)
		{
			FullListElement.selectedElement.image.color = FullListElement.selectedElement.defaultColor;
			FullListElement.selectedElement.textComponent.color = FullListElement.selectedElement.defaultTextColor;
			FullListElement.selectedElement.textComponent.fontStyle = FontStyle.Normal;
			FullListElement.selectedElement.isSelected = false;
			FullListElement.selectedElement = null;
		}

		this.image.color = new Color(0.184f, 0.729f, 0.984f, 1);
		this.textComponent.color = new Color(0.121f, 0.1176f, 0.18f, 1);
		this.textComponent.fontStyle = FontStyle.Bold;
		this.isSelected = true;

		FullListElement.selectedElement = this;
	}

	private void OnDown()
	{
		// Looks up a CameraCommon in the scene on every press; when none exists, only the callback
		// runs.
		var cameraCommon = FindObjectOfType<CameraCommon>();
		if (cameraCommon != null)
		{
			cameraCommon.GetComponent<OrbitalCameraController>().Interactable = false;
		}
		if (this.onStopScrolling != null)
		{
			this.onStopScrolling();
		}
	}

	private void InteractableEnable()
	{
		var cameraCommon = FindObjectOfType<CameraCommon>();
		if (cameraCommon != null)
		{
			cameraCommon.GetComponent<OrbitalCameraController>().Interactable = true;
		}
	}

	public void OnPointerDown(EventHandler eventHandler)
	{
		this.OnDown();
	}

	public void OnPointerClick(EventHandler eventHandler)
	{
		this.OnClick();
		this.InteractableEnable();
	}
}
}
