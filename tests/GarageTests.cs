/*
 * Drives the garage through xUnit tests: buying and selecting bikes, hands and colours, stat
 * upgrades, tab panels, reward cooldowns, and the profile and price rules behind them. Most tests
 * call Scenes.Garage(), pass step strings such as "click bike_2" or "wait 0.6" to Do, then check
 * label texts, CanvasGroup alphas, sprite names and GameProfile values. Some go on to
 * Engine.Reset() and Scenes.Ride() to show a garage choice reaching the ride.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : Scene
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this writer, made Console output by the
    /// constructor, holds only that test's lines, which are searched for "Sound: SndBuy" and
    /// "blocked".
    /// </summary>
    readonly StringWriter log = new StringWriter();

    [BitMask(typeof(Shop.TypePanel))] public Shop.TypePanel panels;

    public GarageTests() => Console.SetOut(log);

    static void Unlock(string _name)
    {
        var _item = GameProfile.instance.GetItemInfo(_name);
        _item.unlock = true;
        GameProfile.instance.SetItemInfo(_item);
    }

    /// <summary>
    /// Row labels end with a slash, as in "35/", with the maximum in textCountMax; Row(0) follows
    /// gas and Row(1) control, as the up_gas and up_control clicks below show.
    /// </summary>
    static string Cost(string _item) => Get<ShopButton>(_item).itemCost.text;
    static string Row(int _id) => Get<BikeStatParam>("Row_" + _id).textCount.text;
    static float Alpha(string _panel) => Get<CanvasGroup>(_panel).alpha;

    [Fact]
    public void SelectBike_PreviewsLockedSavesUnlockedAndTheRideUsesIt()
    {
        Unlock("bike_1");
        BikeStats.SetColor(1, Color.red);
        Scenes.Garage();
        // The locked bike_2 is only previewed: its model shows and gas reads 40, yet selectedBike
        // is still 0 after Cancel.
        Do("wait 0.1", "click bike_2", "wait 0.6", "click Cancel", "wait 0.3");
        Assert.True(Program.Find("Bike_2").activeSelf);
        Assert.Equal("40/", Row(0));
        Assert.Equal(0, GameProfile.instance.selectedBike);
        // An unlocked bike is saved at once, without a popup, and the rows redraw: control 35 of
        // 60, and brake's first level at bike 1's price of 1250.
        Do("click bike_1");
        Assert.Equal(1, GameProfile.instance.selectedBike);
        Assert.Equal(Color.red, Get<ColoredObject>("Bike_1").currentColor);
        Assert.Equal("35/", Row(1));
        Assert.Equal("60", Get<BikeStatParam>("Row_1").textCountMax.text);
        Assert.Equal("1250", Cost("up_brake"));

        // After Engine.Reset the ride still uses bike 1: it is red, bike 0's model is off, and 12
        // s of full throttle give 105 km/h where the default bike gives 90 in RideTests.
        Engine.Reset();
        Scenes.Ride();
        Do("axis Vertical 1", "wait 12");
        Assert.Equal("105 km/h", Get<Text>("Speed").text);
        Assert.Equal(Color.red, Get<ColoredObject>("Bike_1").currentColor);
        Assert.False(BikeController.instance.bikes[0].activeSelf);
    }

    [Fact]
    public void Buy_PopupShowsCostCancelClosesOkPaysAndUnlocks()
    {
        // 9999 is one short of bike_1's 10000, so the popup shows the cost with Ok disabled and
        // Cancel charges nothing; the added 1 then makes exactly 10000 for Ok to pay.
        GameProfile.instance.AddMoney(9999);
        Scenes.Garage();
        Do("wait 0.1", "click bike_1", "wait 0.6");
        Assert.Equal(1f, Alpha("BuyPopup"));
        Assert.Equal("10000", Get<Text>("Cost").text);
        Assert.False(Get<Button>("Ok").interactable);
        Do("click Cancel", "wait 0.3");
        Assert.Equal(0f, Alpha("BuyPopup"));
        Assert.Equal(9999, GameProfile.money);
        GameProfile.instance.AddMoney(1);
        Do("click bike_1", "wait 0.6", "click Ok", "wait 0.3");
        Assert.Contains("Sound: SndBuy", log.ToString());
        Assert.Equal(0, GameProfile.money);
        Assert.Equal(0f, Alpha("BuyPopup"));
        Assert.True(GameProfile.instance.GetItemInfo("bike_1").unlock);
        Assert.False(Get<ShopButton>("bike_1").itemLock.enabled);
        Assert.DoesNotContain("blocked", log.ToString());
    }

    [Fact]
    public void Upgrade_PaysEachLevelAddsFiveUpToMax()
    {
        // 2600 = 100 + 250 + 500 + 750 + 1000, bike 0's level prices: the first click leaves 2500,
        // takes control from 30 to 35 and shows 250 next.
        GameProfile.instance.AddMoney(2600);
        Scenes.Garage();
        Do("wait 0.1", "click Tab_Upgrades", "wait 0.4", "click up_control");
        Assert.Equal(2500, GameProfile.money);
        Assert.Equal("35/", Row(1));
        Assert.Equal("250", Cost("up_control"));
        Assert.Contains("Sound: SndBuy", log.ToString());
        // Four more clicks pay the remaining 2500, reaching 0 money and control 55, five steps of
        // 5; the button then reads MAX and is disabled, and gas is untouched.
        Do("click up_control", "click up_control", "click up_control", "click up_control");
        Assert.Equal(0, GameProfile.money);
        Assert.Equal("55/", Row(1));
        Assert.Equal(55f, GameProfile.instance.GetBikeParam(0, "control", 0));
        Assert.Equal("MAX", Cost("up_control"));
        Assert.False(Get<Button>("up_control").interactable);
        Assert.Equal("30/", Row(0));

        // This BikeStatParam gets only its own slider and labels; the test accepts any of three
        // names, a maximum of 50 to 99 and a value under it.
        var _demo = new GameObject("Demo").AddComponent<BikeStatParam>();
        _demo.slider = _demo.gameObject.AddComponent<Slider>();
        _demo.textName = _demo.gameObject.AddComponent<Text>();
        _demo.textCount = _demo.gameObject.AddComponent<Text>();
        _demo.textCountMax = _demo.gameObject.AddComponent<Text>();
        Do("wait 0.1");
        Assert.Contains(_demo.textName.text, new[] { "POWER", "CONTROL", "BACKING" });
        Assert.InRange(_demo.slider.maxValue, 50, 99);
        Assert.InRange(_demo.slider.value, 0, _demo.slider.maxValue - 1);
    }

    [Fact]
    public void Colour_TabShowsSavedPickTintsUnsavedRevertsColorItemSaves()
    {
        BikeStats.SetColor(0, Color.blue);
        GameProfile.instance.AddMoney(1000);
        Scenes.Garage();
        Do("wait 0.1", "click Tab_Colors", "wait 0.4");
        Assert.Equal(Color.blue, Get<ColorPicker>("ColorPicker").CurrentColor);
        Assert.Equal(1f, Alpha("PanelColors"));
        // Picking red tints the preview at once; closing the tab by clicking it again drops the
        // unsaved pick and shows the saved blue.
        Do("pick 1 0 0");
        Assert.Equal(Color.red, Get<ColoredObject>("Bike_0").currentColor);
        Do("click Tab_Colors", "wait 0.3");
        Assert.Equal(0f, Alpha("PanelColors"));
        Assert.Equal(Color.blue, Get<ColoredObject>("Bike_0").currentColor);
        // Buying the color item with Ok, for all 1000, saves the green pick, so it stays after the
        // tab closes and BikeStats returns it.
        Do("click Tab_Colors", "wait 0.4", "pick 0 1 0", "click color", "wait 0.6", "click Ok", "click Tab_Colors", "wait 0.3");
        Assert.Equal(0, GameProfile.money);
        Assert.Equal(Color.green, BikeStats.GetColor(0));
        Assert.Equal(Color.green, Get<ColoredObject>("Bike_0").currentColor);
    }

    [Fact]
    public void Hands_BuyThenSelectRadioAndTheRideUsesIt()
    {
        GameProfile.instance.AddMoney(1500);
        Scenes.Garage();
        // Buying hand_1 for exactly 1500 does not select it; selectedHands stays 0 until hand_1 is
        // clicked again.
        Do("wait 0.1", "click Tab_Hands", "wait 0.4", "click hand_1", "wait 0.6", "click Ok", "wait 0.3");
        Assert.Equal(0, GameProfile.money);
        Assert.Equal(0, GameProfile.instance.selectedHands);
        // An extra hand_4 button, inside an inactive panel and with no cost label set, is put
        // first in hand_1's buttonsOff.
        var _hand = Get<ShopButton>("hand_1");
        var _panel = new GameObject("HiddenPanel");
        _panel.SetActive(false);
        var _hidden = new GameObject("HiddenHand");
        _hidden.transform.parent = _panel.transform;
        _hidden.AddComponent<Image>();
        _hidden.AddComponent<Button>();
        var _uncosted = _hidden.AddComponent<ShopButton>();
        _uncosted.itemName = "hand_4";
        _uncosted.spriteOff = _hand.spriteOff;
        _hand.buttonsOff = new[] { _uncosted }.Concat(_hand.buttonsOff).ToArray();
        // Selecting hand_1 sets hand_on on it and hand_off on every button in buttonsOff, the
        // inactive one included.
        Do("click hand_1");
        Assert.Equal(1, GameProfile.instance.selectedHands);
        Assert.Equal("hand_on", Get<Image>("hand_1").sprite.name);
        Assert.Equal("hand_off", Get<Image>("hand_0").sprite.name);
        Assert.Equal("hand_off", _hidden.GetComponent<Image>().sprite.name);
        // Once its panel is active, that button opens the popup at 1500, hand_4's profile price,
        // though its own label was never set.
        _panel.SetActive(true);
        Do("click HiddenHand", "wait 0.6");
        Assert.Equal(1f, Alpha("BuyPopup"));
        Assert.Equal("1500", Get<Text>("Cost").text);

        Engine.Reset();
        Scenes.Ride();
        Assert.Equal("Hands_1", BikeController.instance.handsMesh.material.name);
    }

    [Fact]
    public void Tabs_SlideFadeInCloseOnSameTabSwitchOnAnother()
    {
        Scenes.Garage();
        // 0.1 s after the click the fade and the slide are both partway, between 0.5 and 0.9; by
        // 0.4 s the panel sits at alpha 1 and y 0.
        Do("wait 0.1", "click Tab_Hands", "wait 0.1");
        Assert.InRange(Alpha("PanelHands"), 0.5f, 0.9f);
        Assert.InRange(Program.Find("PanelHands").transform.position.y, 0.5f, 0.9f);
        Do("wait 0.3");
        Assert.Equal(1f, Alpha("PanelHands"));
        Assert.Equal(0f, Program.Find("PanelHands").transform.position.y);
        Assert.Equal("Tab_Hands_on", Get<Image>("Tab_Hands").sprite.name);
        Do("click Tab_Hands", "wait 0.3");
        Assert.Equal(0f, Alpha("PanelHands"));
        Assert.Equal("Tab_Hands_off", Get<Image>("Tab_Hands").sprite.name);
        Do("click Tab_Upgrades", "wait 0.4", "click Tab_Vinils", "wait 0.6");
        Assert.Equal(0f, Alpha("PanelUpgrades"));
        Assert.Equal("Tab_Upgrades_off", Get<Image>("Tab_Upgrades").sprite.name);
        Assert.Equal(1f, Alpha("PanelVinils"));
        Assert.Equal("Tab_Vinils_on", Get<Image>("Tab_Vinils").sprite.name);
    }

    [Fact]
    public void Clear_WipesProfileAndRedrawsDefaults()
    {
        // With 150, one gas upgrade at 100 leaves 50 and gas 35; Clear then sets money to 0, not
        // 50, and gas and price back to 30 and 100.
        GameProfile.instance.AddMoney(150);
        Scenes.Garage();
        Do("wait 0.1", "click Tab_Upgrades", "wait 0.4", "click up_gas");
        Assert.Equal("35/", Row(0));
        Do("click Clear");
        Assert.Equal("30/", Row(0));
        Assert.Equal("100", Cost("up_gas"));
        Assert.Equal(0, GameProfile.money);
    }

    [Fact]
    public void Reward_CooldownFillsResumesAndFollowsPayment()
    {
        GameProfile.instance.life = 5;
        Scenes.Garage();
        var _life = Get<RewardButton>("Reward_life");
        Do("wait 0.1");
        Assert.True(_life.imgFill.raycastTarget);
        // 15 s on, the money reward is half full with its timer near 15, so about a 30 s cooldown,
        // and watching is blocked; the life reward clicked at life 5 stays full.
        Do("click Reward_money", "click Reward_life", "wait 15");
        Assert.InRange(Get<RewardButton>("Reward_money").imgFill.fillAmount, 0.49f, 0.51f);
        Assert.InRange(GameProfile.instance.rewardMoneyTimeCur, 15f, 16.1f);
        Assert.False(RewardButton.canWatch);
        Assert.Equal(1f, _life.imgFill.fillAmount);

        // The money fill is still about half after Engine.Reset, so the cooldown carries over;
        // under innap the test then expects half fill just 5 s after a click.
        Engine.Reset();
        Scenes.Garage();
        Do("wait 0.1");
        Assert.InRange(Get<RewardButton>("Reward_money").imgFill.fillAmount, 0.45f, 0.54f);
        GameSettings.currentPayment = GameSettings.TypePayment.innap;
        Do("click Reward_money", "wait 5");
        Assert.InRange(Get<RewardButton>("Reward_money").imgFill.fillAmount, 0.49f, 0.51f);
    }

    [Fact]
    public void Toggle_AlphaAndSpriteFollowTheToggle()
    {
        Scenes.Garage();
        Do("click Toggle_Alpha", "click Toggle_SpriteSwap");
        Assert.Equal(0.5f, Get<Image>("Toggle_Alpha").color.a);
        Assert.Equal("toggle_off", Get<Image>("Toggle_SpriteSwap").sprite.name);
        Do("click Toggle_Alpha", "click Toggle_SpriteSwap");
        Assert.Equal(1f, Get<Image>("Toggle_Alpha").color.a);
        Assert.Equal("toggle_on", Get<Image>("Toggle_SpriteSwap").sprite.name);
    }

    [Fact]
    public void Drag_KnobFollowsHeldInsideTheWheel()
    {
        Scenes.Garage();
        // Dragging to screen (450, 320) puts the knob at (50, 20), a wheel centre of (400, 300);
        // (900, 0) is (500, -300) from it, and each axis is cut to 100 on its own, giving (100,
        // -100).
        Do("wait 0.1", "click Tab_Colors", "wait 0.4", "drag Knob 450 320");
        Assert.Equal(new Vector3(50, 20, 0), Program.Find("Knob").transform.localPosition);
        Do("drag Knob 900 0");
        Assert.Equal(new Vector3(100, -100, 0), Program.Find("Knob").transform.localPosition);
    }

    [Fact]
    public void Swatch_TakesItsMaterialColour()
    {
        Scenes.Garage();
        Assert.Equal(new Color(0.2f, 0.4f, 0.8f), Get<Image>("Swatch").color);
    }

    [Fact]
    public void Settings_CopiedToStaticsPaymentDecidesAds()
    {
        GameSettings.useAds = false;
        Scenes.Garage();
        Assert.True(GameSettings.useAds);
        foreach (var (_payment, _ads) in new[] { (GameSettings.TypePayment.paid, false), (GameSettings.TypePayment.innap, true) })
        {
            // The object is inactive while CurrentPayment and UseAds are set, so both are in place
            // before the component is enabled; paid must turn ads off despite UseAds true, innap
            // keeps them.
            var _g = new GameObject("Settings2");
            _g.SetActive(false);
            var _s = _g.AddComponent<GameSettings>();
            _s.CurrentPayment = _payment;
            _s.UseAds = true;
            _g.SetActive(true);
            Assert.Equal(_payment, GameSettings.currentPayment);
            Assert.Equal(_ads, GameSettings.useAds);
        }
    }

    [Fact]
    public void Profile_KeptAcrossRestart()
    {
        var _p = GameProfile.instance;
        Assert.Equal(2, _p.life);
        Assert.True(_p.gameSaved);
        Assert.False(_p.gameSaved);
        _p.AddMoney(700);
        _p.life = 4;
        _p.selectedBike = 2;
        _p.selectedHands = 3;
        _p.SetBikeParam(2, "gas", 45);
        Unlock("bike_2");
        _p.gameSaved = true;
        // Every value written above, including gameSaved true and bike 2's gas of 45, must still
        // read back after PlayerPrefs.path is reassigned to prefsPath.
        PlayerPrefs.path = prefsPath;
        Assert.Equal(700, GameProfile.money);
        Assert.Equal(4, _p.life);
        Assert.Equal((2, 3), (_p.selectedBike, _p.selectedHands));
        Assert.Equal(45f, new BikeStats(2).gas);
        Assert.True(_p.GetItemInfo("bike_2").unlock);
        Assert.True(_p.gameSaved);
    }

    [Fact]
    public void ItemInfo_FromXmlDocumentAndTextAsset()
    {
        var _doc = new XmlDocument();
        _doc.LoadXml("<item id=\"4\" row=\"2\" col=\"3\" type=\"1\"/>");
        var _a = new ItemInfo(_doc);
        Assert.Equal((4, 2, 3, 1), (_a.id, _a.row, _a.col, _a.type));
        // Read from Resources/garage_item.xml beside the test binaries; row and type are absent
        // and so come out 0, and finally deletes the file for later runs.
        var _file = Path.Combine(AppContext.BaseDirectory, "Resources", "garage_item.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(_file));
        File.WriteAllText(_file, "<item id=\"7\" col=\"5\"/>");
        try
        {
            var _b = new ItemInfo("garage_item");
            Assert.Equal((7, 0, 5, 0), (_b.id, _b.row, _b.col, _b.type));
        }
        finally { File.Delete(_file); }
    }

    [Fact]
    public void Level_KeepsStateShortUpdatesLeaveTheRest()
    {
        // A new Level has no transitions, and each shorter Update sets only the values it is
        // given: Update(false) changes available alone, and only the four-argument call clears
        // visited.
        var _l = new Level(true, true, 3, true);
        Assert.Null(_l.transitions);
        _l.Update(false);
        Assert.Equal((false, true, 3, true), (_l.available, _l.completed, _l.stars, _l.visited));
        _l.Update(true, false);
        Assert.Equal((true, false, 3, true), (_l.available, _l.completed, _l.stars, _l.visited));
        _l.Update(true, true, 1);
        Assert.Equal((true, true, 1, true), (_l.available, _l.completed, _l.stars, _l.visited));
        _l.Update(false, false, 0, false);
        Assert.Equal((false, false, 0, false), (_l.available, _l.completed, _l.stars, _l.visited));
    }

    [Fact]
    public void BitMask_HoldsItsTypeOnTheField()
    {
        var _attribute = GetType().GetField("panels").GetCustomAttribute<BitMaskAttribute>();
        Assert.Equal(typeof(Shop.TypePanel), _attribute.propType);
    }

    [Fact]
    public void Rule_AddMoneyNeverBelowZeroAndDefaultCostsPerBike()
    {
        var _p = GameProfile.instance;
        // AddMoney refuses, returning false and keeping the balance, when the result would go
        // below 0: 100 - 150 fails, 100 - 100 reaches 0, and -1 at 0 fails.
        Assert.True(_p.AddMoney(100));
        Assert.False(_p.AddMoney(-150));
        Assert.Equal(100, GameProfile.money);
        Assert.True(_p.AddMoney(-100));
        Assert.Equal(0, GameProfile.money);
        Assert.True(_p.AddMoney(0));
        Assert.False(_p.AddMoney(-1));
        // Upgrade prices follow the selected bike, whatever the stat: 100 to 1000 for bike 0, 1250
        // to 3000 for bike 1, 3500 to 10000 for bike 2, and five zeros for bike 3.
        int[] Costs(string _name) => _p.GetItemInfo(_name).cost;
        Assert.Equal(new[] { 100, 250, 500, 750, 1000 }, Costs("up_gas"));
        _p.selectedBike = 1;
        Assert.Equal(new[] { 1250, 1500, 2000, 2500, 3000 }, Costs("up_control"));
        _p.selectedBike = 2;
        Assert.Equal(new[] { 3500, 4000, 5000, 7000, 10000 }, Costs("up_brake"));
        _p.selectedBike = 3;
        Assert.Equal(new int[5], Costs("up_gas"));
        Assert.Equal(new[] { 1500 }, Costs("hand_4"));
        Assert.Equal(new[] { 1000 }, Costs("color"));
        Assert.Equal(new[] { 10000 }, Costs("bike_1"));
        Assert.Equal(new[] { 30000 }, Costs("bike_2"));
        Assert.Equal(new[] { 1400 }, Costs("vinil_2"));
        Assert.Equal(new[] { 0 }, Costs("unknown"));
    }

    [Fact]
    public void Rule_ShopButtonFreeMaxAndLockDependency()
    {
        PlayerPrefs.SetInt("Item_hand_1_cost_0", 0);
        Scenes.Garage();
        var _free = Get<ShopButton>("hand_1");
        var _locked = Get<ShopButton>("hand_2");
        // hand_2 now depends on hand_1, so until hand_1 is bought hand_2 is disabled and its price
        // is hidden.
        _free.avalibleItemName = "hand_2";
        _locked.lockItemName = "hand_1";
        Shop.instance.RefreshAllButtons();
        Assert.Equal("FREE", _free.itemCost.text);
        Assert.False(_locked.GetComponent<Button>().interactable);
        Assert.False(_locked.itemCost.transform.parent.gameObject.activeSelf);
        Do("wait 0.1", "click Tab_Hands", "wait 0.4", "click hand_2", "click hand_1", "wait 0.6");
        Assert.Equal("FREE", Get<Text>("Cost").text);
        Assert.True(Get<Button>("Ok").interactable);
        Do("click Ok", "wait 0.3");
        // Buying hand_1 enables hand_2 at 1500; hand_1, bought at its only level, then reads MAX,
        // and nothing was charged.
        Assert.True(_locked.GetComponent<Button>().interactable);
        Assert.True(_locked.itemCost.transform.parent.gameObject.activeSelf);
        Assert.Equal("1500", _locked.itemCost.text);
        Do("click hand_1");
        Assert.Equal("MAX", _free.itemCost.text);
        Assert.Equal(0, GameProfile.money);
    }

    [Fact]
    public void Rule_GarageAddCapsAtMax()
    {
        // From gas 53 and control 55, adding 5 caps gas at 55, leaves control at 55 and takes
        // brake from 30 to 35; index 3 changes none of the three, and more gas stays at 55.
        GameProfile.instance.SetBikeParam(0, "gas", 53);
        GameProfile.instance.SetBikeParam(0, "control", 55);
        Scenes.Garage();
        var _garage = GarageScript.instance;
        _garage.Add(0, 5);
        _garage.Add(1, 5);
        _garage.Add(2, 5);
        _garage.Add(3, 5);
        var _stats = _garage.GetBikeInfo();
        Assert.Equal((55f, 55f, 35f), (_stats.gas, _stats.control, _stats.brake));
        _garage.Add(0, 5);
        Assert.Equal(55f, _garage.GetBikeInfo().gas);
    }

    [Fact]
    public void Rule_CheckBuyAtExactBalance()
    {
        // A price equal to the balance passes: 100 is accepted and 101 is not, and the 100 gas
        // upgrade leaves exactly 0.
        GameProfile.instance.AddMoney(100);
        Scenes.Garage();
        Assert.True(Shop.instance.CheckBuy(100));
        Assert.False(Shop.instance.CheckBuy(101));
        Do("wait 0.1", "click Tab_Upgrades", "wait 0.4", "click up_gas");
        Assert.Equal(0, GameProfile.money);
        Assert.Equal("35/", Row(0));
    }
}
