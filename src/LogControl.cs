/*
 * Turns the global Unity logger on or off in Awake from the useLog flag.
 */
using UnityEngine;

namespace telnotia
{
    public class LogControl : MonoBehaviour
    {
        public bool useLog;

        private void Awake()
        {
            if(useLog)
            {
                Debug.unityLogger.logEnabled = true;
            }
            else
            {
                // Logged just before disabling, so this notice still gets written.
                Debug.Log("Unity Logger : Disable");
                Debug.unityLogger.logEnabled = false;
            }
        }
    }
}
