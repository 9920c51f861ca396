/*
 * Runs the garage shop screen: four tab buttons each open or close a top panel, and a shared popup
 * confirms purchases. Only one panel is open at a time. Switching tabs closes the current panel
 * and opens the new one from the close animation's completion callback, and isTween drops clicks
 * while a slide runs. ShowBuy prepares the popup for an item name and cost. Its OK handler takes
 * the money and calls BuyOk, which advances or unlocks the item in GameProfile and refreshes that
 * item's ShopButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// Values upgrades to hands map to button indices 0 to 3 through GetPanelIDByType and
    /// GetPanelTypeByID; none maps to -1.
    /// </summary>
    public enum TypePanel
    {
        none = 0,
        upgrades = 1,
        colors = 2,
        vinils = 3,
        hands = 4
    };

    /// <summary>
    /// Buttons, ButtonsOn and ButtonsOff share one index order: 0 upgrades, 1 colors, 2 vinils, 3
    /// hands.
    /// </summary>
    [Header("Buttons")]
    public Button[] Buttons;

    public Sprite[] ButtonsOff;

    public Sprite[] ButtonsOn;

    public Sprite ButtonShopOff;

    public Sprite ButtonShopOn;

    [Header("Upgrades")]
    public CanvasGroup panelTopUpgrades;
    public CanvasGroup panelStats;

    [Header("Colors")]
    public CanvasGroup panelTopColors;

    public CanvasGroup panelColors;

    [Header("Vinils")]
    public CanvasGroup panelTopVinils;

    public GameObject panelVinils;

    [Header("Hands")]
    public CanvasGroup panelTopHands;

    /// <summary>
    /// isBuy is true while the purchase popup is shown; ShowBuy ignores calls while it is set, and
    /// HideBuy clears it.
    /// </summary>
    [Header("Buy")]
    private bool isBuy;
    public CanvasGroup panelBuy;
    public Text panelBuy_cost;
    public string panelBuy_item;
    public Button panelBuy_btnOk;
    public Button panelBuy_btnCancel;

    public TypePanel currentTypePanel;

    public float timePanelOpen = 0.3f;
    public float timePanelClose = 0.15f;
    /// <summary>
    /// Set when a panel animation starts and cleared in its completion callback; SetPanel does
    /// nothing while it is true.
    /// </summary>
    private bool isTween;

    private static Shop _instance;
    public static Shop instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Shop>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        Time.timeScale = 1;
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            // Copies the loop index so each listener keeps its own value; a lambda capturing i
            // would see its final value, Buttons.Length.
            var temp = i;
            Buttons[temp].onClick.RemoveAllListeners();
            Buttons[temp].onClick.AddListener(() =>
            {
                SetPanel(GetPanelTypeByID(temp));
            });
        }

        // Highlights the button of the saved hands, whose item name is hand_ followed by
        // selectedHands.
        ShopButton.GetShopButtonByName(string.Format("hand_{0}", GameProfile.instance.selectedHands)).Select();
    }

    void Update()
    {

    }

    /// <summary>
    /// Example: with colors open, pressing hands switches the colors button off and closes colors
    /// with hands as the next panel. The close callback resets currentTypePanel to none and calls
    /// SetPanel(hands), which then takes the first branch and opens it. Pressing the open tab again
    /// just closes it.
    /// </summary>
    public void SetPanel(TypePanel typePanel)
    {
        if (!isTween)
        {
            if (currentTypePanel == TypePanel.none)
            {
                currentTypePanel = typePanel;
                SetImageToButton(typePanel, true);
                TweenPanel(GetPanelByType(currentTypePanel), true);
            }
            else if (currentTypePanel == typePanel)
            {
                SetImageToButton(currentTypePanel, false);
                TweenPanel(GetPanelByType(currentTypePanel), false);
            }
            else if (currentTypePanel != TypePanel.none)
            {
                SetImageToButton(currentTypePanel, false);
                TweenPanel(GetPanelByType(currentTypePanel), false, typePanel);
            }
        }
    }

    private void SetImageToButton(TypePanel typePanel, bool _isOn)
    {
        Buttons[GetPanelIDByType(typePanel)].gameObject.GetComponent<Image>().sprite = _isOn ? ButtonsOn[GetPanelIDByType(typePanel)] : ButtonsOff[GetPanelIDByType(typePanel)];
    }

    private TypePanel GetTypePanelByPanel(CanvasGroup _panel)
    {
        // Unity objects print as their GameObject name followed by the type, so panels are matched
        // by name; the upgrades panel is not listed and yields none.
        string _panelName = _panel.ToString();

        if (panelTopColors.ToString() == _panelName)
        {
            return TypePanel.colors;
        }
        else if (panelTopVinils.ToString() == _panelName)
        {
            return TypePanel.vinils;
        }
        else if (panelTopHands.ToString() == _panelName)
        {
            return TypePanel.hands;
        }

        return TypePanel.none;
    }

    private CanvasGroup GetPanelByType(TypePanel _typePanel)
    {
        switch (_typePanel)
        {
            case TypePanel.upgrades:
                return panelTopUpgrades;
            case TypePanel.colors:
                return panelTopColors;
            case TypePanel.vinils:
                return panelTopVinils;
            case TypePanel.hands:
                return panelTopHands;
            default:
                return null;
        }
    }

    private int GetPanelIDByType(TypePanel _typePanel)
    {
        switch (_typePanel)
        {
            case TypePanel.upgrades:
                return 0;
            case TypePanel.colors:
                return 1;
            case TypePanel.vinils:
                return 2;
            case TypePanel.hands:
                return 3;
            default:
                return -1;
        }
    }

    private TypePanel GetPanelTypeByID(int _id)
    {
        switch (_id)
        {
            case 0: return TypePanel.upgrades;
            case 1: return TypePanel.colors;
            case 2: return TypePanel.vinils;
            case 3: return TypePanel.hands;
            default: return TypePanel.none;
        }
    }

    public void TweenPanel(CanvasGroup _panel, bool _open, TypePanel _next = TypePanel.none)
    {
        // World position before the tween; both completion callbacks snap the panel back here, so
        // a closed panel keeps its place for the next open.
        var startPos = _panel.transform.position;
        isTween = true;
        if (_open)
        {
            _panel.alpha = 0;
            // Opens by sliding down one world unit onto its place while the alpha reaches 1 in
            // half the open time; interaction is enabled only when the slide ends.
            LeanTween.move(_panel.gameObject, startPos, timePanelOpen).setFrom(startPos + new Vector3(0, 1f, 0)).onComplete = () =>
            {
                _panel.gameObject.transform.position = startPos;
                isTween = false;
                _panel.interactable = true;
                _panel.blocksRaycasts = true;
            };
            LeanTween.alphaCanvas(_panel, 1, timePanelOpen / 2);

            // Only the colors tab shows the separate colour panel, after GarageScript syncs the
            // picker; every other tab fades that panel out and stops it catching raycasts.
            if (GetTypePanelByPanel(_panel) == TypePanel.colors)
            {
                GarageScript.instance.SetColorBikeToPicker();
                panelColors.blocksRaycasts = true;
                LeanTween.alphaCanvas(panelColors, 1, timePanelOpen / 2);
            }
            else
            {
                panelColors.blocksRaycasts = false;
                LeanTween.alphaCanvas(panelColors, 0, timePanelClose / 2);
            }
        }
        else
        {
            _panel.alpha = 1;
            _panel.interactable = false;
            _panel.blocksRaycasts = false;

            LeanTween.move(_panel.gameObject, startPos + new Vector3(0, 1f, 0), timePanelClose).setFrom(startPos).onComplete = () =>
            {
                _panel.gameObject.transform.position = startPos;
                isTween = false;
                // currentTypePanel is cleared here rather than when the close starts, which is why
                // SetPanel(_next) can then take its opening branch.
                currentTypePanel = TypePanel.none;
                if (_next != TypePanel.none)
                {
                    SetPanel(_next);
                }
            };
            LeanTween.alphaCanvas(_panel, 0, timePanelClose / 2);

            // A visible colour panel is hidden together with the closing tab, and
            // GarageScript.ResetColor is called with -1.
            if (panelColors.alpha > 0)
            {
                panelColors.blocksRaycasts = false;
                LeanTween.alphaCanvas(panelColors, 0, timePanelClose / 2);

                GarageScript.instance.ResetColor(-1);
            }
        }
    }

    public void ShowBuy(string _name, int _cost)
    {
        if (isBuy)
            return;

        isBuy = true;
        // The popup blocks raycasts at once but only becomes interactable when its half-second
        // fade-in finishes.
        panelBuy.blocksRaycasts = true;

        panelBuy_cost.text = _cost.ToString();
        if (_cost == 0)
        {
            panelBuy_cost.text = "FREE";
        }

        panelBuy_item = _name;

        // When money does not cover the cost, the OK button is disabled and no new listener is
        // attached.
        if (CheckBuy(_cost))
        {
            panelBuy_btnOk.onClick.RemoveAllListeners();
            panelBuy_btnOk.onClick.AddListener(() =>
            {
                // Money is taken before BuyOk runs, using the cost captured when the popup opened.
                GameProfile.money -= _cost;
                BuyOk();
            });
            panelBuy_btnOk.interactable = true;
        }
        else
        {
            panelBuy_btnOk.interactable = false;
        }

        panelBuy_btnCancel.onClick.RemoveAllListeners();
        panelBuy_btnCancel.onClick.AddListener(() =>
        {
            HideBuy();
        });

        LeanTween.alphaCanvas(panelBuy, 1, 0.5f).onComplete = () =>
        {
            panelBuy.interactable = true;
        };
    }

    public void HideBuy()
    {
        if (!isBuy)
            return;

        isBuy = false;
        LeanTween.alphaCanvas(panelBuy, 0, 0.25f);
        panelBuy.interactable = false;
        panelBuy.blocksRaycasts = false;
        panelBuy_item = string.Empty;
    }

    public void BuyOk()
    {
        NTSound.GetSound("SndBuy").PlayOneShot();

        var _item = GameProfile.instance.GetItemInfo(panelBuy_item);
        // Example: with upgradeCount 3, purchases at upgradeCurrent 0 and 1 move to the next
        // level; the one at 2 takes the unlock branch.
        if (_item.upgradeCurrent < _item.upgradeCount - 1)
        {
            _item.upgradeCurrent++;
        }
        else
        {
            if (_item.name != "color" || _item.name.Contains("up"))
            {
                _item.unlock = true;
                GameProfile.instance.SetItemInfo(_item);
            }

            // The item named color is not marked unlocked above; instead its button's eventUnlock
            // is invoked.
            if (_item.name == "color")
            {
                ShopButton.GetShopButtonByName(panelBuy_item).eventUnlock.Invoke();
            }
        }
        // HideBuy clears panelBuy_item, so it must run after the button lookups that use that
        // name.
        ShopButton.GetShopButtonByName(panelBuy_item).Refresh();

        HideBuy();
    }

    public bool CheckBuy(int _cost)
    {
        // Example: money 100 and cost 100 gives true; cost 101 gives false.
        if (GameProfile.money - _cost >= 0)
            return true;
        else
            return false;
    }

    public void RefreshAllButtons()
    {
        // FindObjectsOfType returns only active objects, so buttons on inactive panels are not
        // refreshed.
        var _listBtns = FindObjectsOfType<ShopButton>();
        foreach (var _btn in _listBtns)
        {
            _btn.Refresh();
        }
    }

    public void ShowVideoPopup()
    {
    }

    public void HideVideoPopup()
    {
    }
}
