/*
 * Keeps the player's progress in PlayerPrefs behind a lazily created singleton: money, lives,
 * reward timers, the selected bike and hands, and shop item state. Most properties read and write
 * PlayerPrefs on every access, so nothing is cached and values persist across runs. Only the
 * gameSaved setter calls PlayerPrefs.Save. Shop prices come from stored keys first and fall back
 * to built-in tables that depend on the selected bike, and reward cooldowns follow
 * GameSettings.currentPayment.
 */
using UnityEngine;

public class GameProfile
{
    private static GameProfile _instance=null;

    /// <summary>
    /// Created on first access and kept for the rest of the run; nothing resets it.
    /// </summary>
    public static GameProfile instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameProfile();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Held only in memory, unlike the PlayerPrefs-backed properties, so it is false again on each
    /// run.
    /// </summary>
    public bool newGame = false;

    /// <summary>
    /// Reading is one-shot: a stored 1, or no key yet since the default is 1, returns true and
    /// clears the key to 0, so later reads return false until true is set again; that clearing
    /// write is not followed by Save.
    /// </summary>
    public bool gameSaved
    {
        get
        {
            bool result = PlayerPrefs.GetInt("gameSaved", 1) == 1;
            if (result)
                PlayerPrefs.SetInt("gameSaved", 0);
            return result;
        }
        set
        {
            PlayerPrefs.SetInt("gameSaved", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Static, unlike the other stored values, so it is reached without the singleton; no bounds
    /// are enforced here.
    /// </summary>
    public static int money
    {
        get { return PlayerPrefs.GetInt("money", 0); }
        set { PlayerPrefs.SetInt("money", value); }
    }

    public float lifeTimeCooldown = 180;
    public float lifeTimeCur
    {
        get { return PlayerPrefs.GetFloat("lifeTimeCur", 0); }
        set { PlayerPrefs.SetFloat("lifeTimeCur", value); }
    }

    /// <summary>
    /// Recomputed on every read: free and paid both give 30, and innap falls to the default of 10.
    /// </summary>
    public float rewardMoneyTimeCooldown
    {
        get
        {
            switch (GameSettings.currentPayment)
            {
                case GameSettings.TypePayment.free:
                    return 30;
                case GameSettings.TypePayment.paid:
                    return 30;
                default:
                    return 10;
            }
        }
    }
    public float rewardMoneyTimeCur
    {
        get { return PlayerPrefs.GetFloat("rewardMoneyTimeCur", 0); }
        set { PlayerPrefs.SetFloat("rewardMoneyTimeCur", value); }
    }
    /// <summary>
    /// Same values as rewardMoneyTimeCooldown: 30 for free or paid, 10 otherwise.
    /// </summary>
    public float rewardLifeTimeCooldown
    {
        get
        {
            switch (GameSettings.currentPayment)
            {
                case GameSettings.TypePayment.free:
                    return 30;
                case GameSettings.TypePayment.paid:
                    return 30;
                default:
                    return 10;
            }
        }
    }
    public float rewardLifeTimeCur
    {
        get { return PlayerPrefs.GetFloat("rewardLifeTimeCur", 0); }
        set { PlayerPrefs.SetFloat("rewardLifeTimeCur", value); }
    }

    /// <summary>
    /// A fresh profile starts with 2; nothing here clamps it to lifeMax or to zero.
    /// </summary>
    public int life
    {
        get { return PlayerPrefs.GetInt("life", 2); }
        set { PlayerPrefs.SetInt("life", value); }
    }

    public int lifeMax = 5;

    /// <summary>
    /// Positive amounts are always added; zero or negative ones only if the balance stays at or
    /// above zero. With 100 stored, AddMoney(-150) would give -50, so it returns false and leaves
    /// money unchanged, while AddMoney(-100) leaves 0 and returns true.
    /// </summary>
    public bool AddMoney(int _count)
    {
        if (_count > 0)
        {
            money += _count;
            return true;
        }
        else if ((money + _count) >= 0)
        {
            money += _count;
            return true;
        }
        return false;
    }

    #region battle
    public int selectedBike
    {
        get { return PlayerPrefs.GetInt("selectedBike", 0); }
        set { PlayerPrefs.SetInt("selectedBike", value); }
    }

    public int selectedHands
    {
        get { return PlayerPrefs.GetInt("selectedHands", 0); }
        set { PlayerPrefs.SetInt("selectedHands", value); }
    }
    #endregion

    #region Shop
    /// <summary>
    /// Snapshot of one shop entry; editing it changes nothing stored until it is passed to
    /// SetItemInfo.
    /// </summary>
    public struct ShopItem
    {
        public string name;
        public int upgradeCurrent;
        public int upgradeCount;
        public int[] cost;
        public bool unlock;
        public ShopItem(string _name, int _upgradeCurrent, int _upgradeCount, int[] _cost, bool _unlock)
        {
            name = _name;
            upgradeCurrent = _upgradeCurrent;
            upgradeCount = _upgradeCount;
            cost = _cost;
            unlock = _unlock;
        }
    }

    /// <summary>
    /// Each value comes from its stored key or a default: upgradeCount from GetCountUpgrade, each
    /// cost from GetDefaultCosts with the step index. "up_gas" with selectedBike 1 and nothing
    /// stored gives 5 steps costing 1250, 1500, 2000, 2500, 3000; an unknown name gives one step
    /// costing 0. Unstored prices follow selectedBike, so they change when the bike does.
    /// </summary>
    public ShopItem GetItemInfo(string _name)
    {
        int upgradeCurrent = PlayerPrefs.GetInt(string.Format("Item_{0}_upgradeCurrent", _name), 0);
        int upgradeCount = PlayerPrefs.GetInt(string.Format("Item_{0}_upgradeCount", _name), GetCountUpgrade(_name));
        int[] cost = new int[upgradeCount];
        for (int i = 0; i < upgradeCount; i++)
            cost[i] = PlayerPrefs.GetInt(string.Format("Item_{0}_cost_{1}", _name, i), GetDefaultCosts(_name, i));
        bool unlock = PlayerPrefs.GetInt(string.Format("Item_{0}_unlock", _name), 0) == 1;
        return new ShopItem(_name, upgradeCurrent, upgradeCount, cost, unlock);
    }

    /// <summary>
    /// Writes only upgradeCurrent, upgradeCount and unlock; cost is not stored, so later reads keep
    /// using stored or default prices.
    /// </summary>
    public void SetItemInfo(ShopItem _item)
    {
        PlayerPrefs.SetInt(string.Format("Item_{0}_upgradeCurrent", _item.name), _item.upgradeCurrent);
        PlayerPrefs.SetInt(string.Format("Item_{0}_upgradeCount", _item.name), _item.upgradeCount);
        PlayerPrefs.SetInt(string.Format("Item_{0}_unlock", _item.name), _item.unlock ? 1 : 0);
    }

    /// <summary>
    /// The key is Bike_{id}_{param}, so id 2 with param "p" reads Bike_2_p; the default is returned
    /// when that key is absent.
    /// </summary>
    public float GetBikeParam(int _idBike, string _param, float _defaultValue)
    {
        return PlayerPrefs.GetFloat(string.Format("Bike_{0}_{1}", _idBike, _param), _defaultValue);
    }

    public void SetBikeParam(int _idBike, string _param, float _value)
    {
        PlayerPrefs.SetFloat(string.Format("Bike_{0}_{1}", _idBike, _param), _value);
    }

    /// <summary>
    /// Upgrade step count used when none is stored: 5 for the three up_ items, 1 for everything
    /// else.
    /// </summary>
    private int GetCountUpgrade(string _name)
    {
        switch (_name)
        {
            case "hand_0":
                return 1;
            case "hand_1":
                return 1;
            case "hand_2":
                return 1;
            case "hand_3":
                return 1;
            case "hand_4":
                return 1;
            case "color":
                return 1;
            case "bike_1":
                return 1;
            case "bike_2":
                return 1;
            case "vinil_0":
                return 1;
            case "vinil_1":
                return 1;
            case "vinil_2":
                return 1;
            case "up_gas":
                return 5;
            case "up_control":
                return 5;
            case "up_brake":
                return 5;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Only the up_ items vary by step, indexing five-entry tables chosen by selectedBike, so the
    /// step must be 0 to 4 or the index throws. Bikes other than 0 to 2 and unknown names cost 0.
    /// </summary>
    private int GetDefaultCosts(string _name, int _upgradeCurrent)
    {
        switch (_name)
        {
            case "hand_0":
                return 1500;
            case "hand_1":
                return 1500;
            case "hand_2":
                return 1500;
            case "hand_3":
                return 1500;
            case "hand_4":
                return 1500;
            case "color":
                return 1000;
            case "bike_1":
                return 10000;
            case "bike_2":
                return 30000;
            case "vinil_0":
                return 1000;
            case "vinil_1":
                return 1200;
            case "vinil_2":
                return 1400;
            case "up_gas":
                switch (selectedBike)
                {
                    case 0:
                        return new int[] { 100, 250, 500, 750, 1000 }[_upgradeCurrent];
                    case 1:
                        return new int[] { 1250, 1500, 2000, 2500, 3000 }[_upgradeCurrent];
                    case 2:
                        return new int[] { 3500, 4000, 5000, 7000, 10000 }[_upgradeCurrent];
                    default:
                        return 0;
                }
            case "up_control":
                switch (selectedBike)
                {
                    case 0:
                        return new int[] { 100, 250, 500, 750, 1000 }[_upgradeCurrent];
                    case 1:
                        return new int[] { 1250, 1500, 2000, 2500, 3000 }[_upgradeCurrent];
                    case 2:
                        return new int[] { 3500, 4000, 5000, 7000, 10000 }[_upgradeCurrent];
                    default:
                        return 0;
                }
            case "up_brake":
                switch (selectedBike)
                {
                    case 0:
                        return new int[] { 100, 250, 500, 750, 1000 }[_upgradeCurrent];
                    case 1:
                        return new int[] { 1250, 1500, 2000, 2500, 3000 }[_upgradeCurrent];
                    case 2:
                        return new int[] { 3500, 4000, 5000, 7000, 10000 }[_upgradeCurrent];
                    default:
                        return 0;
                }
            default:
                return 0;
        }
    }
    #endregion

}
