/*
 * Drives the race HUD and the mission rules. Init chooses a setup from the static currentMode (-1
 * for a free traffic ride, 0 for a level mission whose type comes from the level info), then loads
 * the location, starts traffic and shows the mission text. FixedUpdate then passes progress to
 * ChangePos on each physics step and runs the clock up or down, as SetTime chose. ChangePos moves
 * the progress slider, grants checkpoint time bonuses and ends the run through FinishDistance once
 * the goal is met, while FinishTime ends it when the countdown reaches zero. AddScore counts one
 * overtake and animates the score.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionManager : MonoBehaviour {

	/// <summary>
	/// Static, so the value survives scene loads. -1 means a free traffic ride and 0 means a level
	/// mission.
	/// </summary>
	public static int currentMode = -1;
	/// <summary>
	/// Zero-based mission type set by InitMission: -1 free ride, 0 reach the finish, 1 overtaking,
	/// 2 maximum speed, 3 oncoming lane. These match the indices of the missions array.
	/// </summary>
	public static int currentMission = -1;
	public static bool oneDirection = true;

	[Header("Right Panel")]
	public Text bikeSpeed;
	public Text bikeDistance;
	public Text bikeTime;

	[Header("Score")]
	public Text scoreText;
	public Text scoreTextPlus;

	[Header("Distance Panel")]
	public GameObject panelMission;
	public Text progressText;
	public Text missionText;
	public Text missionScore;

	public bool useTarget;
	public Transform target;

	public RectTransform distanceSliderHandler;
	public Slider distanceSlider;
	/// <summary>
	/// Indexed by mission type. GetTextMission fills {0} with the level's overtaking count, time or
	/// distance.
	/// </summary>
	public static string[] missions = new string[] {
		"Get to the finish line before time runs out.",
		"Perform a risky overtaking {0} times.",
		"Drive on a maximum speed for {0} seconds before time runs out.",
		"Drive on the oncoming traffic lane for {0} km before time runs out."
	};
	string[] progressTexts = new string[] {
		"MISSION",
		"PROGRESS"
	};
	/// <summary>
	/// SetTime replaces this value. -1 means no time limit, which also turns off checkpoint bonuses
	/// in ChangePos and the finish on a count-up clock.
	/// </summary>
	float timeMax = 60f;
	/// <summary>
	/// Seconds the mission text stays visible before it fades out.
	/// </summary>
	float timeDelay = 5f;

	public Image[] points;
	int countPointsCur;
	int countPointsMax;
	/// <summary>
	/// Fraction of the slider between checkpoints, equal to 1/(points+1).
	/// </summary>
	float tempPointDist;

	public Text timeTextPlus;

	int score;
	float _speed = 0f;
	public float speed {
		get {
			return _speed;
		}
		set {
			_speed = value;
			if(bikeSpeed)
				bikeSpeed.text = string.Format("{0:0} km/h", _speed);
		}
	}

	bool showDistanceMax = false;
	float distanceMax;
	float _distance = 0f;
	public float distance {
		get {
			return _distance;
		}
		set {
			_distance = value;
			if(bikeDistance)
				bikeDistance.text = string.Format(showDistanceMax ? "{0:0.0}/{1:0.0} km" : "{0:0.0} km", _distance, distanceMax);
		}
	}
	float _time = 0f;
	public float time {
		get {
			return _time;
		}
		set {
			_time = value;
			if(bikeTime)
				bikeTime.text = string.Format(_time != -1f ? "{0:0.0} s" : "---", _time);
		}
	}

	/// <summary>
	/// timeFlag runs the clock, and timeDir set to true makes it count up. updateInfo holds back
	/// all FixedUpdate work until Init has run.
	/// </summary>
	bool timeFlag = false;
	bool timeDir = false;
	bool updateInfo = false;

	// overtaking
	private float distanceMission;
	float _missionOvertaking;
	public float missionOvertaking {
		get {
			return _missionOvertaking;
		}
		set {
			_missionOvertaking = value;
			// The target count comes from the current level info, so that info must already be
			// loaded.
			missionScore.text = string.Format("Overtaking {0}/{1}", _missionOvertaking, LevelManager.instance.currentLevelInfo.overtaking);
		}
	}

	private static MissionManager _instance;
	public static MissionManager instance {
		get {
			if (_instance == null)
			{
				_instance = FindObjectOfType<MissionManager>();
			}
			return _instance;
		}
	}

	private void Start () {
		
	}

	public void Init() {
		Init(null);
	}

	public void Init(Transform _target) {
		// A null argument keeps the target assigned in the inspector.
		if(_target != null) target = _target;

		switch(currentMode) {
			case -1:
				InitMission(-1);

				break;
			case 0:
				// The level info numbers missions from 1, while mission ids here start at 0.
				InitMission(LevelManager.instance.currentLevelInfo.mission - 1);

				break;
			default:
				break;
		}

		updateInfo = true;
	}

	private void InitMission(int _idMission) {
		currentMission = _idMission;
		distanceSlider.gameObject.SetActive(false);
		switch(_idMission) {
			case -1: // traffic
				SetTime(1);
				SetDistance();

				(Game.instance as GameCanvasScript).LoadLocation(Random.Range(0, 3));

				// Integer Random.Range excludes its upper bound, so bike 0 gives 40 to 49 and each
				// later bike widens the range by 10. The TrafficManager.Init shown replaces this
				// range with half the bike's top clamp speed.
				int _speed = Random.Range(40, 40 + (GameProfile.instance.selectedBike + 1) * 10);
				// Random.Range(3, 5) yields a traffic scale of 3 or 4.
				TrafficManager.instance.Init(false, new Vector2(_speed, _speed), Random.Range(3, 5));

				BikeController.instance.canDistance = true;

				panelMission.SetActive(false);

				break;
			case 0:
				// Counts down from the level time.
				SetTime(-1);
				SetDistance();
			
				(Game.instance as GameCanvasScript).LoadLocation();
				TrafficManager.instance.Init(LevelManager.instance.currentLevelInfo.oneDirection, LevelManager.instance.currentLevelInfo.speed, LevelManager.instance.currentLevelInfo.traffic);

				panelMission.SetActive(true);
				progressText.text = progressTexts[0];
				missionText.text = GetTextMission(LevelManager.instance.currentLevel);

				// Fades the mission text in, holds it for timeDelay seconds and fades it out, then
				// changes the header to PROGRESS and shows the slider.
				LeanTween.alphaText(missionText.rectTransform, 1f, 0.2f).setEase(LeanTweenType.easeInOutCubic).onComplete = delegate() {
					LeanTween.alphaText(missionText.rectTransform, 0f, 0.2f).setEase(LeanTweenType.easeInOutCubic).setDelay(timeDelay).onComplete = delegate() {
						progressText.text = progressTexts[1];
						distanceSlider.gameObject.SetActive(true);
					};
				};
		  
				break;
			case 1:
				// Overtaking missions run without a clock, and the score label fades in instead of
				// the slider.
				SetTime(0);
				SetDistance();
			
				(Game.instance as GameCanvasScript).LoadLocation();
				TrafficManager.instance.Init(LevelManager.instance.currentLevelInfo.oneDirection, LevelManager.instance.currentLevelInfo.speed, LevelManager.instance.currentLevelInfo.traffic);

				panelMission.SetActive(true);
				progressText.text = progressTexts[0];
				missionText.text = GetTextMission(LevelManager.instance.currentLevel);

				LeanTween.alphaText(missionText.rectTransform, 1f, 0.2f).setEase(LeanTweenType.easeInOutCubic).onComplete = delegate() {
					LeanTween.alphaText(missionText.rectTransform, 0f, 0.2f).setEase(LeanTweenType.easeInOutCubic).setDelay(timeDelay).onComplete = delegate() {
						progressText.text = progressTexts[1];
						LeanTween.alphaText(missionScore.rectTransform, 1f, 0.2f).setEase(LeanTweenType.easeInOutCubic);
					};
				};
		  
				// Setting the property also writes the 0/target label.
				missionOvertaking = 0;
				break;
			case 2:
				SetTime(-1);
				SetDistance();
			
				(Game.instance as GameCanvasScript).LoadLocation();
				TrafficManager.instance.Init(LevelManager.instance.currentLevelInfo.oneDirection, LevelManager.instance.currentLevelInfo.speed, LevelManager.instance.currentLevelInfo.traffic);

				panelMission.SetActive(true);
				progressText.text = progressTexts[0];
				missionText.text = GetTextMission(LevelManager.instance.currentLevel);

				LeanTween.alphaText(missionText.rectTransform, 1f, 0.2f).setEase(LeanTweenType.easeInOutCubic).onComplete = delegate() {
					LeanTween.alphaText(missionText.rectTransform, 0f, 0.2f).setEase(LeanTweenType.easeInOutCubic).setDelay(timeDelay).onComplete = delegate() {
						progressText.text = progressTexts[1];
						distanceSlider.gameObject.SetActive(true);
					};
				};
		  
				break;
			case 3:
				SetTime(-1);
				SetDistance();
			
				(Game.instance as GameCanvasScript).LoadLocation();
				TrafficManager.instance.Init(LevelManager.instance.currentLevelInfo.oneDirection, LevelManager.instance.currentLevelInfo.speed, LevelManager.instance.currentLevelInfo.traffic);

				panelMission.SetActive(true);
				progressText.text = progressTexts[0];
				missionText.text = GetTextMission(LevelManager.instance.currentLevel);

				LeanTween.alphaText(missionText.rectTransform, 1f, 0.2f).setEase(LeanTweenType.easeInOutCubic).onComplete = delegate() {
					LeanTween.alphaText(missionText.rectTransform, 0f, 0.2f).setEase(LeanTweenType.easeInOutCubic).setDelay(timeDelay).onComplete = delegate() {
						progressText.text = progressTexts[1];
						distanceSlider.gameObject.SetActive(true);
					};
				};
		  
				break;
			default:
				break;
		}
	}

	public static string GetTextMission(int _idMission) {
		// The argument is a level id; callers pass the current level, which also supplies the
		// filled-in number.
		int _idMissionType = LevelManager.instance.GetLevelInfo(_idMission).mission - 1;

		// Type 0 (reach the finish) has no placeholder, so _info stays empty.
		string _info = string.Empty;
		switch(_idMissionType) {
			case 1:
				_info = LevelManager.instance.currentLevelInfo.overtaking.ToString();

				break;
			case 2:
				_info = LevelManager.instance.currentLevelInfo.time.ToString();
				
				break;
			case 3:
				_info = LevelManager.instance.currentLevelInfo.distance.ToString();

				break;
			default:
				break;
		}
		
		return string.Format(missions[_idMissionType], _info);
	}

	/// <summary>
	/// _dir 1 counts up from zero with no limit and -1 counts down from the level time. Any other
	/// value shows --- and removes the limit without changing timeFlag.
	/// </summary>
	private void SetTime(int _dir) {
		switch(_dir) {
			case 1:
				timeDir = true;
				timeMax = -1f;
				time = 0f;

				timeFlag = true;
				break;
			case -1:
				timeDir = false;
				timeMax = LevelManager.instance.currentLevelInfo.time;
				time = timeMax;

				timeFlag = true;
				
				break;
			default:
				timeMax = -1f;
				time = timeMax;

				break;
		}
	}

	private void SetDistance() {
		distanceSlider.value = 0;

		countPointsMax = LevelManager.instance.currentLevelInfo.points;
		countPointsCur = 0;
		distanceMax = LevelManager.instance.currentLevelInfo.distance;
		// Example: 3 points gives 0.25, which puts the checkpoints at 25%, 50% and 75% of the
		// level distance.
		tempPointDist = 1f / (countPointsMax + 1);

		// Markers past the level's point count are hidden, and null entries are skipped.
		for(int i = 0; i < points.Length; i++) {
			if(i < points.Length) {
				if(points[i] != null) {
					if(i < countPointsMax) {
						if(!points[i].gameObject.activeSelf) {
							points[i].gameObject.SetActive(true);
						}
					} else {
						if(points[i].gameObject.activeSelf)
							points[i].gameObject.SetActive(false);
					}
				}
			}
		}

		distanceSlider.value = 0;
	}

	private void SetMission(bool _state) {
		if(_state) {
			
		}
	}

	private void FixedUpdate() {
		if(updateInfo) {

			// With useTarget, progress is the target's z divided by 500; otherwise it is the
			// distance property.
			ChangePos(useTarget ? target.position.z / 500f : distance);

			// Counting up stops only when timeMax is set. Counting down stops at zero, sets time
			// to 0 and calls FinishTime once, because timeFlag is cleared.
			if(timeFlag) {
				if(timeDir) {
					time += Time.fixedDeltaTime;

					if(timeMax != -1f && time >= timeMax) {
						timeFlag = false;
						
						FinishTime();
					}
				} else {
					if(time > 0f) {
						time -= Time.fixedDeltaTime;
					} else if(time <= 0f) {
						timeFlag = false;
						time = 0f;
						
						FinishTime();
					}
				}
			}
		}
	}

	public void ChangePos(float _curDist) {
		// Writes the backing field, so the distance label is not refreshed here.
		_distance = _curDist;

		if(currentMode != -1) {
			// Free ride (mode -1) skips all slider and finish logic. Example: distance 2.5 with a
			// maximum of 5 gives 0.5.
			distanceSlider.value = Mathf.Clamp01(_distance / distanceMax);

			// Checkpoints count only in timed missions. At most three are checked, and each needs
			// the slider past the next multiple of tempPointDist.
			if(timeMax != -1f) {
				if(countPointsCur == 0 && distanceSlider.value > tempPointDist)
					FinishPoint();
				else if(countPointsCur == 1 && distanceSlider.value > tempPointDist * 2)
					FinishPoint();
				else if(countPointsCur == 2 && distanceSlider.value > tempPointDist * 3)
					FinishPoint();
			}

			// && binds tighter than ||, so this reads: the slider is at the end in missions 0, 2
			// or 3, or there are enough overtakes in mission 1. Clearing updateInfo stops
			// FixedUpdate, so FinishDistance fires only once.
			if(distanceSlider.value == 1 && (currentMission == 0 || currentMission == 2 || currentMission == 3)
			|| (currentMission == 1 && missionOvertaking >= LevelManager.instance.currentLevelInfo.overtaking)) {
				updateInfo = false;
				
				FinishDistance();
			}
		}
	}

	public void FinishPoint() {
		if(countPointsCur < countPointsMax) {

			countPointsCur++;

			// Each checkpoint adds a full timeMax: with a level time of 30, 10 s left becomes 40
			// s.
			time += timeMax;
			
			timeTextPlus.text = string.Format("Time +{0}", timeMax);

			LeanTween.alphaText(timeTextPlus.rectTransform, 1f, 0.5f).onComplete = delegate() {
				LeanTween.alphaText(timeTextPlus.rectTransform, 0f, 0.5f).setDelay(0.5f);
			};
		}
	}

	public void FinishDistance() {
		// Reaching the goal calls ShowFinishInvoke, a different entry from the timeout path in
		// FinishTime.
		Game.instance.ShowFinishInvoke(1f, true);
	}

	public void FinishTime() {
		Game.instance.ShowFinish();
	}

	public void AddScore(int _score) {
		int _prevScore = score;

		// Every scored event also counts as one overtake, which ChangePos checks in mission 1.
		missionOvertaking++;

		score += _score;

		// Tweens the shown number from the old score to the new one over 0.5 s through UpdateText.
		LeanTween.value(gameObject, UpdateText, _prevScore, score, 0.5f).setEase(LeanTweenType.easeInOutCubic);

		scoreTextPlus.text = string.Format("Score +{0}", _score);

		LeanTween.alphaText(scoreTextPlus.rectTransform, 1f, 0.2f).onComplete = delegate() {
			LeanTween.alphaText(scoreTextPlus.rectTransform, 0f, 0.2f).setDelay(0.3f);
		};
	}
	
	private void UpdateText(float _value) {
		// Truncates the tweened float to a whole number for display.
		if(scoreText) scoreText.text = ((int)_value).ToString();
	}
}
