/*
 * Drives the ride through xUnit tests: throttle, steering and braking, the moving road and
 * traffic, close-pass scoring, the crash, continue and countdown flow, and each level's mission.
 * Tests call Scenes.Ride() for the endless mode or Scenes.Ride(n) for a level, pass steps such as
 * "axis Vertical 1" to Do, then read labels, panel alphas and BikeController.instance. Quiet stops
 * the traffic spawner so that the only cars are those Car places.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class RideTests : Scene
{
    static BikeController Bike => BikeController.instance;
    static string Txt(string _name) => Get<Text>(_name).text;
    /// <summary>
    /// Takes the number before the first space or slash: "105 km/h" gives 105 and "54.0 s" gives
    /// 54.
    /// </summary>
    static float Num(string _name) => float.Parse(Txt(_name).Split(' ', '/')[0]);
    static float Alpha(string _name) => Get<CanvasGroup>(_name).alpha;
    static CarScript[] Cars() => Object.FindObjectsOfType<CarScript>();

    static TrafficManager Quiet()
    {
        var _traffic = Get<TrafficManager>("Traffic");
        _traffic.enabled = false;
        return _traffic;
    }

    /// <summary>A car of prefab 0 driving the bike's way, placed as TrafficManager places one.</summary>
    static CarScript Car(float _x, float _z, float _speed = 0)
    {
        var _car = Object.Instantiate(TrafficManager.instance.carPrefabs[0], new Vector3(_x, 0, _z), Quaternion.Euler(0, 180, 0)).GetComponent<CarScript>();
        _car.transform.parent = EndlessMap.instance.carsParent;
        _car.Init(_speed, 2);
        return _car;
    }

    static GameObject Block(float _z, string _tag = "Untagged")
    {
        var _block = new GameObject("Block") { tag = _tag };
        _block.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        _block.transform.position = new Vector3(0, 0, _z);
        _block.transform.parent = EndlessMap.instance.carsParent;
        return _block;
    }

    /// <summary>
    /// 3.5 s covers the 3.2 s after placing the car by which the crash test sees the lost popup
    /// fully shown.
    /// </summary>
    static void Crash()
    {
        Car(0, 12);
        Do("wait 3.5");
    }

    static StringWriter Capture()
    {
        var _out = new StringWriter();
        Console.SetOut(_out);
        return _out;
    }

    [Fact]
    public void RideAcceleratesSteersBrakesAndCoasts()
    {
        Scenes.Ride();
        Quiet();
        // 12 s of full throttle reach the default top of 90 km/h, with an engine pitch of 1.8.
        Do("axis Vertical 1", "wait 12");
        Assert.Equal("90 km/h", Txt("Speed"));
        Assert.Matches(@"^\d+\.\d km$", Txt("Distance"));
        Assert.NotEqual("0.0 km", Txt("Distance"));
        Assert.Equal(1.8f, Bike.engineSound.audio.pitch, 3);
        // Half a second of right steering moves the bike past x 1, tilts its body about z and
        // shifts the camera right.
        Do("axis Horizontal 1", "wait 0.5");
        Assert.True(Bike.transform.position.x > 1);
        Assert.NotEqual(0f, Bike.main.eulerAngles.z);
        Assert.True(Bike.myCamera.localPosition.x > 0);
        // One coasting second loses _coasted from 90; one braking second must then lose over ten
        // times that.
        Do("axis Horizontal 0", "axis Vertical 0", "wait 1");
        float _coasted = 90 - Bike.speedZ, _speed = Bike.speedZ;
        Do("axis Vertical -1", "wait 1");
        Assert.True(_speed - Bike.speedZ > 10 * _coasted && _coasted > 0);
        // After 3 more braking seconds the speed is under 10, and a second of left steering leaves
        // x exactly as it was.
        Do("wait 3");
        float _x = Bike.transform.position.x;
        Do("axis Horizontal -1", "wait 1");
        Assert.Equal(_x, Bike.transform.position.x);
        Assert.True(Bike.speedZ < 10);
    }

    [Fact]
    public void RideStepsOnUpdateCoverTheSameGroundAtAnyFrameRate()
    {
        Scenes.Ride();
        Quiet();
        Bike.currentTypeUpdate = BikeController.TypeUpdate.Update;
        var _car = Car(7.5f, 500, 40);
        Do("axis Vertical 1", "wait 12");
        // The map moves, not the bike: at 90 km/h it goes back 45 a second and the speed-40 car 20
        // forward, both half their speed, and 60 or 30 steps per second must agree.
        var _map = Get<Transform>("Map");
        (float, float) Moved(int _fps)
        {
            float _bike = _map.position.z, _carZ = _car.transform.localPosition.z;
            for (int i = 0; i < _fps; i++) Engine.Step(1f / _fps);
            return (_map.position.z - _bike, _car.transform.localPosition.z - _carZ);
        }
        var (_bike60, _car60) = Moved(60);
        var (_bike30, _car30) = Moved(30);
        Assert.Equal(-45, _bike60, 1);
        Assert.Equal(_bike60, _bike30, 1);
        Assert.Equal(20, _car60, 1);
        Assert.Equal(_car60, _car30, 1);
    }

    [Fact]
    public void PassedRoadSegmentMovesToTheFarEnd()
    {
        Scenes.Ride();
        Quiet();
        // The bike stays at z 0; the passed Road_0 is expected at 600 while Road_1 is still at
        // 200, and 4 s later Road_1 at 800.
        Do("axis Vertical 1", "wait 6");
        Assert.Equal(0f, Bike.transform.position.z);
        Assert.Equal(600f, Get<Transform>("Road_0").localPosition.z);
        Assert.Equal(200f, Get<Transform>("Road_1").localPosition.z);
        Do("wait 4");
        Assert.Equal(800f, Get<Transform>("Road_1").localPosition.z);
    }

    [Fact]
    public void TrafficSpawnsWavesInLanesAheadWithoutStacking()
    {
        Scenes.Ride();
        // With traffic on, 6 s give 1 to 4 cars; a second later each lies within 0.5 of its lane's
        // x, over 100 ahead and tinted off white, and only cars in lanes above 1 have moved
        // forward.
        Do("axis Vertical 1", "wait 6");
        var _cars = Cars();
        Assert.InRange(_cars.Length, 1, 4);
        var _lanes = Get<TrafficManager>("Traffic").LinesT;
        var _z = _cars.Select(_car => _car.transform.localPosition.z).ToArray();
        Do("wait 1");
        for (int i = 0; i < _cars.Length; i++)
        {
            Assert.InRange(_cars[i].transform.position.x - _lanes[_cars[i].currentLine].position.x, -0.5f, 0.5f);
            Assert.True(_cars[i].transform.position.z > 100);
            Assert.NotEqual(Color.white, _cars[i].meshRenderers[0].materials[0].color);
            Assert.Equal(_cars[i].currentLine > 1, _cars[i].transform.localPosition.z > _z[i]);
        }
        // Ten forced spawns must not stack: no two cars may be within both 2 in x and 4 in z.
        for (int i = 0; i < 10; i++) TrafficManager.instance.Spawn();
        _cars = Cars();
        foreach (var _a in _cars)
            foreach (var _b in _cars)
                Assert.True(_a == _b || Mathf.Abs(_a.transform.position.x - _b.transform.position.x) > 2 || Mathf.Abs(_a.transform.position.z - _b.transform.position.z) > 4);
    }

    [Fact]
    public void PassingCloseByACarScoresOnce()
    {
        Scenes.Ride();
        Quiet();
        Do("wait 0.1");
        // Passing a car at x 2.5, 10 ahead, shows Score +100 fully opaque while the score label
        // still counts up between 1 and 99, reaching 100 a second later.
        var _car = Car(2.5f, 10, 10);
        Do("axis Vertical 1", "wait 2");
        Assert.Equal("Score +100", Txt("ScorePlus"));
        Assert.Equal(1, Get<Text>("ScorePlus").color.a);
        Assert.InRange(int.Parse(Txt("Score")), 1, 99);
        Do("wait 1");
        Assert.Equal("100", Txt("Score"));
        Assert.Equal(1, MissionManager.instance.missionOvertaking);
        // Put back in front and passed again, the same car adds nothing, so it scores once.
        _car.transform.position = new Vector3(2.5f, 0, 10);
        Do("wait 2");
        Assert.Equal("100", Txt("Score"));
    }

    [Fact]
    public void CarSlowsForTheBikeAhead()
    {
        Scenes.Ride();
        Quiet();
        Do("wait 0.1");
        // A speed-40 car 10 behind the standing bike must slow below 20 within 3 s instead of
        // hitting it.
        var _car = Car(0, -10, 40);
        Do("wait 3");
        Assert.True(Bike.isLife);
        Assert.InRange(_car.speedZ, 0, 19);
    }

    [Fact]
    public void CrashStopsTheBikeAndShowsTheLostPopup()
    {
        Scenes.Ride();
        Quiet();
        var _out = Capture();
        Do("wait 0.1");
        // 1.2 s after a car is placed 12 ahead: a crash sound, both panels at 0, broken glass
        // shown and every car gone.
        Car(0, 12);
        Do("wait 1.2");
        Assert.Contains("Sound: SndCrash (", _out.ToString());
        Assert.Equal(0, Alpha("TopPanel") + Alpha("BottomPanel"));
        Assert.True(Get<Image>("BrokenGlass").enabled);
        Assert.Empty(Cars());
        // Half a second on, the map stays put and the engine pitch is 0, but the lost popup is
        // full only 3.2 s after the car was placed, and its countdown falls with timeScale at 0.
        float _z = Get<Transform>("Map").position.z;
        Do("wait 0.5");
        Assert.Equal(_z, Get<Transform>("Map").position.z);
        Assert.Equal(0, Bike.engineSound.audio.pitch);
        Assert.Equal(0, Alpha("FinishPopup"));
        Do("wait 1.5");
        Assert.Equal(1, Alpha("FinishPopup"));
        Assert.Equal("YOU LOSE", Txt("Result"));
        Assert.Equal(0, Time.timeScale);
        float _left = Num("TimerText");
        Do("wait 0.5");
        Assert.True(Num("TimerText") < _left);
    }

    [Fact]
    public void ContinueSpendsALifeAndResumesTheRide()
    {
        Scenes.Ride();
        Quiet();
        Do("axis Vertical 1", "wait 5", "axis Vertical 0");
        Crash();
        string _distance = Txt("Distance");
        float _z = Get<Transform>("Map").position.z;
        // Continue spends one of 2 lives, restores panels, glass and timeScale 1, and resumes at
        // 20 km/h with the distance kept; with 0 lives it still revives and the count stays 0.
        Do("click Continue", "wait 0.1");
        Assert.Equal(1, GameProfile.instance.life);
        Assert.Equal(2, Alpha("TopPanel") + Alpha("BottomPanel"));
        Assert.False(Get<Image>("BrokenGlass").enabled);
        Assert.Equal(0, Alpha("FinishPopup"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(Bike.isLife);
        Assert.Equal("20 km/h", Txt("Speed"));
        Assert.Equal(_distance, Txt("Distance"));
        Assert.InRange(Get<Transform>("Map").position.z - _z, -2.5f, 0);
        GameProfile.instance.life = 0;
        Crash();
        Do("click Continue");
        Assert.Equal(0, GameProfile.instance.life);
        Assert.True(Bike.isLife);
    }

    [Fact]
    public void ContinueCountdownRunsOutOnce()
    {
        Scenes.Ride();
        Quiet();
        Do("wait 0.1");
        Crash();
        int _fired = 0;
        // After 40 s and a click on the disabled Continue, the listener added after the crash has
        // fired once, lives are still 2 and the popup stays.
        Get<Timer>("ContinueTimer").timeOffEvent.AddListener(() => _fired++);
        Do("wait 20");
        Assert.Equal(0, Get<Slider>("TimerSlider").value);
        Assert.False(Get<Button>("Continue").interactable);
        Do("click Continue", "wait 20");
        Assert.Equal(1, _fired);
        Assert.Equal(2, GameProfile.instance.life);
        Assert.Equal(1, Alpha("FinishPopup"));
    }

    [Fact]
    public void EndlessModeLoadsALocationAndCountsTimeUp()
    {
        GameProfile.instance.selectedBike = 2;
        Scenes.Ride();
        var _canvas = Get<GameCanvasScript>("Canvas");
        // 0.5 s in, one of three locations is loaded with its skybox and the loading popup is
        // mid-fade; by 1.5 s it is gone and lets input through, and Time counts up near 1.5.
        Do("wait 0.5");
        Assert.InRange(_canvas.currentLocation, 0, 2);
        Assert.Same(_canvas.skyboxes[_canvas.currentLocation], RenderSettings.skybox);
        Assert.True(SceneManager.GetSceneByName(Main.sceneLocations[_canvas.currentLocation]).isLoaded);
        Assert.InRange(Alpha("LoadingPopup"), 0.1f, 0.9f);
        Do("wait 1");
        Assert.Equal(0, Alpha("LoadingPopup"));
        Assert.False(Get<CanvasGroup>("LoadingPopup").blocksRaycasts);
        Assert.InRange(Num("Time"), 1.4f, 1.6f);
        Assert.False(MissionManager.instance.panelMission.activeSelf);
        TrafficManager.instance.Spawn();
        Assert.NotEmpty(Cars());
        Assert.All(Cars(), _car => Assert.InRange(_car.speedZ, 50, 70));
    }

    [Fact]
    public void LevelShowsItsMissionThenProgressAndIsLostOnTime()
    {
        Scenes.Ride(0);
        Do("wait 0.5");
        Assert.Equal("Location_1", Main.sceneLocations[Get<GameCanvasScript>("Canvas").currentLocation]);
        Assert.Equal("MISSION", Txt("Progress"));
        Assert.Equal("Get to the finish line before time runs out.", Txt("MissionText"));
        Assert.Equal(1, Get<Text>("MissionText").color.a);
        Do("wait 5.5");
        Assert.Equal("PROGRESS", Txt("Progress"));
        Assert.Equal(0, Get<Text>("MissionText").color.a);
        Assert.True(Get<Slider>("DistanceSlider") && Get<Image>("Point_3"));
        // Level 0's mission text is gone by 6 s; its time counts down, near 54 then, and 55 s of
        // braking run it to 0.0 for a loss.
        Assert.InRange(Num("Time"), 53.5f, 54.5f);
        Do("axis Vertical -1", "wait 55");
        Assert.Equal("0.0 s", Txt("Time"));
        Assert.Equal(1, Alpha("FinishPopup"));
        Assert.Equal("YOU LOSE", Txt("Result"));
    }

    [Fact]
    public void MenuUnloadsTheLocationBehindTheLoadingPopup()
    {
        Scenes.Ride(1);
        Do("wait 1.5");
        var _scene = SceneManager.GetSceneByName("Location_2");
        Assert.True(_scene.isLoaded);
        // Menu fades the loading popup in first; Location_2 stays loaded until the popup is full
        // and blocks input, 1.1 s after the click, and is unloaded then.
        Do("click Menu", "wait 0.5");
        Assert.InRange(Alpha("LoadingPopup"), 0.1f, 0.9f);
        Assert.True(_scene.isLoaded);
        Do("wait 0.6");
        Assert.Equal(1, Alpha("LoadingPopup"));
        Assert.True(Get<CanvasGroup>("LoadingPopup").blocksRaycasts);
        Assert.False(_scene.isLoaded);
    }

    [Fact]
    public void FinishLineCheckpointsAddTimeAndTheGoalWins()
    {
        Scenes.Ride(0);
        Quiet();
        // After 10 s a checkpoint adds 60: 60 - 10 + 60 = 110 left.
        Do("axis Vertical 1", "wait 10");
        Assert.Equal("Time +60", Txt("TimePlus"));
        Assert.InRange(Num("Time"), 109, 111);
        // 17 s more reach the goal with 205 to 225 left from later checkpoints; a win leaves the
        // countdown text empty.
        Do("wait 17");
        Assert.Equal("YOU WIN", Txt("Result"));
        Assert.Equal(1, Alpha("FinishPopup"));
        Assert.InRange(Num("Time"), 205, 225);
        Assert.Equal("", Txt("TimerText"));
    }

    [Fact]
    public void OvertakingMissionCountsAndWinsOnTheGoal()
    {
        Scenes.Ride(1);
        Quiet();
        Do("axis Vertical 1", "wait 6");
        Assert.Equal("Perform a risky overtaking 5 times.", Txt("MissionText"));
        Assert.Equal("Overtaking 0/5", Txt("MissionScore"));
        Assert.Equal(1, Get<Text>("MissionScore").color.a);
        Assert.Equal("---", Txt("Time"));
        // Level 1 wants five risky overtakes with no time, shown as ---; standing cars at x 2.5,
        // 10 to 70 ahead, give 2/5 in 1 s and 5/5 by 4 s, which wins.
        for (int i = 0; i < 5; i++) Car(2.5f, 10 + 15 * i);
        Do("wait 1");
        Assert.Equal("Overtaking 2/5", Txt("MissionScore"));
        Assert.Equal(0, Alpha("FinishPopup"));
        Do("wait 3");
        Assert.Equal("Overtaking 5/5", Txt("MissionScore"));
        Assert.Equal("YOU WIN", Txt("Result"));
    }

    [Fact]
    public void TopSpeedMissionCountsOnlyAtFullSpeed()
    {
        Scenes.Ride(2);
        Quiet();
        var _slider = MissionManager.instance.distanceSlider;
        // Level 2 counts only at full speed: 7 s of throttle do not yet reach it, so progress and
        // distance are 0.
        Do("axis Vertical 1", "wait 7");
        Assert.Equal(0, _slider.value);
        Assert.Equal("0.0 km", Txt("Distance"));
        // Releasing after 9 s freezes progress; 12 s more at full throttle complete it.
        Do("wait 2", "axis Vertical 0", "wait 0.1");
        float _done = _slider.value;
        Assert.True(_done > 0);
        Do("wait 1");
        Assert.Equal(_done, _slider.value);
        Do("axis Vertical 1", "wait 12");
        Assert.Equal(1, _slider.value);
        Assert.Equal("YOU WIN", Txt("Result"));
    }

    [Fact]
    public void OncomingMissionCountsOnlyOnTheLeftSide()
    {
        Scenes.Ride(3);
        Quiet();
        var _slider = MissionManager.instance.distanceSlider;
        // Level 3 counts only left of centre: 4 s right of it leave progress unchanged, steering
        // left raises it by over 0.1, and 14 s more win.
        Do("axis Horizontal 1", "axis Vertical 1", "wait 1", "axis Horizontal 0");
        float _done = _slider.value;
        Do("wait 4");
        Assert.True(Bike.transform.position.x > 0);
        Assert.Equal(_done, _slider.value);
        Do("axis Horizontal -1", "wait 3", "axis Horizontal 0", "wait 2");
        Assert.True(Bike.transform.position.x < 0 && _slider.value > _done + 0.1f);
        Do("wait 14");
        Assert.Equal("YOU WIN", Txt("Result"));
    }

    [Fact]
    public void PooledCarsAreReusedByPrefabIdAndScoreAgain()
    {
        Scenes.Ride();
        Do("axis Vertical 1", "wait 10");
        var _traffic = Quiet();
        // Cars of prefab ids 0 and 1 score 100 each when put in front; after CarOff on all of
        // them, with only prefab 0 left, Spawn must reuse one, and reused cars score again.
        var _pooled = Cars();
        Assert.Contains(_pooled, _car => _car.id == 0);
        Assert.Contains(_pooled, _car => _car.id == 1);
        foreach (var _car in _pooled) _car.transform.position = new Vector3(2.5f, 0, 10);
        Do("wait 2");
        int _score = int.Parse(Txt("Score"));
        Assert.Equal(100 * _pooled.Length, _score);
        foreach (var _car in _pooled) _traffic.CarOff(_car);
        _traffic.carPrefabs = new[] { _traffic.carPrefabs[0] };
        _traffic.Spawn();
        var _cars = Cars();
        Assert.All(_cars, _car => Assert.Equal(0, _car.id));
        Assert.Contains(_cars, _car => _pooled.Contains(_car));
        foreach (var _car in _cars) _car.transform.position = new Vector3(2.5f, 0, 10);
        Do("wait 2");
        Assert.Equal(_score + 100 * _cars.Length, int.Parse(Txt("Score")));
    }

    [Fact]
    public void BelowSpeed40OnlyACarEndsTheRun()
    {
        Scenes.Ride();
        Quiet();
        var _out = Capture();
        Do("wait 0.1");
        // Under 40, a RoadCollider block gives no crash sound, and an untagged one plays it with
        // the bike alive and the top panel shown; above 40 such a block ends the run.
        Block(5, "RoadCollider");
        Do("wait 1");
        Assert.DoesNotContain("SndCrash", _out.ToString());
        Block(5);
        Do("wait 1");
        Assert.Contains("Sound: SndCrash (", _out.ToString());
        Assert.True(Bike.isLife);
        Assert.Equal(1, Alpha("TopPanel"));
        Do("axis Vertical 1", "wait 3");
        Assert.True(Bike.speedZ > 40);
        Block(10);
        Do("wait 2.5");
        Assert.False(Bike.isLife);
        Assert.Equal("YOU LOSE", Txt("Result"));
    }
}
