/*
 * Keeps one shop button in step with its item in GameProfile. Refresh looks the item up by
 * itemName, sets the price text, lock icon and interactability, and rebuilds the click listener. A
 * locked item opens the Shop purchase popup, or unlocks directly when useWindowBuy is off. An
 * unlocked item invokes eventUnlock, raises upgradeCurrent, selects the button and refreshes it.
 * Related buttons are chained through avalibleItemName and lockItemName, and Select swaps sprites
 * across the buttonsOff group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShopButton : MonoBehaviour
{
    /// <summary>
    /// When set, every Refresh writes the item back to the profile as unlocked.
    /// </summary>
    public bool isUnlock;
    public bool isConsumable;
    public bool isUpgradable;
    public string itemName;
    public string avalibleItemName;
    public string lockItemName;
    public int count;
    public Text itemCost;
    public Image itemLock;
    public Text itemCount;
    public Button.ButtonClickedEvent eventUnlock;

    private UnityAction eventUnlockFull;
    private Button button;
    private Image image;
    public bool changeImage;
    public Sprite spriteOn;
    public Sprite spriteOff;

    public ShopButton[] buttonsOff;
    public bool useWindowBuy = true;

    private GameObject parentCost;

    void Awake()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (itemName != string.Empty)
        {
            if (image == null)
            {
                image = GetComponent<Image>();
            }

            if (button == null)
            {
                button = GetComponent<Button>();
            }

            if (parentCost == null && itemCost)
            {
                // The cost text's parent serves as the whole price block, so hiding it hides the
                // price and anything beside it.
                parentCost = itemCost.gameObject.transform.parent.gameObject;
            }

            var _item = GameProfile.instance.GetItemInfo(itemName);

            if (isUnlock)
            {
                _item.unlock = true;
                GameProfile.instance.SetItemInfo(_item);
            }

            if (itemCost)
            {
                // Example: costs {100, 200} show 200 at upgradeCurrent 1 and MAX at 2; a cost of 0
                // shows FREE.
                itemCost.text = _item.upgradeCurrent < _item.cost.Length ? _item.cost[_item.upgradeCurrent].ToString() : "MAX";
                if (_item.upgradeCurrent < _item.cost.Length)
                    if (_item.cost[_item.upgradeCurrent] == 0)
                        itemCost.text = "FREE";

                if (_item.upgradeCurrent - 1 == _item.upgradeCount)
                    parentCost.SetActive(!_item.unlock);
            }

            if (itemCount)
            {
                itemCount.text = string.Format("+{0}", count);
            }

            // Once this item is unlocked, the button named by avalibleItemName may change too, so
            // it is refreshed; a button on an inactive object is not found.
            if (avalibleItemName != string.Empty && _item.unlock)
            {
                var _availableItem = GetShopButtonByName(avalibleItemName);
                if (_availableItem)
                {
                    _availableItem.Refresh();
                }
            }

            if (lockItemName != string.Empty)
            {
                // While the item named by lockItemName is still locked, this button is disabled
                // and a non-upgradable item's price is hidden.
                if (!GameProfile.instance.GetItemInfo(lockItemName).unlock)
                {
                    if (!isUpgradable && parentCost)
                    {
                        parentCost.SetActive(false);
                    }

                    button.interactable = false;
                }
                else
                {
                    if (!isUpgradable && !_item.unlock && parentCost)
                    {
                        parentCost.SetActive(true);
                    }

                    button.interactable = true;
                }
            }

            if (itemLock)
            {
                itemLock.enabled = !_item.unlock;
            }


            // Refresh runs repeatedly (Awake, after purchases, after each click), so old listeners
            // are removed first or they would stack.
            button.onClick.RemoveAllListeners();
            eventUnlockFull = () =>
            {
                eventUnlock.Invoke();
                // The closure holds the item read in this Refresh. Example: upgradeCount 2 lets
                // upgradeCurrent rise to 3 and then stop; Refresh then rebuilds the listener from
                // fresh data.
                if (_item.upgradeCurrent < _item.upgradeCount + 1)
                {
                    _item.upgradeCurrent += 1;
                    GameProfile.instance.SetItemInfo(_item);
                }
                Select();
                Refresh();
            };

            if (_item.unlock)
            {
                if (useWindowBuy)
                {
                    if ((_item.upgradeCurrent == _item.upgradeCount || _item.unlock) && parentCost)
                        parentCost.SetActive(false);
                }
                button.onClick.AddListener(eventUnlockFull);
            }
            else
            {
                if (useWindowBuy)
                {
                    button.onClick.AddListener(() =>
                    {
                        // The cost is read at click time, at the captured item's current upgrade
                        // level.
                        Shop.instance.ShowBuy(itemName, _item.cost[_item.upgradeCurrent]);
                    });
                }
                else
                {
                    button.onClick.AddListener(eventUnlockFull);
                }
            }

            if (isUpgradable)
            {
                // Runs after the lockItemName check, so a maxed upgradable button stays disabled
                // even when that check enabled it.
                if (_item.upgradeCurrent >= _item.upgradeCount)
                {
                    button.interactable = false;
                }
            }
        }
        else
            Debug.Log(string.Format("У кнопки магазина {0} не указано имя предмета", name));
    }

    /// <summary>
    /// Linear search over active ShopButtons that returns the first with a matching itemName, or
    /// null.
    /// </summary>
    public static ShopButton GetShopButtonByName(string _name)
    {
        var _items = FindObjectsOfType<ShopButton>();

        for (int i = 0; i < _items.Length; i++)
        {
            if (_items[i].itemName == _name)
            {
                return _items[i];
            }
        }

        return null;
    }

    public void Select()
    {
        if (changeImage)
        {
            // Each grouped button is switched on only if it is this one; this one is then switched
            // on anyway, in case it is not in the group.
            for (int i = 0; i < buttonsOff.Length; i++)
            {
                buttonsOff[i].SetImageToButton(buttonsOff[i] == this);
            }

            SetImageToButton(true);
        }
    }

    public void SetImageToButton(bool _isOn)
    {
        // A button in an inactive panel has not had its Awake Refresh yet, so the image is fetched
        // here.
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        image.sprite = _isOn ? spriteOn : spriteOff;
    }
}
