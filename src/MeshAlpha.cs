/*
 * Swaps every material slot of the child renderers to one transparent material and back again.
 * Awake captures the renderers and their shared material arrays in matching order.
 * SetTransparent(false) restores each array by that index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace telnotia {
    public class MeshAlpha : MonoBehaviour {
        private List<Material[]> originalMaterials = new List<Material[]>();
        public Material transparentMaterial;
        private Renderer[] renderers;

        private void Awake() {
            // Renderers added after Awake are not affected.
            renderers = GetComponentsInChildren<Renderer>();
            foreach (var r in renderers) {
                originalMaterials.Add(r.sharedMaterials);
            }
        }

        /// <summary>
        /// Works on sharedMaterials, so no per-renderer material copies are created.
        /// </summary>
        public void SetTransparent(bool on) {
            if(transparentMaterial == null) {
                return;
            }

            if (renderers == null) {
                return;
            }

            if (on) {
                for (var i = 0; i < renderers.Length; i++) {
                    if (renderers[i].sharedMaterials.Length == 1) {
                        renderers[i].sharedMaterial = transparentMaterial;
                    } else {
                        // Keeps the slot count, so each submesh still gets a material.
                        var newMaterials = new Material[renderers[i].sharedMaterials.Length];
                        for (var j = 0; j < newMaterials.Length; j++) {
                            newMaterials[j] = transparentMaterial;
                        }
                        renderers[i].sharedMaterials = newMaterials;
                    }
                }
            } else {
                for (var i = 0; i < renderers.Length; i++) {
                    renderers[i].sharedMaterials = originalMaterials[i];
                }
            }
        }
    }
}
