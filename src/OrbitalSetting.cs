/*
 * Keeps named camera viewpoints whose fields mirror OrbitalCamera's targetPos, offset, orbitAngle
 * and distance, filled from a JSON TextAsset when Start calls Load.
 */
using UnityEngine;
using System.Collections.Generic;

namespace telnotia
{
    public class OrbitalSetting : MonoBehaviour
    {
        public Color gizmoColor = Color.green;
        public bool showGizmo = true;
        public float gizmoScale = 0.1f;
        public List<Orbital> orbitals = new List<Orbital>();

        [System.Serializable]
        public class Orbital
        {
            public string name;
            public Vector3 targetPos;
            public Vector2 offset;
            public Vector2 orbitAngle;
            public float distance;
            public Vector3 position;
        }

        /// <summary>
        /// JsonUtility needs an object at the root, so the list is read through this wrapper's
        /// dataToSave field.
        /// </summary>
        public class SerializableSupport
        {
            public List<Orbital> dataToSave;
        }


        public TextAsset jsonAsset;
        public bool foldoutInspector;

        /// <summary>
        /// Matches names ignoring case and returns null when no preset has that name.
        /// </summary>
        public Orbital GetOrbital(string name)
        {
            return orbitals.Find(x => x.name.Equals(name,System.StringComparison.OrdinalIgnoreCase));
        }
        public void Start()
        {
            Load();
        }

        public void Load()
        {
            if(jsonAsset==null)
            {
                return;
            }
            // Texts of six characters or fewer are skipped as holding no presets.
            if (jsonAsset.text.Length <= 6)
            {
                return;
            }

            try
            {
                SerializableSupport loadFormatted = JsonUtility.FromJson<SerializableSupport>(jsonAsset.text);
                // The Inspector list is replaced only by a non-empty parsed list; a parse error,
                // or a missing dataToSave that throws, is swallowed and leaves the list as it was.
                if (loadFormatted != null && loadFormatted.dataToSave.Count > 0)
                {
                    orbitals = loadFormatted.dataToSave;
                }
            }
            catch
            {

            }
        }

        public void Save()
        {
        }

        public void Record(int index)
        {
        }

        public void Preview(int index)
        {
        }

        private void OnDrawGizmosSelected()
        {   
        }
    }
}
