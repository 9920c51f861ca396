// The host's part: starts a scene and runs the engine stand-in's frame loop at 60 frames a second on
// commands read from standard input (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;

/// <summary>
/// Reads a scene name from the arguments, then passes each line of standard input to Execute until
/// input ends, so a run is a script of commands.
/// </summary>
public static class Program
{
    public static int Main(string[] _args)
    {
        // Setting both cultures to invariant makes the string.Format calls in Show print "0.50"
        // rather than a locale's "0,50". F also passes the invariant culture itself.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // With no arguments FirstOrDefault gives null, which falls to the usage message and exit
        // code 2.
        switch (_args.FirstOrDefault())
        {
            case "garage": Scenes.Garage(); break;
            case "ride": Scenes.Ride(); break;
            // "level 2" starts mission level 2. A missing or non-integer number falls to usage,
            // while "level -1" parses and gives endless mode, as "ride" does.
            case "level" when _args.Length > 1 && int.TryParse(_args[1], out var _level): Scenes.Ride(_level); break;
            default:
                Console.Error.WriteLine("usage: garage | ride | level N");
                return 2;
        }
        for (string _line; (_line = Console.ReadLine()) != null;) Execute(_line);
        // Unity saves the prefs on quit.
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Runs one typed command; a line it can't read is reported and skipped.</summary>
    public static void Execute(string _line)
    {
        // A null separator array splits on whitespace, and RemoveEmptyEntries drops the gaps. So "
        // axis  Vertical 1 " gives three words, and a blank line gives none.
        var _w = _line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // A missing word throws IndexOutOfRangeException and a non-number throws FormatException;
        // the first catch turns both into a "can't read" line.
        float F(int i) => float.Parse(_w[i], CultureInfo.InvariantCulture);
        try
        {
            switch (_w.FirstOrDefault())
            {
                // A line with no words is ignored without a message.
                case null: return;
                case "axis": CrossPlatformInputManager.SetAxis(_w[1], F(2)); return;
                case "wait": Engine.Run(F(1)); return;
                // "pick 1 0 0" sets red. In the ride scene there is no active ColorPicker, so Find
                // throws ArgumentException and the line is reported as unreadable.
                case "pick": Find("ColorPicker").GetComponent<ColorPicker>().CurrentColor = new Color(F(1), F(2), F(3)); return;
                case "show": Show(); return;
                // Find returns the first active object of that name. Several objects share a name
                // (every shop item has a child "Cost"), so which one comes back is not fixed.
                case "click": Click(Find(_w[1])); return;
                // Sends a pointer-down at the object's current position, then one drag event at
                // the given x and y. The handlers are called directly, with no pointer-up and no
                // event-system routing.
                case "drag":
                    var _g = Find(_w[1]);
                    var _data = new PointerEventData { position = _g.transform.position };
                    foreach (var _h in _g.GetComponents<IPointerDownHandler>()) _h.OnPointerDown(_data);
                    _data.position = new Vector2(F(2), F(3));
                    foreach (var _h in _g.GetComponents<IDragHandler>()) _h.OnDrag(_data);
                    return;
            }
        }
        catch (Exception _e) when (_e is FormatException || _e is IndexOutOfRangeException || _e is ArgumentException)
        {
            Console.WriteLine("can't read: " + _line + " (" + _e.Message + ")");
            return;
        }
        catch (Exception _e)
        {
            // As Unity's event system: the exception is logged and the game goes on.
            Debug.LogException(_e);
            return;
        }
        // Reached only when the first word matched no case, as in "jump 3".
        Console.WriteLine("can't read: " + _line);
    }

    /// <summary>The active object of that name.</summary>
    public static GameObject Find(string _name) =>
        Object.FindObjectsOfType<Transform>().Select(_t => _t.gameObject).FirstOrDefault(_g => _g.name == _name)
        ?? throw new ArgumentException("no active object " + _name);

    /// <summary>The event system's click: a Button when interactable, or a Toggle flipped, if no CanvasGroup above blocks it.</summary>
    static void Click(GameObject _g)
    {
        // Walks from the object up to the root. A CanvasGroup anywhere on the way that is not
        // interactable or does not block raycasts stops the click, so a button inside a panel made
        // by Scenes.Group with alpha 0 reports that panel as blocking it.
        for (var _t = _g.transform; _t != null; _t = _t.parent)
        {
            var _group = _t.GetComponent<CanvasGroup>();
            if (_group && (!_group.interactable || !_group.blocksRaycasts))
            {
                Console.WriteLine(_g.name + " is blocked by " + _t.name);
                return;
            }
        }
        // A Button is tried before a Toggle. If an object's Button is disabled but its Toggle is
        // interactable, the Toggle flips.
        var _button = _g.GetComponent<Button>();
        var _toggle = _g.GetComponent<Toggle>();
        if (_button && _button.interactable) _button.onClick.Invoke();
        else if (_toggle && _toggle.interactable) _toggle.isOn = !_toggle.isOn;
        else Console.WriteLine(_g.name + " is not interactable");
    }

    /// <summary>
    /// Builds the full name from the root down, e.g. "Garage/Canvas/Tab_Colors".
    /// </summary>
    static string Path(Transform _t) => _t.parent == null ? _t.name : Path(_t.parent) + "/" + _t.name;

    /// <summary>Prints what the screen shows.</summary>
    static void Show()
    {
        // Only active objects are listed, and an object with none of the checked components prints
        // nothing.
        foreach (var _t in Object.FindObjectsOfType<Transform>())
        {
            var _g = _t.gameObject;
            string _s = "";
            Text _text = _g.GetComponent<Text>();
            Slider _slider = _g.GetComponent<Slider>();
            CanvasGroup _group = _g.GetComponent<CanvasGroup>();
            Image _image = _g.GetComponent<Image>();
            Button _button = _g.GetComponent<Button>();
            Toggle _toggle = _g.GetComponent<Toggle>();
            ColoredObject _colored = _g.GetComponent<ColoredObject>();
            // Each component present adds its own fragment to the object's one line; the Score
            // text made with "0" prints text "0" alpha 1.00.
            if (_text) _s += string.Format(" text \"{0}\" alpha {1:0.00}", _text.text, _text.color.a);
            if (_slider) _s += string.Format(" slider {0:0.00}/{1:0.00}", _slider.value, _slider.maxValue);
            if (_group) _s += string.Format(" alpha {0:0.00}", _group.alpha);
            if (_image) _s += string.Format(" image {0} fill {1:0.00} alpha {2:0.00}{3}", _image.enabled ? "on" : "off", _image.fillAmount, _image.color.a, _image.sprite ? " sprite " + _image.sprite.name : "");
            if (_button) _s += _button.interactable ? " button" : " button disabled";
            if (_toggle) _s += _toggle.isOn ? " toggle on" : " toggle off";
            if (_colored) _s += " colour " + _colored.currentColor;
            // The cast drops z, so draggable objects print only their screen x and y.
            if (_g.GetComponent<IDragHandler>() != null) _s += " at " + (Vector2)_t.position;
            if (_s != "") Console.WriteLine(Path(_t) + ":" + _s);
        }
        // The bike line appears only when a BikeController exists, as in the ride scene.
        var _bike = BikeController.instance;
        if (_bike)
            Console.WriteLine("bike: x {0:0.00} speed {1:0.0} hands {2}", _bike.transform.position.x, _bike.speedZ, _bike.handsMesh.material.name);
        foreach (var _car in Object.FindObjectsOfType<CarScript>())
            Console.WriteLine("car {0}: lane {1} speed {2:0.0} z {3:0.0}", _car.name, _car.currentLine, _car.speedZ, _car.transform.position.z - BikeController.instance.transform.position.z);
    }
}
