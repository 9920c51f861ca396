// Does the host's part that Unity's scene files would: builds the ride and garage scenes in code from
// the game's own classes, with the values and wiring an inspector would hold and blank placeholder art.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class Scenes
{
    /// <summary>Endless mode for -1, else mission level _level; returns the started scene root.</summary>
    public static GameObject Ride(int _level = -1)
    {
        // currentMode -1 means endless and 0 means a mission. Only a mission sets LevelManager's
        // 0-based currentLevel, and its table holds four levels, so only 0 to 3 name one.
        MissionManager.currentMode = _level < 0 ? -1 : 0;
        if (_level >= 0) LevelManager.instance.currentLevel = _level;
        var _root = new GameObject("Ride");
        // The root is built inactive, so no Awake or OnEnable runs on a half-wired component.
        // Start activates it once every reference is set, as a loaded scene would be.
        _root.SetActive(false);
        var _t = _root.transform;

        // The true flag gives UI objects a RectTransform.
        var _ui = Obj("Canvas", _t, true);
        var _game = _ui.AddComponent<GameCanvasScript>();
        // Alpha 1 makes the panel visible and clickable; see Group.
        _game.TopPanel = Group("TopPanel", _ui.transform, 1);
        var _top = _game.TopPanel.transform;
        _game.BottomPanel = Group("BottomPanel", _ui.transform, 1);
        var _bottom = _game.BottomPanel.transform;
        _game.brokenGlass = Img("BrokenGlass", _ui.transform);
        // The broken-glass overlay starts hidden.
        _game.brokenGlass.enabled = false;
        _game.skyboxes = new[] { Mat("Skybox_1"), Mat("Skybox_2"), Mat("Skybox_3") };
        _game.loadingPopup = Group("LoadingPopup", _ui.transform, 1);
        Txt("Loading", _game.loadingPopup.transform, "LOADING");
        Button("Menu", _top).onClick.AddPersistentListener(_game.UnloadLocation);

        // Alpha 0 leaves the popup hidden, non-interactable and not blocking raycasts. So "click
        // Continue" reports it blocked until Game.ShowFinish turns all three on.
        _game.finishPopup = Group("FinishPopup", _ui.transform, 0);
        _game.finishText = Txt("Result", _game.finishPopup.transform);
        var _continue = Button("Continue", _game.finishPopup.transform);
        _continue.onClick.AddPersistentListener(() => _game.Continue(true));
        var _timer = Obj("ContinueTimer", _game.finishPopup.transform, true).AddComponent<Timer>();
        _timer.text = Txt("TimerText", _timer.transform);
        _timer.slider = Obj("TimerSlider", _timer.transform, true).AddComponent<Slider>();
        // Once the timer's timeOffEvent fires, Continue is disabled and a click reports it as not
        // interactable.
        _timer.timeOffEvent.AddPersistentListener(() => _continue.interactable = false);
        _game.continueTimer = _timer;

        var _mission = Obj("MissionManager", _t).AddComponent<MissionManager>();
        _mission.bikeSpeed = Txt("Speed", _top);
        _mission.bikeDistance = Txt("Distance", _top);
        _mission.bikeTime = Txt("Time", _top);
        _mission.scoreText = Txt("Score", _top, "0");
        // The two "plus" texts start at alpha 0, invisible until something raises their alpha.
        _mission.scoreTextPlus = Txt("ScorePlus", _top, "", 0);
        _mission.timeTextPlus = Txt("TimePlus", _top, "", 0);
        _mission.panelMission = Obj("MissionPanel", _bottom, true);
        var _panel = _mission.panelMission.transform;
        _mission.progressText = Txt("Progress", _panel);
        _mission.missionText = Txt("MissionText", _panel, "", 0);
        _mission.missionScore = Txt("MissionScore", _panel, "", 0);
        var _slider = Obj("DistanceSlider", _panel, true);
        _mission.distanceSlider = _slider.AddComponent<Slider>();
        // The cast holds because Obj with the UI flag creates a RectTransform.
        _mission.distanceSliderHandler = (RectTransform)Obj("Handle", _slider.transform, true).transform;
        _mission.points = new[] { Img("Point_1", _slider.transform), Img("Point_2", _slider.transform), Img("Point_3", _slider.transform) };

        var _bike = Obj("Bike", _t);
        _bike.AddComponent<Rigidbody>();
        // The bike box is 1 wide, 1 high and 2 long, lifted 0.5 so it rests on y 0. It is solid
        // and carries the Rigidbody, so the car triggers can fire on it.
        Box(_bike, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 2), false);
        var _controller = _bike.AddComponent<BikeController>();
        _controller.currentTypeUpdate = BikeController.TypeUpdate.FixedUpdate;
        var _camera = Obj("Camera", _bike.transform);
        // The camera is a child of the bike, 2 up and 5 behind it.
        _camera.transform.localPosition = new Vector3(0, 2, -5);
        _camera.AddComponent<Camera>();
        _game.blur = _camera.AddComponent<PostEffectsBase>();
        _controller.myCamera = _camera.transform;
        _controller.main = Obj("Main", _bike.transform).transform;
        _controller.bikes = new GameObject[3];
        // Three models, one per bike id, matching the three start values in BikeStats. No picker
        // is bound in the ride.
        for (int i = 0; i < 3; i++) _controller.bikes[i] = Model("Bike_" + i, _controller.main, null);
        _controller.hands = new Material[5];
        // Five hand materials; "show" prints the name of the hands mesh's material.
        for (int i = 0; i < 5; i++) _controller.hands[i] = Mat("Hands_" + i);
        _controller.handsMesh = Obj("Hands", _controller.main).AddComponent<SkinnedMeshRenderer>();
        _controller.ps = Obj("Particles", _bike.transform).AddComponent<ParticleSystem>();
        _controller.engineSound = Sound("EngineSound", _bike.transform);

        var _map = Obj("Map", _t).AddComponent<EndlessMap>();
        _map.startMap = Obj("Start", _map.transform).transform;
        _map.carsParent = Obj("Cars", _map.transform).transform;
        _map.parts = new EndlessMap.Part[3];
        for (int i = 0; i < 3; i++)
        {
            var _road = Obj("Road_" + i, _map.transform).transform;
            // Road part i sits at z = i*200 with its start at -100 and its end at +100 local. The
            // parts therefore span -100..100, 100..300 and 300..500, and each end meets the next
            // start.
            _road.localPosition = new Vector3(0, 0, i * 200);
            _map.parts[i] = new EndlessMap.Part { main = _road, start = At("Start", _road, -100), end = At("End", _road, 100), trafficSpawner = At("Spawner", _road, 0) };
        }

        var _traffic = Obj("Traffic", _t).AddComponent<TrafficManager>();
        _traffic.LinesT = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            _traffic.LinesT[i] = Obj("Line_" + i, _traffic.transform).transform;
            // The lane x positions come out as -7.5, -2.5, 2.5 and 7.5: four lanes 5 apart,
            // centred on the road.
            _traffic.LinesT[i].localPosition = new Vector3(i * 5 - 7.5f, 0, 0);
        }
        var _prefabs = Obj("Prefabs", _t);
        // The prefab holder is inactive, so the car templates under it run no scripts.
        _prefabs.SetActive(false);
        _traffic.carPrefabs = new[] { Car(0, _prefabs.transform), Car(1, _prefabs.transform) };

        // Five crash sounds, named "SndCrash (1)" to "SndCrash (5)". NTSound.GetSound finds a
        // sound by its object name.
        for (int i = 1; i <= 5; i++) Sound(string.Format("SndCrash ({0})", i), _t);
        return Start(_root);
    }

    public static GameObject Garage()
    {
        var _root = new GameObject("Garage");
        _root.SetActive(false);
        var _t = _root.transform;
        Obj("Settings", _t).AddComponent<GameSettings>();
        // "SndBuy" is likewise found by its object name.
        Sound("SndBuy", _t);
        var _ui = Obj("Canvas", _t, true).transform;
        var _garage = Obj("GarageScript", _t).AddComponent<GarageScript>();
        var _shop = Obj("Shop", _t).AddComponent<Shop>();

        // Only the stats panel starts visible. The other Group panels start hidden and take no
        // clicks.
        _shop.panelTopUpgrades = Group("PanelUpgrades", _ui, 0);
        _shop.panelStats = Group("PanelStats", _ui, 1);
        _shop.panelTopColors = Group("PanelTopColors", _ui, 0);
        _shop.panelColors = Group("PanelColors", _ui, 0);
        // Only interactable is set and blocksRaycasts stays false, so Program.Click still reports
        // anything under this panel as blocked.
        _shop.panelColors.interactable = true;
        _shop.panelTopVinils = Group("PanelVinils", _ui, 0);
        // The vinyl panel and its top panel are one object.
        _shop.panelVinils = _shop.panelTopVinils.gameObject;
        _shop.panelTopHands = Group("PanelHands", _ui, 0);
        string[] _tabs = { "Tab_Upgrades", "Tab_Colors", "Tab_Vinils", "Tab_Hands" };
        _shop.Buttons = new Button[4];
        _shop.ButtonsOn = new Sprite[4];
        _shop.ButtonsOff = new Sprite[4];
        // The loop keeps Buttons, ButtonsOn and ButtonsOff in tab order, and each tab starts with
        // its off sprite.
        for (int i = 0; i < 4; i++)
        {
            _shop.Buttons[i] = Button(_tabs[i], _ui);
            _shop.ButtonsOn[i] = Art(_tabs[i] + "_on");
            _shop.ButtonsOff[i] = Art(_tabs[i] + "_off");
            _shop.Buttons[i].GetComponent<Image>().sprite = _shop.ButtonsOff[i];
        }
        _shop.panelBuy = Group("BuyPopup", _ui, 0);
        _shop.panelBuy_cost = Txt("Cost", _shop.panelBuy.transform);
        _shop.panelBuy_btnOk = Button("Ok", _shop.panelBuy.transform);
        _shop.panelBuy_btnCancel = Button("Cancel", _shop.panelBuy.transform);

        // The picker sits under the hidden colours panel, but its object is active, so Find in the
        // "pick" command reaches it without opening the panel.
        var _picker = Obj("ColorPicker", _shop.panelColors.transform, true).AddComponent<ColorPicker>();
        _garage.picker = _picker;
        _garage.bikes = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            _garage.bikes[i] = Model("Bike_" + i, _t, _picker);
            // Every garage bike starts inactive.
            _garage.bikes[i].SetActive(false);
        }
        // Upgrade item names for rows 0, 1 and 2, in the same order as gas, control and brake in
        // BikeStats.
        string[] _stats = { "up_gas", "up_control", "up_brake" };
        _garage.listBikeParams = new BikeStatParam[3];
        for (int i = 0; i < 3; i++)
        {
            var _row = Obj("Row_" + i, _shop.panelTopUpgrades.transform, true).AddComponent<BikeStatParam>();
            _row.id = i;
            _row.slider = _row.gameObject.AddComponent<Slider>();
            _row.textName = Txt("Name", _row.transform);
            _row.textCount = Txt("Count", _row.transform);
            _row.textCountMax = Txt("CountMax", _row.transform);
            _garage.listBikeParams[i] = _row;
            var _up = Item(_stats[i], _row.transform);
            _up.isUpgradable = true;
            _up.useWindowBuy = false;
            // A count of 5 matches the five upgrades each stat takes in BikeStats.
            _up.count = 5;
            // Each pass needs its own copy. Otherwise the lambda captures the loop's single i, and
            // after the loop every row would call Add(3).
            int _id = i;
            _up.eventUnlock.AddPersistentListener(() => _row.Add(_id));
        }

        var _bikes = Obj("BikeButtons", _ui, true).transform;
        for (int i = 0; i < 3; i++)
        {
            int _id = i;
            // Only the first bike starts unlocked.
            Item("bike_" + i, _bikes).isUnlock = i == 0;
            // GetChild(i) is the button Item just added, since each pass adds exactly one child to
            // BikeButtons, in order.
            _bikes.GetChild(i).GetComponent<Button>().onClick.AddPersistentListener(() => _garage.SetBike(_id));
        }
        var _hands = new ShopButton[5];
        for (int i = 0; i < 5; i++)
        {
            int _id = i;
            _hands[i] = Item("hand_" + i, _shop.panelTopHands.transform);
            _hands[i].isUnlock = i == 0;
            _hands[i].changeImage = true;
            _hands[i].spriteOn = Art("hand_on");
            _hands[i].spriteOff = Art("hand_off");
            _hands[i].eventUnlock.AddPersistentListener(() => _garage.SetHand(_id));
        }
        // Every hand button gets the same five-element array, itself included.
        foreach (var _hand in _hands) _hand.buttonsOff = _hands;
        // Unlocking the colour item calls SetColor.
        Item("color", _shop.panelColors.transform).eventUnlock.AddPersistentListener(_garage.SetColor);

        var _wheel = Img("ColorWheel", _shop.panelColors.transform);
        _wheel.sprite = Art("wheel");
        // The wheel's centre sits at screen point (400, 300) and the wheel is 200 by 200. The knob
        // starts on that centre, so "drag Knob x y" sends its pointer-down at (400, 300).
        _wheel.transform.position = new Vector3(400, 300);
        _wheel.rectTransform.sizeDelta = new Vector2(200, 200);
        var _knob = Img("Knob", _wheel.transform);
        _knob.transform.localPosition = Vector3.zero;
        _knob.rectTransform.sizeDelta = new Vector2(10, 10);
        // MyColorPicker goes on the knob, with the wheel as its image and the knob as its picker.
        var _drag = _knob.gameObject.AddComponent<MyColorPicker>();
        _drag.image = _wheel;
        _drag.picker = _knob;
        var _swatch = Img("Swatch", _shop.panelColors.transform).gameObject.AddComponent<MaterialColorToImage>();
        _swatch.image = _swatch.GetComponent<Image>();
        _swatch.material = Mat("Paint");
        _swatch.material.color = new Color(0.2f, 0.4f, 0.8f);

        Button("Clear", _ui).onClick.AddPersistentListener(_garage.Clear);
        // The enum values give the names "Reward_money" and "Reward_life".
        foreach (var _type in new[] { RewardButton.TypeReward.money, RewardButton.TypeReward.life })
        {
            var _button = Button("Reward_" + _type, _ui);
            var _reward = _button.gameObject.AddComponent<RewardButton>();
            _reward.currentTypeReward = _type;
            _reward.timer = true;
            _reward.button = _button;
            _reward.imgMain = _button.GetComponent<Image>();
            _reward.imgFill = Img("Fill", _button.transform);
            _reward.text = Txt("Text", _button.transform);
            _button.onClick.AddPersistentListener(_reward.Reset);
        }
        // The names come out as "Toggle_Alpha" and "Toggle_SpriteSwap", and each toggle starts on.
        foreach (var _mode in new[] { ToggleButton.ToggleMode.Alpha, ToggleButton.ToggleMode.SpriteSwap })
        {
            var _toggle = Img("Toggle_" + _mode, _ui).gameObject;
            _toggle.AddComponent<Toggle>().isOn = true;
            var _look = _toggle.AddComponent<ToggleButton>();
            _look.toggleMode = _mode;
            _look.spriteOn = Art("toggle_on");
            _look.spriteOff = Art("toggle_off");
        }
        return Start(_root);
    }

    /// <summary>Activates the scene as Unity loads it and runs its first frame, so Start has run before any input.</summary>
    static GameObject Start(GameObject _root)
    {
        _root.SetActive(true);
        // 1/60 s is one frame at the program's 60 frames a second.
        Engine.Step(1f / 60f);
        return _root;
    }

    static GameObject Obj(string _name, Transform _parent, bool _ui = false)
    {
        var _g = _ui ? new GameObject(_name, typeof(RectTransform)) : new GameObject(_name);
        _g.transform.parent = _parent;
        return _g;
    }

    static Transform At(string _name, Transform _parent, float _z)
    {
        var _g = Obj(_name, _parent).transform;
        _g.localPosition = new Vector3(0, 0, _z);
        return _g;
    }

    static CanvasGroup Group(string _name, Transform _parent, float _alpha)
    {
        var _group = Obj(_name, _parent, true).AddComponent<CanvasGroup>();
        _group.alpha = _alpha;
        // Both flags follow alpha: 0 gives a hidden panel that takes no clicks, and 1 a visible
        // one that does.
        _group.interactable = _group.blocksRaycasts = _alpha > 0;
        return _group;
    }

    static Text Txt(string _name, Transform _parent, string _text = "", float _alpha = 1)
    {
        var _label = Obj(_name, _parent, true).AddComponent<Text>();
        _label.text = _text;
        // The text is white, and alpha 0 hides it.
        _label.color = new Color(1, 1, 1, _alpha);
        return _label;
    }

    static Image Img(string _name, Transform _parent) => Obj(_name, _parent, true).AddComponent<Image>();

    static Button Button(string _name, Transform _parent)
    {
        // The Image is added first so each button has a graphic, which "show" also lists.
        var _g = Img(_name, _parent).gameObject;
        return _g.AddComponent<Button>();
    }

    /// <summary>A shop button with its cost Text under a parent, lock Image and count Text.</summary>
    static ShopButton Item(string _itemName, Transform _parent)
    {
        // Every shop item has children named Cost, Lock and Count, so these names repeat across
        // items.
        var _button = Button(_itemName, _parent);
        var _item = _button.gameObject.AddComponent<ShopButton>();
        _item.itemName = _itemName;
        _item.itemCost = Txt("Cost", Obj("CostPanel", _button.transform, true).transform);
        _item.itemLock = Img("Lock", _button.transform);
        _item.itemCount = Txt("Count", _button.transform);
        return _item;
    }

    static Material Mat(string _name) => new Material(Shader.Find("Standard")) { name = _name };

    static Sprite Art(string _name)
    {
        // Each sprite is a blank 64 by 64 texture with a centred pivot; only the name tells
        // sprites apart.
        var _sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        _sprite.name = _name;
        return _sprite;
    }

    static NTSound Sound(string _name, Transform _parent)
    {
        var _g = Obj(_name, _parent);
        // 44100 samples at 44100 Hz, mono, make a one-second clip. NTSound reads this AudioSource
        // in its Awake.
        _g.AddComponent<AudioSource>().clip = AudioClip.Create(_name, 44100, 1, 44100, false);
        return _g.AddComponent<NTSound>();
    }

    /// <summary>A bike model painted through ColoredObject, bound to the picker when one is given.</summary>
    static GameObject Model(string _name, Transform _parent, ColorPicker _picker)
    {
        var _g = Obj(_name, _parent);
        var _renderer = _g.AddComponent<MeshRenderer>();
        _renderer.material = Mat(_name + "_paint");
        var _colored = _g.AddComponent<ColoredObject>();
        // A null picker leaves the model unbound. materialID 0 picks the renderer's first
        // material.
        _colored.picker = _picker;
        _colored.renderers = new Renderer[] { _renderer };
        _colored.materialID = new[] { 0 };
        return _g;
    }

    static void Box(GameObject _g, Vector3 _center, Vector3 _size, bool _trigger)
    {
        var _box = _g.AddComponent<BoxCollider>();
        _box.center = _center;
        _box.size = _size;
        _box.isTrigger = _trigger;
    }

    /// <summary>A car prefab: body, a wide trigger that scores the overtake and a front trigger that slows it.</summary>
    static GameObject Car(int _id, Transform _parent)
    {
        var _car = Obj("Car_" + _id, _parent);
        _car.tag = "Car";
        // The body box is 2 wide, 1.5 high and 4 long, so it spans local z -2 to 2.
        Box(_car, new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 4), false);
        var _body = Obj("Body", _car.transform).AddComponent<MeshRenderer>();
        _body.material = Mat("CarPaint_" + _id);
        var _script = _car.AddComponent<CarScript>();
        _script.id = _id;
        _script.idColoredMaterial = new[] { 0 };
        _script.meshRenderers = new[] { _body };
        // WowTrigger is centred on the car and spans x -3 to 3 and z -4 to 4. FrontTrigger sits at
        // z -4.5 with length 5, so it spans z -7 to -2, just off the body's -z end.
        foreach (var (_name, _method, _z, _size) in new[] { ("WowTrigger", "WoW", 0f, new Vector3(6, 1.5f, 8)), ("FrontTrigger", "Oops", -4.5f, new Vector3(1.5f, 1.5f, 5)) })
        {
            var _trigger = At(_name, _car.transform, _z).gameObject;
            Box(_trigger, new Vector3(0, 0.75f, 0), _size, true);
            // Each trigger forwards its events to the car's WoW or Oops method through
            // SendMessage, passing the event name.
            var _messager = _trigger.AddComponent<SendMessager>();
            _messager.target = _car;
            _messager.method = _method;
        }
        return _car;
    }
}
