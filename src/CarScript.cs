/*
 * Moves one traffic car along its facing at its own speed, stepping in Update or FixedUpdate to
 * match the bike's currentTypeUpdate and using the bike's GetDelta. Every five seconds of driving
 * it checks its distance from the bike and hands itself back to TrafficManager when out of range;
 * Init readies a pooled car again. On waking it takes a colour from a palette that all cars share.
 * Oops slows the car, and WoW awards 100 score when the bike overtakes it through its trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarScript : MonoBehaviour
{

    public bool changeColor;

    public int id = -1;

    private Transform _transform;

    public int currentLine = -1;

    /// <summary>
    /// Shared by every car and filled once by the first car to wake, so all cars draw from one
    /// palette.
    /// </summary>
    public static List<Color> randomColors;

    public int[] idColoredMaterial;

    public MeshRenderer[] meshRenderers;

    private Material tempMaterial;

    public float speedZ = 0;
    private float speedZStart = 0;

    private Vector3 tempMoveVector = Vector3.zero;

    private float tempVertical = 0;
    private float tempHorizontal = 0;

    private float gas = 30;
    private float brake = 30;

    private float timerOffCur;
    /// <summary>
    /// Seconds between out-of-range checks.
    /// </summary>
    private float timerOffMax = 5f;

    private bool timerOff;

    private bool isWoW;
    private bool isOops;
    private bool canScore = true;

    private bool moveToNewLine;
    private float moveToNewLinePosX = -1000;

    private int dir;

    void Awake()
    {
        _transform = transform;

        if (randomColors == null || randomColors.Count == 0)
        {
            randomColors = new List<Color>();

            // Int Random.Range excludes the top value, so the palette has 20 to 39 colours.
            int _randomLength = Random.Range(20, 40);

            for (int i = 0; i < _randomLength; i++)
            {
                randomColors.Add(
                        new Color(
                            Random.Range(0f, 1f),
                            Random.Range(0f, 1f),
                            Random.Range(0f, 1f),
                            1f)
                        );
            }
        }

        ChangeColor(randomColors[Random.Range(0, randomColors.Count)]);
    }

    /// <summary>
    /// Each call appends the speed to the object name, so a car reused several times carries
    /// several suffixes. speedZStart keeps the speed that Oops later returns to.
    /// </summary>
    public void Init(float _speed, int _currentLine)
    {
        gas = _speed / 3;

        speedZ = _speed;
        speedZStart = _speed;

        name += string.Format(" ({0})", _speed);

        tempVertical = 1;

        timerOff = true;

        // A pooled car comes back as a new car, so it can score again.
        canScore = true;

        currentLine = _currentLine;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale > 0)
        {
            // A stopped car does nothing here: it neither checks its range nor moves in Update
            // mode.
            if (speedZ > 0)
            {
                if (timerOff)
                {
                    // Time builds to 5 seconds, then the check runs and the count starts over.
                    if (timerOffCur < timerOffMax)
                    {
                        timerOffCur += Time.deltaTime;
                    }
                    else
                    {
                        timerOffCur = 0;
                        CheckOff();
                    }
                }

                if (BikeController.instance.currentTypeUpdate == BikeController.TypeUpdate.Update)
                {
                    Calc();
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (BikeController.instance.currentTypeUpdate == BikeController.TypeUpdate.FixedUpdate)
        {
            Calc();
        }
    }

    void Calc()
    {
        // Cars facing the other way get their z motion flipped. The step is per fixed step, scaled
        // by the delta as the bike's is.
        tempMoveVector.z = ((_transform.eulerAngles.y < 0f ? 1 : -1) * speedZ) * 0.01f * BikeController.instance.GetDelta() / Time.fixedDeltaTime;
        // Translate works in local space, so z follows the car's facing.
        _transform.Translate(tempMoveVector);
    }

    void MoveToLine()
    {
        if (isOops && speedZ != speedZStart)
        {
            if (!moveToNewLine)
            {
                Vector3 tempPos = _transform.position;

                if (!tempPos.x.Equals(moveToNewLinePosX))
                {
                    Debug.Log("задалась точка");

                    if (currentLine == 0)
                    {
                        moveToNewLinePosX = TrafficManager.instance.LinesT[1].position.x;
                        dir = 1;
                    }
                    else if (currentLine == 1)
                    {
                        moveToNewLinePosX = TrafficManager.instance.LinesT[0].position.x;
                        dir = -1;
                    }
                    else if (currentLine == 2)
                    {
                        moveToNewLinePosX = TrafficManager.instance.LinesT[3].position.x;
                        dir = 1;
                    }
                    else if (currentLine == 3)
                    {
                        moveToNewLinePosX = TrafficManager.instance.LinesT[2].position.x;
                        dir = -1;
                    }
                    else
                    {
                        return;
                    }

                    moveToNewLine = true;

                    Debug.Log(string.Format("текущая позиция {0} | новая позиция {1}", (_transform.position.x + dir * tempMoveVector.x), moveToNewLinePosX));
                }
            }

            if (!moveToNewLine)
            {
                Vector3 tempPos = _transform.position;

                if (tempPos.x.Equals(moveToNewLinePosX))
                {
                    Debug.Log("уиииии");

                    speedZ++;
                }
            }

            if (moveToNewLine)
            {
                tempMoveVector.x =
                        Mathf.Clamp(Mathf.Lerp(
                                (_transform.position.x) + dir * tempMoveVector.x, moveToNewLinePosX, BikeController.instance.GetDelta()) - _transform.position.x,
                        0, 0.01f);


                if (tempMoveVector.x.Equals(moveToNewLinePosX))
                {
                    moveToNewLine = false;
                }
            }
        }
        else if (isOops && speedZ >= speedZStart)
        {
            isOops = false;
            speedZ = speedZStart;
        }
    }

    /// <summary>
    /// A car is sent back when it is more than distanceOffTo ahead of the bike or more than
    /// distanceOffBack behind it; an inactive car is left alone.
    /// </summary>
    void CheckOff()
    {
        if (gameObject.activeSelf)
        {
            if (_transform.position.z > (BikeController.instance.transform.position.z + TrafficManager.instance.distanceOffTo)
                || _transform.position.z < (BikeController.instance.transform.position.z - TrafficManager.instance.distanceOffBack))
            {
                TrafficManager.instance.CarOff(this);
            }
        }
    }

    public void ChangeColor()
    {
        ChangeColor(randomColors[Random.Range(0, randomColors.Count)]);
    }

    /// <summary>
    /// One copy of the first renderer's coloured material is made and kept, then placed in the
    /// coloured slot of every renderer, so all parts share one material and colour.
    /// idColoredMaterial[i] names the slot for meshRenderers[i].
    /// </summary>
    public void ChangeColor(Color _newColor)
    {
        if (idColoredMaterial.Length > 0 && meshRenderers.Length > 0)
        {
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                if (tempMaterial == null && meshRenderers[i].materials[idColoredMaterial[i]] != null)
                {
                    tempMaterial = new Material(meshRenderers[i].materials[idColoredMaterial[i]]);
                }

                if (tempMaterial != null)
                {
                    tempMaterial.color = _newColor;
                    // materials hands out a copy of the array, so the copy is changed and set back.
                    Material[] _materials = meshRenderers[i].materials;
                    _materials[idColoredMaterial[i]] = tempMaterial;
                    meshRenderers[i].materials = _materials;
                    meshRenderers[i].materials[idColoredMaterial[i]].color = _newColor;
                }
            }
        }
    }

    /// <summary>
    /// Each call takes one off speedZ; _value is not read.
    /// </summary>
    public void Oops(string _value)
    {
        if (!isOops && !moveToNewLine)
        {
            isOops = true;
        }

        // The car slows to a stop behind the bike, never into reverse.
        if (isOops && speedZ > 0)
        {
            speedZ--;
        }
    }

    /// <summary>
    /// _value must be a TypeEvent name, or Enum.Parse throws. Scoring needs the bike to enter the
    /// trigger while behind the car and leave it while ahead; after one award canScore stays false
    /// until Init.
    /// </summary>
    public void WoW(string _value)
    {
        if (canScore)
        {
            switch ((SendMessager.TypeEvent)System.Enum.Parse(typeof(SendMessager.TypeEvent), _value))
            {
                case SendMessager.TypeEvent.OnTriggerEnter:

                    if (!isWoW)
                    {
                        if (BikeController.instance.transform.position.z < transform.position.z)
                        {
                            isWoW = true;
                        }
                    }

                    break;
                case SendMessager.TypeEvent.OnTriggerExit:
                    if (isWoW)
                    {
                        if (BikeController.instance.transform.position.z > transform.position.z)
                        {
                            MissionManager.instance.AddScore(100);
                            canScore = false;
                        }

                        isWoW = false;
                    }

                    break;

                case SendMessager.TypeEvent.OnTriggerStay:
                    break;

                case SendMessager.TypeEvent.OnCollisionEnter:
                    break;
                case SendMessager.TypeEvent.OnCollisionExit:
                    break;
                case SendMessager.TypeEvent.OnCollisionStay:
                    break;
                default:
                    break;
            }
        }
    }
}
