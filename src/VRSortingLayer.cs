/*
 * Waits until the SteamVR render model on this object has its attach points ready, then gives its
 * own and every descendant's MeshRenderer one sorting layer name and disables itself so this runs
 * once.
 */
using UnityEngine;
using Valve.VR;

namespace telnotia
{
    public class VRSortingLayer : MonoBehaviour
    {
        public string sortingLayerName = "";

        void Update()
        {
            if (GetComponent<SteamVR_RenderModel>().initializedAttachPoints)
            {
                MeshRenderer mRenderer = transform.GetComponent<MeshRenderer>();

                if (null != mRenderer)
                    mRenderer.sortingLayerName = sortingLayerName;

                ChildSortingLayer(transform);
                enabled = false;
            }
        }

        private void ChildSortingLayer(Transform trans)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                MeshRenderer mRenderer = trans.GetChild(i).GetComponent<MeshRenderer>();

                if (null != mRenderer)
                {
                    mRenderer.sortingLayerName = sortingLayerName;
                    // Only descendants with a MeshRenderer move to layer 5; the root keeps its
                    // layer.
                    trans.GetChild(i).gameObject.layer = 5;
                }

                if(0 < trans.GetChild(i).childCount)
                    ChildSortingLayer(trans.GetChild(i));
            }
        }
    }
}
