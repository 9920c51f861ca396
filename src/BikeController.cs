/*
 * Drives the player's bike. Update reads the Vertical and Horizontal axes and tallies distance,
 * and Calc turns that input into side drift, bike lean, camera roll and offset, forward speed and
 * the forward step of targetMove. Calc runs from Update or FixedUpdate depending on
 * currentTypeUpdate, and GetDelta returns the matching time step so the same formulas serve both
 * paths. FixedUpdate also sets engine pitch and passes distance and speed to MissionManager. A
 * hard hit ends the run by turning the camera into a tumbling rigidbody, and Reset, also reached
 * through Init, restores the riding state.
 */
using UnityEngine;

public class BikeController : MonoBehaviour
{
    public Transform myCamera;
    /// <summary>
    /// Model that is rotated for lean; it is hidden on a crash and shown again by Reset.
    /// </summary>
    public Transform main;
    public GameObject[] bikes;
    public Material[] hands;
    public SkinnedMeshRenderer handsMesh;

    public ParticleSystem ps;

    public NTSound engineSound;

    public Transform[] arrows1;
    public Transform[] arrows2;

    private int selectedBike = 0;
    private int selectedHands = 0;

    public BikeStats bikeStats;
    public float speedZ;
    private float distance;
    private float tempDistanceOld;
    private float tempDistanceCur;
    public bool canDistance;

    private Transform _transform;

    public Transform targetMove;
    public Vector3 targetMoveVector;
    private Vector3 tempPosCameraMove;
    private Vector3 tempPosCameraCrash;
    private Vector3 tempPosCameraMoveStart;

    private Vector3 tempEulerAnglesVectorCameraCrash;

    private float tempVertical;
    private float tempHorizontal;

    private Rigidbody rbCamera;
    private Rigidbody rbBike;

    /// <summary>
    /// While false, Update stops reading input and tallying distance, Calc stops running and the
    /// engine pitch is held at zero.
    /// </summary>
    public bool isLife;

    private static BikeController _instance;

    private float limitAcceleration = 0.1f;
    private float limitKeys = 0.05f;// ограничение чуствительности кнопок

    /// <summary>
    /// Sign of the forward step: 1 when the bike itself moves, -1 when the map moves towards it;
    /// Init sets it from the map's move type.
    /// </summary>
    private int dir = 1;

    private Vector3 tempMoveVector = Vector3.zero;
    private Vector3 tempMoveVectorMap = Vector3.zero;
    private Vector3 tempEulerAnglesVector = Vector3.zero;
    private Vector3 tempEulerAnglesVectorCamera = Vector3.zero;
    private Vector3 tempEulerAnglesVectorCameraStart = Vector3.zero;

    private float cameraModifier = 50;
    private float bikeLimit = 10;
    private float cameraLimit = 50;
    private float cameraLimitX = 10f;



    private Vector2 clamp_tempMoveVector;
    private Vector2 clamp_tempEulerAnglesVector;
    private Vector2 clamp_tempEulerAnglesVectorCamera;
    private Vector2 clamp_tempPosCameraMove;
    public Vector2 clamp_speedZ;

    private float factor_tempMoveVector;
    private float factor_tempPosCameraMove;

    private Vector3 temp_transformPos;

    /// <summary>
    /// Found with FindObjectOfType on first use and cached, so later calls return that same object.
    /// </summary>
    public static BikeController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BikeController>();
            }

            return _instance;
        }
    }

    public TypeUpdate currentTypeUpdate;

    public enum TypeUpdate
    {
        Update,
        FixedUpdate
    }

    /// <summary>
    /// Reads the profile's bike and hands choice, so GameProfile.instance must be ready first. The
    /// clamps and factors below are worked out once here from bikeStats, so later stat changes take
    /// effect only on the next Awake.
    /// </summary>
    void Awake()
    {
        if (_transform == null)
        {
            _transform = transform;
        }

        if (rbBike == null)
        {
            rbBike = GetComponent<Rigidbody>();
        }

        selectedBike = GameProfile.instance.selectedBike;
        selectedHands = GameProfile.instance.selectedHands;

        bikeStats = new BikeStats(selectedBike);

        SetBike(selectedBike);

        handsMesh.material = hands[selectedHands];

        // One entry per layer: layer 10 is culled beyond 300 units and layer 0 beyond 200, and a
        // zero entry leaves that layer at the camera's far clip plane.
        float[] distances = new float[32];

        distances[10] = 300;
        distances[0] = 200;

        myCamera.GetComponent<Camera>().layerCullDistances = distances;

        // Starting camera pose, kept so Reset can put the camera back after a crash has moved it.
        tempEulerAnglesVectorCamera = myCamera.eulerAngles;
        tempEulerAnglesVectorCameraCrash = myCamera.eulerAngles;
        tempEulerAnglesVectorCameraStart = myCamera.eulerAngles;

        tempPosCameraCrash = myCamera.localPosition;
        tempPosCameraMove = myCamera.localPosition;
        tempPosCameraMoveStart = myCamera.localPosition;


        // Side speed per fixed step is capped by control, e.g. control 50 gives a range of -0.15 to
        // 0.15 units.
        clamp_tempMoveVector = new Vector2(-bikeStats.control * 0.003f, bikeStats.control * 0.003f);
        clamp_tempEulerAnglesVector = new Vector2(-bikeLimit, bikeLimit);
        // Top speed is three times gas, e.g. gas 40 caps speedZ at 120.
        clamp_speedZ = new Vector2(0, bikeStats.gas * 3);

        // Turns speed and input into a side-step target: control 50 gives 0.05, so full input at
        // speed 100 aims at 5, which the clamp above cuts to 0.15.
        factor_tempMoveVector = bikeStats.control * 0.001f;
        // 50 × 0.0001 gives 0.005 of camera shift per unit of speed.
        factor_tempPosCameraMove = cameraModifier * 0.0001f;

    }

    /// <summary>
    /// Reads dir from the map's move type, so that type must already be chosen, then calls Reset to
    /// start the ride at speed 20.
    /// </summary>
    public void Init()
    {
        switch (EndlessMap.instance.currentTypeMove)
        {
            case EndlessMap.TypeMove.player:
                dir = 1;
                break;
            case EndlessMap.TypeMove.map:
                dir = -1;
                break;
            default:
                break;
        }

        Reset();

    }

    void Update()
    {
        if (Time.timeScale > 0 && isLife)
        {
            tempVertical = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical");
            tempHorizontal = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal");

            if (currentTypeUpdate == TypeUpdate.Update)
            {
                Calc();
            }


            if (canDistance)
            {
                if (EndlessMap.instance)
                {
                    // Distance is counted in blocks of 500 units of z from the map start.
                    tempDistanceCur = (_transform.position.z - EndlessMap.instance.startMap.position.z) / 500f;
                }

                // Mission 2 counts distance only at top speed, and mission 3 only while x is not
                // positive. Each skip still moves tempDistanceOld up, so the skipped stretch is
                // never added later.
                if (MissionManager.currentMission == 2 && speedZ < clamp_speedZ.y)
                {
                    tempDistanceOld = tempDistanceCur;
                    return;
                }
                else if (MissionManager.currentMission == 3)
                {
                    if(_transform.position.x > 0f) {
                        tempDistanceOld = tempDistanceCur;
                        return;
                    }
                }

                // Adds only the change since the last frame, e.g. going from 1.20 to 1.23 adds
                // 0.03.
                distance += (tempDistanceCur - tempDistanceOld);

            }

            tempDistanceOld = tempDistanceCur;
        }
    }

    void FixedUpdate()
    {
        // Pitch is speed × 0.02 kept within 0 to 2, e.g. speed 60 gives 1.2. This line and
        // SendState run even while paused or crashed.
        engineSound.audio.pitch = isLife ? Mathf.Clamp(speedZ * 0.02f, 0, 2) : 0;

        SendState();

        if (Time.timeScale > 0 && isLife)
        {
            if (currentTypeUpdate == TypeUpdate.FixedUpdate)
            {
                Calc();
            }
        }
    }

    void Calc()
    {
        // Steering acts only past the 0.05 dead zone and above speed 10; otherwise the side drift
        // just fades.
        if (Mathf.Abs(tempHorizontal) > limitKeys && speedZ > 10)
        {
            // Roll bounds grow with speed and top out at 3 degrees, e.g. speed 40 gives ±2, while
            // speed 100 gives 5, which is clamped to ±3.
            clamp_tempEulerAnglesVectorCamera.x = Mathf.Clamp(-cameraLimit * (speedZ * 0.001f), -3f, 0);
            clamp_tempEulerAnglesVectorCamera.y = Mathf.Clamp(cameraLimit * (speedZ * 0.001f), 0f, 3f);

            // The camera's side offset bounds grow at 0.01 per unit of speed, e.g. speed 100
            // allows ±1, up to a limit of ±8.
            clamp_tempPosCameraMove.x = Mathf.Clamp(-cameraLimitX * speedZ * 0.001f, -8f, 0);
            clamp_tempPosCameraMove.y = Mathf.Clamp(cameraLimitX * speedZ * 0.001f, 0f, 8f);

            tempMoveVector.x = Mathf.Clamp(
                Mathf.Lerp(
                    tempMoveVector.x, tempHorizontal * speedZ * factor_tempMoveVector, GetDelta()),
                clamp_tempMoveVector.x, clamp_tempMoveVector.y);

            // Lean is pushed against the steering side by 50 times the current side step and held
            // within ±10 degrees; the camera roll below moves the other way.
            tempEulerAnglesVector.z = Mathf.Clamp(
                Mathf.Lerp(
                    tempEulerAnglesVector.z,
                    tempEulerAnglesVector.z + Mathf.Sign(-tempHorizontal) * cameraModifier * Mathf.Abs(tempMoveVector.x), GetDelta()),
                    clamp_tempEulerAnglesVector.x, clamp_tempEulerAnglesVector.y);

            tempEulerAnglesVectorCamera.z = Mathf.Clamp(
                Mathf.Lerp(
                    tempEulerAnglesVectorCamera.z,
                    tempEulerAnglesVectorCamera.z + Mathf.Sign(tempHorizontal) * cameraModifier, GetDelta()),
                    clamp_tempEulerAnglesVectorCamera.x, clamp_tempEulerAnglesVectorCamera.y);

            tempPosCameraMove.x = Mathf.Clamp(
                Mathf.Lerp(
                    tempPosCameraMove.x,
                    tempPosCameraMove.x + Mathf.Sign(tempHorizontal) * speedZ * factor_tempPosCameraMove, GetDelta()),
                    clamp_tempPosCameraMove.x, clamp_tempPosCameraMove.y);
        }
        else
        {
            // Drift fades at a rate of control × 0.8 × delta, and Mathf.Lerp clamps that rate at
            // 1. With control 50 and a 0.02 step the rate is 0.8, so most drift is gone in a step
            // or two.
            tempMoveVector.x = Mathf.Lerp(tempMoveVector.x, 0, bikeStats.control * 0.8f * GetDelta());
        }


        // These pulls toward zero run on every call, steering or not, so lean, roll and offset
        // settle where the input push and the return balance. They fall back once input stops, and
        // the rates 10, 5 and 2 set how fast each one returns.
        tempEulerAnglesVector.z = Mathf.Lerp(
            tempEulerAnglesVector.z,
            0f, GetDelta() * 10f);
        tempEulerAnglesVectorCamera.z = Mathf.Lerp(
            tempEulerAnglesVectorCamera.z,
                    0f, GetDelta() * 5f);
        tempPosCameraMove.x = Mathf.Lerp(
            tempPosCameraMove.x,
                    0f, GetDelta() * 2f);

        // Whole angles are set, so the camera's x and y angles stay as captured in Awake and only
        // z is driven.
        main.eulerAngles = tempEulerAnglesVector;
        myCamera.eulerAngles = tempEulerAnglesVectorCamera;
        myCamera.localPosition = tempPosCameraMove;


        if (Mathf.Abs(tempVertical) > 0)
        {
            if (tempVertical > 0)
            {
                // Lerping toward speed plus gas × 0.3 by one delta adds about gas × 0.3 × delta
                // per call, e.g. gas 40 at a 0.02 step adds 0.24.
                speedZ = Mathf.Clamp(Mathf.Lerp(speedZ, speedZ + (bikeStats.gas * 0.3f), GetDelta()), clamp_speedZ.x, clamp_speedZ.y);
            }
            else if (tempVertical < 0)
            {
                if (speedZ > 0)
                {
                    // Braking aims brake × 3 lower and coasting only brake × 0.1 lower, both kept
                    // within 0 to 100; any negative speed is snapped to 0.
                    speedZ = Mathf.Lerp(speedZ, Mathf.Clamp(speedZ - bikeStats.brake * 3, 0, 100), GetDelta());
                }
                else if (speedZ < 0)
                {
                    speedZ = 0;
                }
            }
        }
        else
        {
            if (speedZ > 0)
            {
                speedZ = Mathf.Lerp(speedZ, Mathf.Clamp(speedZ - bikeStats.brake * 0.1f, 0, 100), GetDelta());
            }
            else if (speedZ < 0)
            {
                speedZ = 0;
            }
        }

        // Forward motion goes to targetMove, which is the bike or the map; dir makes the map move
        // backwards. Both steps are per fixed step, scaled by the delta so any frame rate covers the
        // same ground.
        tempMoveVectorMap.z = dir * (speedZ * 0.01f) * GetDelta() / Time.fixedDeltaTime;
        tempMoveVectorMap.y = 0;
        // Side drift always moves the bike itself, while the forward step goes to targetMove.
        _transform.Translate(tempMoveVector * (GetDelta() / Time.fixedDeltaTime));

        // Flattening y keeps the bike on the ground plane whatever the rigidbody does.
        temp_transformPos = _transform.position;
        temp_transformPos.y = 0;
        _transform.position = temp_transformPos;

        // With no targetMove there is no forward motion; GameCanvasScript sets it when a location
        // loads.
        if (targetMove)
        {
            targetMove.Translate(tempMoveVectorMap);
        }
    }

    private void SendState()
    {
        // Nothing is written until both the game and the map exist.
        if (Game.instance != null && EndlessMap.instance != null)
        {
            MissionManager.instance.distance = distance;
            MissionManager.instance.speed = speedZ;
        }
    }

    /// <summary>
    /// Every CarScript also reads this, so the cars and the bike step on the same time base.
    /// </summary>
    public float GetDelta()
    {
        return currentTypeUpdate == TypeUpdate.Update ? Time.deltaTime : Time.fixedDeltaTime;
    }

    void OnCollisionEnter(Collision coll)
    {
        // Road hits are ignored. Any other hit plays one of five crash sounds, because
        // Random.Range with ints returns 1 to 5.
        if (isLife && !coll.gameObject.tag.Equals("RoadCollider"))
        {

            NTSound.GetSound(string.Format("SndCrash ({0})", Random.Range(1, 6))).PlayOneShot();

            // Under speed 40 only a car ends the run; other hits just make the sound.
            if (speedZ < 40f && !coll.gameObject.tag.Equals("Car"))
            {
                return;
            }

            (Game.instance as GameCanvasScript).TopPanel.alpha = 0;
            (Game.instance as GameCanvasScript).BottomPanel.alpha = 0;
            (Game.instance as GameCanvasScript).brokenGlass.enabled = true;

            isLife = false;

            main.gameObject.SetActive(false);

            GetComponent<BoxCollider>().enabled = false;

            // The camera is handed to physics so it tumbles. The force is speed × 10 up to 500,
            // applied at the hit object's position, e.g. speed 30 gives 300.
            rbCamera = myCamera.gameObject.AddComponent<Rigidbody>();
            rbCamera.mass = 1;
            rbCamera.AddTorque(10, 0f, 20f);

            rbCamera.AddForceAtPosition(new Vector3(0f, 1f, 1f) * Mathf.Clamp(speedZ * 10, 0f, 500f), coll.transform.position, ForceMode.Force);
            rbCamera.interpolation = RigidbodyInterpolation.Interpolate;

            // The finish screen appears after 2 seconds.
            Game.instance.ShowFinishInvoke(2f, false);

            if (coll.gameObject.tag.Equals("Car"))
            {
                Destroy(coll.gameObject);
            }
        }
    }

    /// <summary>
    /// Undoes a crash: removes the camera rigidbody, puts the bike back at x 0 on its current z,
    /// restores the start camera pose and the model, re-enables the collider and HUD, and restarts
    /// at speed 20 with the bike's velocity cleared.
    /// </summary>
    public void Reset()
    {
        (Game.instance as GameCanvasScript).TopPanel.alpha = 1;
        (Game.instance as GameCanvasScript).BottomPanel.alpha = 1;
        (Game.instance as GameCanvasScript).brokenGlass.enabled = false;

        tempVertical = 0;
        tempHorizontal = 0;

        if (rbCamera)
        {
            Destroy(rbCamera);
        }

        _transform.position = new Vector3(0f, 0f, _transform.position.z);


        tempEulerAnglesVectorCameraCrash = Vector3.zero;

        myCamera.eulerAngles = tempEulerAnglesVectorCameraStart;
        myCamera.localPosition = tempPosCameraMoveStart;

        main.eulerAngles = Vector3.zero;
        tempMoveVector = Vector3.zero;
        main.gameObject.SetActive(true);
        GetComponent<BoxCollider>().enabled = true;

        isLife = true;

        speedZ = 20;

        rbBike.velocity = Vector3.zero;
        rbBike.ResetInertiaTensor();
    }

    /// <summary>
    /// Only the chosen index is made active and tinted with its bike colour, and every other bike
    /// is turned off. SetActive is skipped when the state already matches.
    /// </summary>
    public void SetBike(int _id)
    {
        selectedBike = _id;

        for (int i = 0; i < bikes.Length; i++)
        {
            if (i == _id)
            {
                if (!bikes[i].activeSelf)
                {
                    bikes[i].SetActive(true);
                }
                bikes[_id].GetComponent<ColoredObject>().SetColor(BikeStats.GetColor(_id));
            }
            else
            {
                if (bikes[i].activeSelf)
                {
                    bikes[i].SetActive(false);
                }
            }
        }
    }

    public void AddScore()
    {

    }
}
