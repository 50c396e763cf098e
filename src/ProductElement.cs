/*
 * One selectable entry in a product list: it shows its name and, when chosen, becomes the single
 * highlighted entry. On selection it puts its texture into a shared detail Image and calls
 * TCPAPI.Instance.Send_MENU_SELECT_DATA with its name. Initialize stores the data and selects the
 * first element without the click sound. OnClick and the EventHandler overload both route to
 * Selected, which restores the colors of the previously selected entry held in the static
 * selectedElement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class ProductElement : MonoBehaviour
    {
        private string productName;
        private Texture2D texture;
        private Image detail;

        public static ProductElement selectedElement;

        public string ProductName
        {
            get
            {
                return productName;
            }
        }

        public Text textComponent;

        Color defaultColor;
        Color textDefaultColor;

        /// <summary>
        /// False only between Initialize of the first element and its first Selected call, so that
        /// automatic selection plays no click; every later Selected call plays it.
        /// </summary>
        bool firstPassedSelectSound;

        string bundlesUrl;
        string bundlesSubFolder;

        public string BundlesUrl
        {
            get { return bundlesUrl; }
        }

        public string BundlesSubFolder
        {
            get { return bundlesSubFolder; }
        }

        public void Initialize(string name, Texture2D texture, Image detail, bool isFirstElement, string bundlesUrl, string bundlesSubFolder)
        {
            this.texture = texture;
            this.detail = detail;
            this.bundlesUrl = bundlesUrl;
            this.bundlesSubFolder = bundlesSubFolder;

            this.productName = name;
            textComponent.text = name;

            firstPassedSelectSound = true;

            if (isFirstElement == true)
            {
                firstPassedSelectSound = false;
                Selected();
            }
        }

        private void Awake()
        {
            defaultColor = GetComponent<Image>().color;
            textDefaultColor = textComponent.color;
        }

        public void OnClick()
        {
            Selected();
        }

        public void Selected()
        {
            if (firstPassedSelectSound)
                SoundManager.Instance.Play("click");

            firstPassedSelectSound = true;

            if (selectedElement != null)
            {
                selectedElement.GetComponent<Image>().color = defaultColor;
                selectedElement.textComponent.color = textDefaultColor;
            }

            GetComponent<Image>().color = new Color(0.184f, 0.729f, 0.984f, 1f);
            textComponent.color = new Color(0.121f, 0.1176f, 0.18f, 1f);

            selectedElement = this;

            // A new Sprite covering the whole texture, with a centered pivot and 100 pixels per
            // unit, is created on each selection.
            detail.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);

            TCPAPI.Instance.Send_MENU_SELECT_DATA(productName);
        }

        public void OnClick(EventHandler eventHandler)
        {
            OnClick();
        }
    }
}
