/*
 * Extends Game with the race scene's HUD panels, crash glass, skyboxes and loading popup.
 * LoadLocation sets the skybox and loads the location scene additively behind the popup. It then
 * unpauses, fades the popup, points the bike's targetMove at the bike or the map by move type,
 * enables distance and calls the bike's Init. UnloadLocation fades the popup back in before
 * unloading, and Continue resets the bike after a crash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameCanvasScript : Game {

    public CanvasGroup TopPanel;
    public CanvasGroup BottomPanel;
    public UnityStandardAssets.ImageEffects.PostEffectsBase blur;
    public Image brokenGlass;

    public Material[] skyboxes;

    public CanvasGroup loadingPopup;

    public int currentLocation = -1;


    protected override void Start()
    {
        base.Start();

        MissionManager.instance.Init();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    public void LoadLocation() {
        // Level locations count from 1 and the arrays from 0, e.g. location 1 loads index 0.
        LoadLocation(LevelManager.instance.currentLevelInfo.location - 1);
    }

    public void LoadLocation(int _idLocation)
    {
        currentLocation = _idLocation;

        StartCoroutine(ELoadLocation());
    }

    public IEnumerator ELoadLocation()
    {
        loadingPopup.alpha = 1;

        // skyboxes and Main.sceneLocations are indexed by the same location number.
        RenderSettings.skybox = skyboxes[currentLocation];

        AsyncOperation loadLevel = SceneManager.LoadSceneAsync(Main.sceneLocations[currentLocation], LoadSceneMode.Additive);
        while (!loadLevel.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (loadLevel.isDone)
        {
            Time.timeScale = 1;

            // Clicks reach the game again only after the fade ends.
            LeanTween.alphaCanvas(loadingPopup, 0, 1f).onComplete = delegate () {
                loadingPopup.blocksRaycasts = false;
            };
            

            // targetMove and canDistance are set before Init, which resets the bike for the ride.
            switch (EndlessMap.instance.currentTypeMove)
            {
                case EndlessMap.TypeMove.player:
                    BikeController.instance.targetMove = BikeController.instance.gameObject.transform;
                    break;
                case EndlessMap.TypeMove.map:
                    BikeController.instance.targetMove = EndlessMap.instance.gameObject.transform;
                    break;
            }

            BikeController.instance.canDistance = true;

            BikeController.instance.Init();
        }
        yield return null;
}

    public void UnloadLocation() {
        // The scene is unloaded only once the popup fully covers the screen.
        LeanTween.alphaCanvas(loadingPopup, 1, 1f).onComplete = delegate () {
            loadingPopup.blocksRaycasts = true;
            SceneManager.UnloadScene(Main.sceneLocations[currentLocation]);
            Debug.Log(string.Format("Уровень {0}, локация {1} выгружена", LevelManager.instance.currentLevel, currentLocation));
        };
    }

    public void Continue(bool _minusLife)
    {
        // A life is taken only if one is left; with none, the bike is still reset.
        if (_minusLife && (GameProfile.instance.life - 1 >= 0))
        {
            GameProfile.instance.life--;
        }

        BikeController.instance.Reset();

        CloseFinish();
    }
}
