/*
 * Shows one bike stat as a shop row. Id 0, 1 and 2 pick gas, control and brake, shown under the
 * names in names with a slider and "value/" plus max text. Add buys an upgrade through the shop,
 * has GarageScript apply it, then redraws the row from the garage's bike info.
 */
using UnityEngine;
using UnityEngine.UI;

public class BikeStatParam : MonoBehaviour
{

    public Slider slider;
    public Text textName;
    public Text textCount;
    public Text textCountMax;

    public int countAdd = 5;

    public int id = -1;

    private string[] names = new string[] { "POWER", "CONTROL", "BACKING" };

    // Use this for initialization
    void Start()
    {
        // Id -1 means the row was not set up, so it shows random demo values under a random name.
        if (id == -1)
        {
            int _max = Random.Range(50, 100);
            Init(Random.Range(0, names.Length), Random.Range(0, _max), _max);
        }
    }

    /// <summary>
    /// Copies the stat that id picks; any other id keeps 0 of 75.
    /// </summary>
    public void Init(BikeStats _bikeInfo)
    {
        int _value = 0;
        int _maxValue = 75;

        switch (id)
        {
            case 0:
                _value = (int)_bikeInfo.gas;
                _maxValue = (int)_bikeInfo.gasMax;
                break;
            case 1:
                _value = (int)_bikeInfo.control;
                _maxValue = (int)_bikeInfo.controlMax;
                break;
            case 2:
                _value = (int)_bikeInfo.brake;
                _maxValue = (int)_bikeInfo.brakeMax;
                break;
            default:
                break;
        }

        Init(id, _value, _maxValue);
    }

    public void Init(int _id, int _value, int _valueMax)
    {
        id = _id;
        textName.text = names[id];
        textCount.text = string.Format("{0}/", _value);
        textCountMax.text = _valueMax.ToString();
        // Max is set before value so the slider does not clamp the new value to an older, smaller
        // maximum.
        slider.maxValue = _valueMax;
        slider.value = _value;
    }

    public void Add(int _idParam)
    {
        Add(_idParam, countAdd);
    }

    public void Add(int _idParam, int _count)
    {
        // Shop item ids are indexed the same way as the stat ids.
        string[] shopID = new string[] { "up_gas", "up_control", "up_brake" };

        GameProfile.ShopItem upInfo = GameProfile.instance.GetItemInfo(shopID[_idParam]);

        Shop.instance.panelBuy_item = upInfo.name;

        // The price is the cost entry for the item's current upgrade level.
        int value = upInfo.cost[upInfo.upgradeCurrent];

        bool checkBuy = Shop.instance.CheckBuy(value);

        // Money is taken only when CheckBuy allows the price; the garage then adds _count, which
        // is countAdd (5) by default.
        if (checkBuy)
        {
            GameProfile.money -= value;

            Shop.instance.BuyOk();

            GarageScript.instance.Add(_idParam, _count);

            Init(GarageScript.instance.GetBikeInfo());
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
