/*
 * Base behaviour for puzzle scenes: it places the camera rig and camera, picks the object under a
 * screen point, swaps backgrounds and drives a flashing alert lighting mode. The camera sits on a
 * circle around the rig, and the tilt angle and the zoom ratio set its height and depth. Stage
 * values such as lighting colours, camera angle and beat cycle are read from
 * PuzzleModel.Singleton.CurrentStage, so that stage must exist before Awake runs. The alert mode
 * is a small state machine in _stateOfAlertLight. ToggleAlertLightOfScene starts or ends it, named
 * coroutines flip the target colours on a timer, and Update eases the scene toward those targets
 * each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class PuzzleBase : BaseMenu
{
    public GUISkin	SkinCustom;
    public GameObject AudioListenerObject;
    public GameObject MainLightObject;
    public GameObject ReflectedLightObject;
    public AudioSource AlertAudioSource;

	/// <summary>
	/// Fetched with GetComponent on every access; yields null when MainLightObject is unset.
	/// </summary>
	Light MainLight
	{
		get
		{
			return MainLightObject ? MainLightObject.GetComponent<Light>() : null;
		}
	}
	
	Light ReflectedLight
	{
		get
		{
			return ReflectedLightObject ? ReflectedLightObject.GetComponent<Light>() : null;
		}
	}

    // camera
    protected  bool	_isCameraBoxMove;
    protected  float	_cameraBoxMoveAngle = 77.0f;
    protected  float	_cameraBoxMoveAngleAtTouch = 77.0f;
    protected  Vector3	_mouseMovePosition;
    protected  Vector3	_mousePositionAtLeftControl = Vector3.zero;
    protected  Vector3	_cameraBoxMovePosition;
    protected  float	_maxZoom = 70.0f;
    protected  float	_minZoom = 10.0f;

    protected  List<IReferee>   _refereeObjects = new List<IReferee>();

    private  GameObject	_backgroundBody;

    /// <summary>
    /// The rig that InitializeCamera, SetCameraPosition(Vector3) and RotateCameraByDelta move is
    /// this object's parent, so this component needs a parent transform.
    /// </summary>
    protected  GameObject	_cameraBox { get { return this.transform.parent.gameObject; } }

    protected abstract void ZoomDelta(float deltaZ);

    public float CameraBoxMoveAngle
    {
        get { return this._cameraBoxMoveAngle; }
        set { this._cameraBoxMoveAngle = value; }
    }

    public float BeatOffset
    {
        get { return this._beatOffset; }
        set { this._beatOffset = value; }
    }

    public virtual float BeatCycle
    {
        get { return PuzzleModel.Singleton.CurrentStage.BeatCycle; }
        set { PuzzleModel.Singleton.CurrentStage.BeatCycle = value; }
    }

    /// <summary>
    /// Beat cycles elapsed since _beatOffset, as a fraction. For example, offset 2 s, cycle 0.5 s
    /// and Time.time 5 s give (5-2)/0.5 = 6. A cycle of zero or less yields 0 instead of dividing
    /// by it.
    /// </summary>
    public float BeatCount
    {
        get { return 0.0f < this.BeatCycle ? (Time.time - this._beatOffset) / this.BeatCycle : 0.0f; }
    }

    protected  float	_completeRatio = 0.0f;
    protected  float	_completeRatioOld = -1.0f;
    
    protected  float	_zoomRatio = 22.0f;
    
    protected  float	_beatOffset = 0.0f;
    protected  float	_beatCount = 4.0f;

    int _stateOfAlertLight = 0;	// 0 : normal, 1 :  key down, 2 : toggle, 3 : key up

    /// <summary>
    /// Targets that Update eases toward while the alert state is non-zero; SetLightingOfAlertState
    /// fills them.
    /// </summary>
    Color _alertAmbLightColor;
    Color _alertMainLightColor;
    float _alertMainLightIntensity;
    Color _alertReflectedLightColor;
    float _alertReflectedLightIntensity;
    Color _alertBackgroundColor;

    /// <summary>
    /// Finds the first PuzzleBase in the scene on first use and caches it; logs and returns null if
    /// there is none. OnApplicationQuit clears the cache.
    /// </summary>
    public static PuzzleBase Singleton
    {
        get
        {
            if (null == _singleton)
            {
                _singleton = FindObjectOfType(typeof(PuzzleBase)) as PuzzleBase;

                if (null == _singleton)
                {
                    Debug.Log("Fail to get Puzzle Base.");
                }
            }

            return _singleton;
        }
    }
    private static PuzzleBase _singleton = null;

    void OnApplicationQuit()
    {
        _singleton = null;
    }
    
    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        this._beatCount = 0.0f;
        // Reads the stage's camera angle, so PuzzleModel must already have a current stage here.
        this.InitializeCamera(PuzzleModel.Singleton.CurrentStage.CameraAngle);
        this.InitializeLights();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        this._beatCount = Time.time;

        // need to resize. If not, the texture is too small.
        if (null != this.Background)
        {
            GUITexture bgGTexture = this.Background.GetComponent<GUITexture>();
            if (bgGTexture)
            {
                // Centres the inset on the texture's anchor and stretches it to the full screen.
                // For example, 1280x720 gives Rect(-640, -360, 1280, 720).
                bgGTexture.pixelInset = new Rect(-(Screen.width / 2), -(Screen.height / 2), Screen.width, Screen.height);
            }
        }
    }

    protected virtual Color _ambLightColor { get { return PuzzleModel.Singleton.CurrentStage.AmbientLight; } }
    protected virtual Color _mainLightColor { get { return PuzzleModel.Singleton.CurrentStage.MainLightColor; } }
    protected virtual float _mainLightIntensity { get { return PuzzleModel.Singleton.CurrentStage.MainLightIntensity; } }
    protected virtual Color _reflectedLightColor { get { return PuzzleModel.Singleton.CurrentStage.ReflectedLightColor; } }
    protected virtual float _reflectedLightIntensity { get { return PuzzleModel.Singleton.CurrentStage.ReflectedLightIntensity; } }
    protected virtual Color _backgroundColor { get { return PuzzleModel.Singleton.CurrentStage.BackgroundColor; } }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Runs in states 1, 2 and 3, so the lights keep easing back to the stage values during
        // ComebackLight's two seconds. Each Lerp closes Time.deltaTime * 5 of the remaining gap,
        // for example about 8% per frame at 60 fps. This gives a gradual approach rather than a
        // fixed-length fade.
        if (0 < this._stateOfAlertLight)
        {
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, this._alertAmbLightColor, Time.deltaTime * 5.0f);
            this.MainLight.color = Color.Lerp(this.MainLight.color, this._alertMainLightColor, Time.deltaTime * 5.0f);
            this.ReflectedLight.color = Color.Lerp(this.ReflectedLight.color, this._alertReflectedLightColor, Time.deltaTime * 5.0f);

            // Both intensities are eased in one step by packing them into a Vector2.
            Vector2 alertIntensity = new Vector2(this._alertMainLightIntensity, this._alertReflectedLightIntensity);
            Vector2 intensity = new Vector2(this.MainLight.intensity, this.ReflectedLight.intensity);
            intensity = Vector2.Lerp(intensity, alertIntensity, Time.deltaTime * 5.0f);

            this.MainLight.intensity = intensity.x;
            this.ReflectedLight.intensity = intensity.y;

            Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, this._alertBackgroundColor, Time.deltaTime * 5.0f);
        }
    }

    /// <summary>
    /// State 1 selects the alert palette: red main light, blue reflected light and a dark red
    /// background. Any other state restores the stage values through the virtual properties, so
    /// subclasses can override what normal lighting is.
    /// </summary>
    private void SetLightingOfAlertState(int state)
    {
        if (state == 1)
        {
            this._alertAmbLightColor = new Color(0.0f, 0.0f, 0.0f);
            this._alertMainLightColor = new Color(0.88235294117647f, 0.0f, 0.0f);
            this._alertMainLightIntensity = 0.25f;
            this._alertReflectedLightColor = new Color(0.0f, 0.0f, 1.0f);
            this._alertReflectedLightIntensity = 0.8f;
            this._alertBackgroundColor = new Color(0.13725490196078f, 0.0f, 0.0f);
        }
        else
        {
            this._alertAmbLightColor = this._ambLightColor;
            this._alertMainLightColor = this._mainLightColor;
            this._alertMainLightIntensity = this._mainLightIntensity;
            this._alertReflectedLightColor = this._reflectedLightColor;
            this._alertReflectedLightIntensity = this._reflectedLightIntensity;
            this._alertBackgroundColor = this._backgroundColor;
        }
    }

    /// <summary>
    /// Flips between states 1 and 2 after the delay and reschedules itself every 0.5 s. It stops
    /// once the state has moved to 0 or 3. It is started by name so
    /// StopCoroutine("ToggleAlertLight") can cancel it.
    /// </summary>
    IEnumerator ToggleAlertLight(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        
        if (this._stateOfAlertLight == 1 || this._stateOfAlertLight == 2)
        {
            this._stateOfAlertLight = (this._stateOfAlertLight == 1) ? 2 : 1;
            this.SetLightingOfAlertState(this._stateOfAlertLight);

            this.StartCoroutine("ToggleAlertLight", 0.5f);
        }
    }

    /// <summary>
    /// Sets the targets for state 3, which are the stage's normal lighting, then waits two seconds
    /// for Update to ease back. Finally it sets state 0, which stops the easing in Update.
    /// </summary>
    IEnumerator ComebackLight()
    {
        this.SetLightingOfAlertState(this._stateOfAlertLight);
        yield return new WaitForSeconds(2.0f);
        this._stateOfAlertLight = 0;
    }

    public bool IsAlertState()
    {
        return this._stateOfAlertLight == 1 || 2 == this._stateOfAlertLight;
    }

    /// <summary>
    /// Loads the clip from Resources on each call and loops it until StopAlertSound.
    /// </summary>
    public void PlayAlertSound()
    {
        this.AlertAudioSource.clip = Resources.Load("Sounds/Effect/alert_1", typeof(AudioClip)) as AudioClip;
        this.AlertAudioSource.loop = true;
        this.AlertAudioSource.volume = 1.0f;
        this.AlertAudioSource.Play();
    }

    public void StopAlertSound()
    {
        this.AlertAudioSource.Stop();
    }

    public void ToggleAlertLightOfScene()
    {
        // Both coroutines are stopped first so a pending flip or comeback can't overwrite the
        // state set below.
        this.StopCoroutine("ComebackLight");
        this.StopCoroutine("ToggleAlertLight");

        // From 0 or 3 the alert starts, with the first flip after 0.6 s and then every 0.5 s. From
        // 1 or 2 it ends: the sound stops and state 3 eases the lights back.
        if (this._stateOfAlertLight == 0 || 3 == this._stateOfAlertLight)
        {
            this._stateOfAlertLight = 1;
            this.SetLightingOfAlertState(this._stateOfAlertLight);

            this.StartCoroutine("ToggleAlertLight", 0.6f);

            this.PlayAlertSound();
        }
        else
        {
            this.StopAlertSound();

            this._stateOfAlertLight = 3;
            this.StartCoroutine("ComebackLight");
        }
    }

    public void InitializeCamera(float cameraAngle)
    {
        // Resets the rig to the origin height with no rotation, places the camera for the given
        // tilt at the current zoom, then tilts the camera by that angle about X.
        this._cameraBoxMoveAngle = 77.0f;

        // cameraBox의 위치 설정.
        this._cameraBox.transform.position = new Vector3(0.0f, 0.5f, 0.0f);
        this._cameraBox.transform.rotation = Quaternion.identity;

        //cameraBox의 상대적 위치를 계산 => cameraAngle은 기울어진 각도.
        this.SetCameraPosition(cameraAngle, this._zoomRatio);

        // camera 각도 조정.
        Camera.main.transform.localRotation = Quaternion.identity;
        Camera.main.transform.Rotate(cameraAngle, 0.0f, 0.0f);
    }

    public float GetZoomRatio()
    {
        return this._zoomRatio;
    }

    public void SetZoomRatio(float zoomRatio, bool minMax = true)
    {
        // The current tilt is read back from the camera so that only the distance changes.
        float cameraAngle = Camera.main.transform.localRotation.eulerAngles.x;
        this._zoomRatio = zoomRatio;

        if (minMax)
        {
            // Clamps to the range from _minZoom to _maxZoom. With the defaults, 80 becomes 70 and
            // 5 becomes 10. Passing minMax false allows any value.
            this._zoomRatio = Mathf.Max(this._minZoom, Mathf.Min(this._maxZoom, this._zoomRatio));
        }

        this.SetCameraAngle(cameraAngle);
    }

    protected void SetCameraPosition(float cameraAngle, float zoomRatio)
    {
        // Puts the camera at distance zoomRatio along the tilt direction, raised 3 units. At 30
        // degrees and zoom 22, y = sin30*22+3 = 14 and z = -cos30*22 ≈ -19.05.
        Camera.main.transform.localPosition
            = new Vector3(0.0f,
                          Mathf.Sin(cameraAngle * (Mathf.PI / 180.0f)) * zoomRatio + 3.0f,
                          -Mathf.Cos(cameraAngle * (Mathf.PI / 180.0f)) * zoomRatio);

        if (AudioListenerObject)
        {
            // The audio listener follows the same line but 15 units nearer, for example distance 7
            // at zoom 22. At zooms below 15 the distance turns negative and the listener ends up
            // on the opposite side.
            float skewAdjust = 15.0f;
            AudioListenerObject.transform.localPosition
                = new Vector3( 0.0f,
                               3.0f + Mathf.Sin(cameraAngle * (Mathf.PI / 180.0f)) * (zoomRatio - skewAdjust),
                               -Mathf.Cos(cameraAngle * (Mathf.PI / 180.0f)) * (zoomRatio - skewAdjust));
        }
    }

    public void SetCameraPosition(Vector3 pos)
    {
        pos.y = 0.5f;     // cameraBox의 중심은 (0, 0.5f, 0)
        this._cameraBox.transform.position = pos;
    }

    public void SetCameraAngle(float cameraAngle)
    {
        this.SetCameraPosition(cameraAngle, this._zoomRatio);

        // 카메라 각도 조정
        Camera.main.transform.localRotation = Quaternion.Euler(cameraAngle, 0.0f, 0.0f);
    }

    protected void RotateCameraByDelta(float delta)
    {
        // Turns the rig about its Y axis by delta degrees and keeps its other Euler angles.
        Vector3 cameraAngle = this._cameraBox.transform.localRotation.eulerAngles;
        cameraAngle.y += delta;

        this._cameraBox.transform.localRotation = Quaternion.Euler(cameraAngle);
    }

    /// <summary>
    /// Intersects the screen ray with the horizontal plane at height y. Returns Vector3.zero when
    /// the ray misses the plane, so a miss looks the same as a hit at the origin on the plane y =
    /// 0.
    /// </summary>
    protected Vector3 GetPositionFromScreenPoint(Vector3 point, float y)
    {
        // Mouse Pointer
        Ray ray = Camera.main.ScreenPointToRay(point);

        // Object Pick
        Plane objPlane = new Plane(new Vector3(0.0f, 1.0f, 0.0f), -y);
        float enter;
        if (objPlane.Raycast(ray, out enter))
        {
            Vector3 hitPoint = ray.GetPoint(enter);
            hitPoint.y = y;
            return hitPoint;
        }

        return Vector3.zero;
    }

    protected GameObject GetGameObjectFromScreenPoint(Vector3 point, int depth = -1)
    {
        GameObject hitObject = null;

        Ray ray = Camera.main.ScreenPointToRay(point);
        RaycastHit hit;
        hit = new RaycastHit();
        // For a physics hit, climbs to the root of the hit collider's hierarchy. A non-negative
        // depth then drops the root if its Part depth differs.
        if (Physics.Raycast(ray, out hit))
        {
            hitObject = hit.collider.gameObject;
            while (hitObject.transform.parent)
            {
                hitObject = hitObject.transform.parent.gameObject;
            }

            if (hitObject && 0 <= depth && hitObject.GetComponent<Part>().Depth != depth)
            {
                hitObject = null;
            }
        }

        GameObject gearObject = null;
        Vector3 planePoint;
        int targetDepth = 0;
        // Searches the model's gears layer by layer from the top depth down, projecting the point
        // onto each layer's plane at height DepthGap * i. The first active gear at an allowed
        // depth wins.
        for (int i = Part.CountOfDepths - 1; i >= 0; --i)
        {
            targetDepth = i;
            planePoint = this.GetPositionFromScreenPoint(point, Part.DepthGap * i);

            GameObject pickedGear = PuzzleModel.Singleton.PickupGearObject(new Vector2(planePoint.x, planePoint.z), i);
            if (pickedGear && pickedGear.active)
            {
                if (depth == -1 || depth == i)
                {
                    gearObject = pickedGear;
                    break;
                }
            }
        }

        if (gearObject && 0 <= depth && gearObject.GetComponent<Part>().Depth != depth)
        {
            gearObject = null;
        }

        // When both searches succeed, the gear wins only if its layer lies above the physics hit
        // point. For example, with DepthGap 0.5, layer 2 sits at 1.0 and beats a hit at y 0.8.
        if (hitObject && gearObject)
        {
            return (targetDepth * Part.DepthGap > hit.point.y) ? gearObject : hitObject;
        }

        if (hitObject || gearObject)
        {
            // Otherwise the one search that found something is returned.
            return hitObject ? hitObject : gearObject;
        }

        return null;
    }

    // Background
    public void SetBackground(string backgroundPrefabName)
    {
        // Clears any gradation texture and destroys the previous background object before loading
        // the new one.
        Background.guiTexture.texture = null;

        if (_backgroundBody)
        {
            DestroyObject(_backgroundBody);
            _backgroundBody = null;
        }

        // The literal "no background" leaves both cleared. A name containing "Gradation_" loads a
        // texture from Resources/Gradations into the GUITexture. Any other name instantiates a
        // prefab from Resources/Background.
        if (backgroundPrefabName != "no background")
        {
            if (backgroundPrefabName.Contains("Gradation_"))
            {
                string resourcePath = "Gradations/" + backgroundPrefabName;
                Texture background = Resources.Load(resourcePath, typeof(Texture)) as Texture;
                if (background)
                {
                    Background.guiTexture.texture = background;
                }
            }
            else
            {
                Background.guiTexture.texture = null;

                string resourcePath = "Background/" + backgroundPrefabName;
                _backgroundBody = (GameObject)Instantiate(Resources.Load(resourcePath, typeof(GameObject)));
            }
        }
    }

    public void SetAmbientLightOfScene(Color c)
    {
        RenderSettings.ambientLight = c;
    }

    public void SetBackgroundColorOfScene(Color c)
    {
        // Changes only the background camera; the alert easing in Update works on Camera.main
        // instead.
        if (null != BackgroundCamera && BackgroundCamera.camera)
        {
            BackgroundCamera.camera.backgroundColor = c;
        }
    }

    public void SetRefereesFromModelObjects()
    {
        // Replaces, rather than appends to, the cached referees with the model's current set.
        this._refereeObjects.Clear();
        this._refereeObjects.AddRange(PuzzleModel.Singleton.GetRefereesFromObjects());
    }

    protected void InitializeLights()
    {
        // Fixed starting colours applied from Awake; intensities are left as they are.
        MainLight.color = new Color(0.88235294117647f, 0.85490196078431f, 0.85490196078431f);
        ReflectedLight.color = new Color(0.39215686274510f, 0.43137254901961f, 0.90196078431373f);
    }
    
    public void SetMainLightOfScene(Color color, float intensity)
    {
		MainLight.color = color;
        MainLight.intensity = intensity;
    }

    public void SetReflectedLightOfScene(Color color, float intensity)
    {
        ReflectedLight.color = color;
		ReflectedLight.intensity = intensity;
    }


    /// <summary>
    /// Empty hook that subclasses can override to run work after loading.
    /// </summary>
    public virtual void PostprocessAfterLoading()
    {
    }
}
