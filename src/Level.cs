/*
 * Holds one level's state: availability, completion and stars are read-only from outside and
 * change only through the Update overloads, each of which sets just the fields it takes and leaves
 * the rest as they were.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level
{

    public Level(bool available, bool completed, int stars, bool visited)
    {
        Update(available, completed, stars, visited);
    }

    /// <summary>
    /// Not set by the constructor, so it stays null until a caller assigns a list.
    /// </summary>
    public List<int> transitions;

    private bool _available;

    public bool available
    {
        get
        {
            return _available;
        }
    }

    private bool _completed;

    public bool completed
    {
        get
        {
            return _completed;
        }
    }

    private int _stars;

    public int stars
    {
        get
        {
            return _stars;
        }
    }

    public bool visited;

    public void Update(bool available, bool completed, int stars, bool visited)
    {
        _available = available;
        _completed = completed;
        _stars = stars;
        this.visited = visited;
    }

    public void Update(bool available, bool completed, int stars)
    {
        _available = available;
        _completed = completed;
        _stars = stars;
    }

    public void Update(bool available, bool completed)
    {
        _available = available;
        _completed = completed;
    }

    public void Update(bool available)
    {
        _available = available;
    }

}
