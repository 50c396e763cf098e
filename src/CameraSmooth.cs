/*
 * Smoothly moves an OrbitalCamera on the same object to a preset pose taken from OrbitalSetting
 * components in its children. Awake publishes the component as Instance, and Unity's Start
 * collects the settings by the name of their JSON asset. The public Start(settingName,
 * elementName, delay) looks up a pose and runs one interpolation coroutine, cancelling any earlier
 * one. The on flag is true from the moment a move is scheduled until it ends or Stop is called.
 */
using UnityEngine;
using System.Collections.Generic;

namespace telnotia
{
public class CameraSmooth : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so with several instances the last one to wake wins.
    /// </summary>
    private static CameraSmooth instance = null;
    //________ Variables ______________________________
    public float lerpSpeed = 1f;
    public AnimationCurve lerpCurve;
    public bool on = false;

    private OrbitalCamera orbitalCamera = null;
    
    public static CameraSmooth Instance {
        get { return instance; }
    }


    //________ Event && CallBack _______________________
    void Awake()
    {
        instance = this;
    }

    void Start () {
        // Settings without a JSON asset are skipped. If two share the same asset name, the later
        // one is kept.
        OrbitalSetting[] orbitalSettings = GetComponentsInChildren<OrbitalSetting>();
        foreach(var setting in orbitalSettings)
        {
            if (setting.jsonAsset == null)
                continue;
            settings[setting.jsonAsset.name] = setting;
        }

        orbitalCamera = GetComponent<OrbitalCamera>();
        if(orbitalCamera == null)
        {
            Debug.LogError("CameraSmooth> OrbitalCamera component not exist!");
            return;
        }
    }

    //________ Public Function ________________________
    public void Start( string settingName, string elementName, float delay = 0f )
    {
        // Does nothing, silently, until Unity's Start has run and found the camera and at least
        // one setting.
        if ( orbitalCamera == null || settings.Count == 0)
        {
            return;
        }

        Stop();

        OrbitalSetting orbitalSetting = null;
        if( !settings.TryGetValue(settingName, out orbitalSetting))
        {
            Debug.LogErrorFormat("CameraSmooth.Start> CameraSetting<{0}> not exist.", settingName);
            return;
        }

        OrbitalSetting.Orbital orbital = orbitalSetting.GetOrbital(elementName);
        if( orbital == null)
        {
            Debug.LogFormat("CameraSmooth<{0}:{1}> is empty!", settingName, elementName);
            return;
        }


        StartCoroutine(InternalCoroutine(orbital, delay));
    }

    public void Stop()
    {
        StopAllCoroutines();
        on = false;
    }

    private Dictionary<string, OrbitalSetting> settings = new Dictionary<string, OrbitalSetting>();

    System.Collections.IEnumerator InternalCoroutine(OrbitalSetting.Orbital orbital, float delay)
    {
        on = true;

        // The delay uses scaled time, while the move itself uses unscaled time.
        yield return new WaitForSeconds(delay);

        // The starting pose is captured after the delay, so the move begins from wherever the
        // camera is at that moment.
        Vector3 target = orbitalCamera.targetPos;
        float dist = orbitalCamera.distance;
        float rotX = orbitalCamera.orbitAngle.x;
        float rotY = orbitalCamera.orbitAngle.y;
        float offsetX = orbitalCamera.offset.x;
        float offsetY = orbitalCamera.offset.y;


        float i = 0;
        while (i <= 1)
        {
            var lerpVel = lerpCurve.Evaluate(i);

            orbitalCamera.targetPos = Vector3.Lerp(target, orbital.targetPos, lerpVel);
            orbitalCamera.distance = Mathf.Lerp(dist, orbital.distance, lerpVel);
            // LerpAngle takes the shorter way round; for example, going from 350 to 10 degrees
            // passes through 0.
            orbitalCamera.orbitAngle.x = Mathf.LerpAngle(rotX, orbital.orbitAngle.x, lerpVel);
            orbitalCamera.orbitAngle.y = Mathf.LerpAngle(rotY, orbital.orbitAngle.y, lerpVel);
            orbitalCamera.offset.x = Mathf.Lerp(offsetX, orbital.offset.x, lerpVel);
            orbitalCamera.offset.y = Mathf.Lerp(offsetY, orbital.offset.y, lerpVel);


            if (i >= 1f)
                break;
            // Clamping makes i land exactly on 1, so one more pass writes the curve value at 1
            // before the break. With lerpSpeed 1 the move lasts about one second. With lerpSpeed 2
            // at 60 frames per second, i grows by about 0.033 per frame, so the move takes about
            // 30 frames.
            i = Mathf.Clamp01(i + lerpSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
        on = false;
    }
}
}
