/*
 * Drives a cooldown for a money or life reward button. Start loads the remaining seconds from
 * GameProfile. While time remains, imgFill shows the fraction left and catches raycasts, so the
 * button underneath cannot be pressed. Update counts down, writes the remaining time back to the
 * profile about once per second, and at zero sets the static canWatch flag, which all instances
 * share. Reset restarts the full cooldown after a reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardButton : MonoBehaviour
{
    public bool showMax;
    public enum TypeReward
    {
        money, life
    }

    public TypeReward currentTypeReward;
    public bool timer;
    public Image imgMain;
    public Image imgFill;
    public Text text;
    public Button button;
    private bool timerCooldown = false;
    private float timerCur;
    /// <summary>
    /// Only timerSaveMax is initialised, to 1; it is the interval in seconds between profile saves.
    /// </summary>
    private float timerMax, timerSaveCur, timerSaveMax = 1;
    /// <summary>
    /// Static, so whichever instance last wrote it decides the value every caller sees.
    /// </summary>
    public static bool canWatch = false;

    void Start()
    {
        if (timer)
        {
            switch (currentTypeReward)
            {
                case TypeReward.money:
                    timerMax = GameProfile.instance.rewardMoneyTimeCooldown;
                    timerCur = GameProfile.instance.rewardMoneyTimeCur;
                    if (timerCur > 0)
                    {
                        timerCooldown = true;
                        canWatch = false;
                        
                        imgFill.raycastTarget = true;
                    }
                    else
                    {
                        canWatch = true;                        
                        imgFill.raycastTarget = false;
                    }
                    break;
                case TypeReward.life:
                    // Below full life the life cooldown behaves like the money one; at full life
                    // the fill shows full and watching stays blocked without any countdown.
                    if (GameProfile.instance.life < GameProfile.instance.lifeMax)
                    {
                        timerMax = GameProfile.instance.rewardLifeTimeCooldown;
                        timerCur = GameProfile.instance.rewardLifeTimeCur;
                        if (timerCur > 0)
                        {
                            timerCooldown = true;
                            canWatch = false;
                            
                            imgFill.raycastTarget = true;
                        }
                        else
                        {
                            canWatch = true;                            
                            imgFill.raycastTarget = false;
                        }
                    }
                    else
                    {
                        timerMax = GameProfile.instance.rewardLifeTimeCooldown;
                        timerCur = timerMax;
                        Fill();
                        canWatch = false;                        
                        imgFill.raycastTarget = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Starts a full cooldown. For life at full health the fill shows full but timerCooldown is not
    /// switched on here, so Update does not count it down while canWatch stays false.
    /// </summary>
    public void Reset()
    {
        if (timer)
        {
            switch (currentTypeReward)
            {
                case TypeReward.money:
                    timerMax = GameProfile.instance.rewardMoneyTimeCooldown;                    
                    timerCur = timerMax;
                    timerCooldown = true;                    
                    break;
                case TypeReward.life:
                    timerMax = GameProfile.instance.rewardLifeTimeCooldown;
                    timerCur = timerMax;
                    Fill();
                    if(GameProfile.instance.life < GameProfile.instance.lifeMax)
                    {
                        timerCooldown = true;
                    }
                    break;
            }
            canWatch = false;
            imgFill.raycastTarget = true;
        }
    }

    void Update()
    {
        if (timer && timerCooldown)
        {
            // Adds up frame time until a second has passed, then saves timerCur so a restart
            // resumes the cooldown from about where it stopped.
            if (timerSaveCur < timerSaveMax)
            {
                timerSaveCur += Time.deltaTime;
            }
            else
            {
                timerSaveCur = 0;

                switch (currentTypeReward)
                {
                    case TypeReward.money:
                        GameProfile.instance.rewardMoneyTimeCur = timerCur;
                        break;
                    case TypeReward.life:
                        // Once life is full the cooldown stops, and the stored life time is set
                        // back to the full cooldown.
                        if(GameProfile.instance.life >= GameProfile.instance.lifeMax)
                        {
                            timerCur = timerMax;
                            timerCooldown = false;
                        }
                        GameProfile.instance.rewardLifeTimeCur = timerCur;
                        break;
                }
            }

            if (timerCur > 0)
            {
                timerCur -= Time.deltaTime;
                Fill();
            }
            else
            {
                // Clamps the overshoot from the last subtraction and re-enables watching; this
                // branch runs every frame while timerCooldown stays true.
                timerCur = 0;                
                canWatch = true;                
                imgFill.raycastTarget = false;
            }
        }        
    }

    private void Fill()
    {
        if (imgFill)
        {            
            // Example: 30 seconds left of a 120-second cooldown gives a fill of 0.25.
            imgFill.fillAmount = Mathf.Clamp01(timerCur / timerMax);
        }
    }

}
