using UnityEngine;

/// <summary>
/// The level list and the level being played (currentLevel is 0-based).
/// </summary>
public class LevelManager
{
    private static LevelManager _instance = null;

    public static LevelManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelManager();
            }
            return _instance;
        }
    }

    public int currentLevel = 0;

    public LevelInfo currentLevelInfo
    {
        get { return GetLevelInfo(currentLevel); }
    }

    // One level per mission; location and mission numbers start at 1.
    private LevelInfo[] levels = new LevelInfo[]
    {
        new LevelInfo { location = 1, mission = 1, time = 60, distance = 2, points = 3, speed = new Vector2(40, 60), traffic = 1 },
        new LevelInfo { location = 2, mission = 2, overtaking = 5, speed = new Vector2(40, 60), traffic = 2 },
        new LevelInfo { location = 3, mission = 3, time = 90, distance = 1, speed = new Vector2(50, 70), traffic = 1 },
        new LevelInfo { location = 1, mission = 4, time = 90, distance = 1, oneDirection = false, speed = new Vector2(40, 60), traffic = 1 }
    };

    public LevelInfo GetLevelInfo(int _id)
    {
        return levels[_id];
    }
}

/// <summary>
/// Distance is in km of 500 world units; points is the number of checkpoints.
/// </summary>
public class LevelInfo
{
    public int location;
    public int mission;
    public float time;
    public float distance;
    public int points;
    public int overtaking;
    public bool oneDirection = true;
    public Vector2 speed;
    public float traffic;
}
