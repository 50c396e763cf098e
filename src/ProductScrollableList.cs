/*
 * Adds one product row per Initialize call by instantiating layoutElement under the vertical
 * layout group and resetting its local rotation, scale and z. It then passes the row's data and
 * the shared detail Image to the row's ProductElement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class ProductScrollableList : MonoBehaviour
    {
        public GameObject layoutElement;

        public VerticalLayoutGroup verticalLayoutGroup;

        public Image productDetailImage;

        public void Initialize(string desc, Texture2D texture, string remoteBundleUrl, string remoteBundleSubfolder, bool first)
        {
            GameObject go = Instantiate(layoutElement);
            go.transform.SetParent(verticalLayoutGroup.transform);
            ResetTransform.Reset_Content(go.transform);

            ProductElement element = go.GetComponent<ProductElement>();

            if (element == null)
            {
                return; //예외 처리
            }

            element.Initialize(desc, texture, productDetailImage, first, remoteBundleUrl, remoteBundleSubfolder);
        }
    }
}
