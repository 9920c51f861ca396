using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the game canvas: owns the finish popup, which pauses the game while shown.
/// </summary>
public class Game : MonoBehaviour
{
    public CanvasGroup finishPopup;
    public Text finishText;
    public Timer continueTimer;

    // Lost unless ShowFinishInvoke said otherwise, since FinishTime calls ShowFinish directly.
    private bool win = false;

    private static Game _instance;
    public static Game instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Game>();
            }
            return _instance;
        }
    }

    protected virtual void Start()
    {
        SetFinishPopup(false);
    }

    protected virtual void Update()
    {

    }

    /// <summary>
    /// The delay runs on game time.
    /// </summary>
    public void ShowFinishInvoke(float _delay, bool _win)
    {
        win = _win;
        Invoke("ShowFinish", _delay);
    }

    public void ShowFinish()
    {
        bool _win = win;
        win = false;

        SetFinishPopup(true);
        if (finishText)
            finishText.text = _win ? "YOU WIN" : "YOU LOSE";

        Time.timeScale = 0;

        // Timer.Init restarts the clock briefly and pauses it again, so it comes after the pause.
        if (!_win && continueTimer)
            continueTimer.Init();
    }

    public void CloseFinish()
    {
        SetFinishPopup(false);
        if (continueTimer)
            continueTimer.gameObject.SetActive(false);

        Time.timeScale = 1;
    }

    private void SetFinishPopup(bool _show)
    {
        if (finishPopup)
        {
            finishPopup.alpha = _show ? 1 : 0;
            finishPopup.interactable = _show;
            finishPopup.blocksRaycasts = _show;
        }
    }
}
