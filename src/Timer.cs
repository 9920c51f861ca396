/*
 * Counts down from timerMax while the game is frozen, updating an optional label and slider, and
 * fires timeOffEvent when the count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;

public class Timer : MonoBehaviour {

	public float timerMax = 10f;
	float _timerCur = 0f;
	float timerCur {
		get {
			return _timerCur;
		}
		set {
			_timerCur = value;
			if(text)
				text.text = string.Format("{0}", _timerCur);

			if(slider)
				slider.value = Mathf.Clamp01(timerCur / timerMax);
		}
	}
	bool timerFlag = false;
	
	public Text text;
	public Slider slider;

	public UnityEvent timeOffEvent;
	
	void Start () {
		
	}

	public void Init() {
		timerCur = timerMax;
		timerFlag = true;

		gameObject.SetActive(true);
		// Invoke runs on scaled time, so timeScale must be nonzero for Go to run.
		if(Time.timeScale == 0f)
			Time.timeScale = 1f;
		Invoke("Go", 0.01f);
	}

	void Go() {
		StartCoroutine(TimerCoroutine());
		
		if(Time.timeScale != 0f)
			Time.timeScale = 0f;
	}
	
	IEnumerator TimerCoroutine() {
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		while(true) {
			if(timerFlag) {
				if(timerCur > 0f) {
					// Steps down by 0.01 each frame, so the length depends on frame rate: a
					// timerMax of 10 lasts 1000 frames.
					timerCur -= 0.01f;
				} else {
					timerFlag = false;
					timeOffEvent.Invoke();
					yield return null;
				}
			}
			yield return wait;
		}
	}
}
