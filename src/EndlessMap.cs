/*
 * Keeps the road endless by leapfrogging segments. On each fixed step, once the target passes the
 * end of the current segment, that segment moves ahead of the others and the next one becomes
 * current, wrapping round. The target is the bike unless set otherwise, and TypeMove tells the
 * bike whether it or this map moves forward.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessMap : MonoBehaviour {

    public Transform startMap;
    public Transform carsParent;
    public Part[] parts;

    public float distance;

    private int currentPart = 0;

    private bool canChange;

    public Transform target;

    private static EndlessMap _instance;

    public List<MonoBehaviour> Listeners = new List<MonoBehaviour>();

    public TypeMove currentTypeMove = TypeMove.map;

    public static EndlessMap instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EndlessMap>();
            }

            return _instance;
        }
    }

    [System.Serializable]
    public struct Part
    {
        public Transform main;
        public Transform start;
        public Transform end;
        public Transform trafficSpawner;
    }

    public enum TypeMove
    {
        player,
        map
    }

    private Vector3 TempNextPos = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        canChange = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        if (target == null && BikeController.instance != null) {
            target = BikeController.instance.transform;
        }

        if (target)
        {
            // Only the current segment is checked, so at most one segment moves per step.
            if (target.position.z > parts[currentPart].end.position.z)
            {
                canChange = false;

                ChangePosition();
            }
        }
    }

    Vector3 GetNextPos()
    {
        // Segments are assumed to be the same length, so the jump is one length times their count,
        // e.g. 3 segments of 200 move one 600 ahead; x and y stay where the segment is.
        TempNextPos = parts[currentPart].main.position;
        TempNextPos.z = parts[currentPart].main.position.z + ((parts[currentPart].end.position.z - parts[currentPart].start.position.z) * parts.Length);

        return TempNextPos;
    }

    void ChangePosition()
    {
        parts[currentPart].main.position = GetNextPos();

        // After the last segment the index goes back to 0.
        if (currentPart < (parts.Length - 1))
        {
            currentPart++;
        }
        else
        {
            currentPart = 0;
        }

        canChange = true;
    }

    /// <summary>
    /// Previous segment index with wrap-around, e.g. with 3 segments, 0 gives 2.
    /// </summary>
    int GetLastID()
    {
        return currentPart - 1 < 0 ? parts.Length - 1 : currentPart - 1;
    }

    public void Spawn(string _input)
    {
        int lastPart = GetLastID();

        if (TrafficManager.instance) {
        }
    }
}
