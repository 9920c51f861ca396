/*
 * Spawns traffic cars ahead of the bike and reuses them. Init resets the pools and sets direction
 * and density, and it must run before any car spawns or is retired. FixedUpdate starts spawning
 * once EndlessMap exists and calls Spawn at an interval that shortens as the bike speeds up. Spawn
 * places up to four cars in random lanes at free spots, reusing inactive cars of the same prefab
 * from carDisabled before it instantiates new ones. CarOff deactivates a car and returns it to the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrafficManager : MonoBehaviour {

	public GameObject[] carPrefabs;

	List<CarScript> carEnabled;
	List<CarScript> carDisabled;

	public bool oneDirection = true;

	public float distanceOffTo = 600f;
	public float distanceOffBack = 10f;

	/// <summary>
	/// Spawn distance ahead of the bike per lane: the one-direction row when all traffic goes one
	/// way, otherwise lanes 0 and 1 spawn farther ahead.
	/// </summary>
	private float[] distanceSpawnOneDirection = new float[] {200f, 200f, 200f, 200f};
	private float[] distanceSpawn = new float[] {400f, 400f, 200f, 200f};

	public float trafficScale = 0f;
	public float timeSpawnCur = 0f;
	public float timeSpawnMax = 1f;

	public Transform[] LinesT;
	public Vector3[] linesV;

	public Vector2 randomSpeed = new Vector2(50, 70);

	public bool timerSpawn;

	private static TrafficManager _instance;
	public static TrafficManager instance {
		get {
			if (_instance == null)
			{
				_instance = FindObjectOfType<TrafficManager>();
			}
			return _instance;
		}
	}

	void Awake () {
		
	}

	void Start () {
		
	}

	public void Init(bool _oneDirection, Vector2 _randomSpeed, float _trafficScale) {
		carDisabled = new List<CarScript>();
		carEnabled = new List<CarScript>();
		
		oneDirection = _oneDirection;

		// Both bounds are set to half the bike's top Z speed; the _randomSpeed argument is not
		// used.
		randomSpeed = new Vector2(BikeController.instance.clamp_speedZ.y / 2, BikeController.instance.clamp_speedZ.y / 2);
		trafficScale = _trafficScale;

		// Example: a scale of 3 gives 10 - 9 = 1 s between spawns, and the clamp keeps the
		// interval between 1 and 10 s.
		timeSpawnMax = Mathf.Clamp(10f - trafficScale * 3f, 1f, 10f);
	}

	void FixedUpdate () {
		if(EndlessMap.instance && !timerSpawn) {
			timerSpawn = true;
		}

		// Recomputed every step using the current speed: a scale of 3 at speedZ 50 gives 10 - 4.5
		// = 5.5 s.
		timeSpawnMax = Mathf.Clamp(10f - trafficScale * 3f * BikeController.instance.speedZ / 100f, 1f, 10f);
		if(Time.timeScale > 0f && timerSpawn) {
			if(timeSpawnCur < timeSpawnMax) {
				timeSpawnCur += Time.fixedDeltaTime;
			} else {
				timeSpawnCur = 0f;
				Spawn();
			}
		}
	}

	int currentLine = 0;
	int countCar = 0;
	Vector3 tempSpawnPos = Vector3.zero;
	public void Spawn() {
		currentLine = 0;
		// Integer range, so 1 to 4 attempts, each in lane 0 to 3. A blocked spot returns
		// Vector3.zero and that attempt is skipped.
		countCar = Random.Range(1, 5);
		
		for(int i = 0; i < countCar; i++) {
			currentLine = Random.Range(0, 4);
			// Resets the retry count used by the ranged GetNewPos overload.
			counter = 0;
			tempSpawnPos = GetNewPos(currentLine);
			
			if(tempSpawnPos != Vector3.zero) {
				
				CarScript _car = GetCar(Random.Range(0, carPrefabs.Length), tempSpawnPos, GetRotation(currentLine > 1));
				
				// Speeds vary by up to 10 beyond either randomSpeed bound.
				_car.Init(Random.Range(randomSpeed.x - 10f, randomSpeed.y + 10f), currentLine);
			}
		}
	}

	private CarScript GetCar(int _id, Vector3 _pos, Quaternion _qua) {
		CarScript _carObj = null;
		
		if(carDisabled.Count > 0) {
			// Only a car built from the same prefab index is reused. Remove does not disturb the
			// loop, because break ends the enumeration right after it.
			foreach(CarScript _temp in carDisabled) {
				if(!_temp.gameObject.activeSelf && _temp.id == _id) {
					_temp.gameObject.transform.position = _pos;
					_temp.gameObject.transform.rotation = _qua;
					_carObj = _temp;
					_temp.ChangeColor();
					_temp.gameObject.SetActive(true);
					carDisabled.Remove(_temp);
					break;
				}
			}
		}
		
		if(_carObj == null) {
			_carObj = Instantiate(carPrefabs[_id], _pos, _qua).GetComponent<CarScript>();
			// New cars are parented under the map's cars container.
			_carObj.gameObject.transform.parent = EndlessMap.instance.carsParent;
		}
		
		carEnabled.Add(_carObj);
		
		return _carObj;
	}
	
	Vector3 tempPos;
	int counter = 0;
	Vector3 spawnOffset = new Vector3(0f, 1f, -10f);
	Vector3 spawnSize = new Vector3(2f, 1f, 20f);
	private Vector3 GetNewPos(int _currentLine) {
		tempPos.x = LinesT[_currentLine].position.x + Random.Range(-0.5f, 0.5f);
		tempPos.y = LinesT[_currentLine].position.y; 

		if(oneDirection) {
			tempPos.z = BikeController.instance.transform.position.z + distanceSpawnOneDirection[_currentLine] + Random.Range(-10f, 10f);
		} else {
			tempPos.z = BikeController.instance.transform.position.z + distanceSpawn[_currentLine] + Random.Range(-10f, 10f);
		}

		// CheckBox takes half extents, so this tests a 4 x 2 x 40 box centred 10 units behind the
		// point for any collider.
		if(!Physics.CheckBox(tempPos + spawnOffset, spawnSize)) {
			return tempPos;
		}
		else {
			return Vector3.zero;
		}
	}

	private Vector3 GetNewPos(int _currentLine, Vector3 _posStart, Vector3 _posEnd) {
		tempPos = new Vector3(LinesT[_currentLine].position.x + Random.Range(-0.3f, 0.3f), LinesT[_currentLine].position.y, Random.Range((int)_posStart.z, (int)_posEnd.z));

		if(!Physics.CheckBox(tempPos + new Vector3(0f, 1f, 0f), new Vector3(2f, 1f, 10f))) {
			return tempPos;
		}
		else {
			// Retries up to three more times, four tries in all, before giving up with
			// Vector3.zero.
			if(counter < 3) {
				counter++;
				tempPos = GetNewPos(_currentLine, _posStart, _posEnd);
				return tempPos;
			} else {
				return Vector3.zero;
			}
		}
	}

	Quaternion quaTo = new Quaternion(0f, 180f, 0f, 0f);
	Quaternion quaBack = Quaternion.identity;
	private Quaternion GetRotation(bool _direction) {
		// One-way traffic always faces quaTo. Two-way traffic gives lanes 2 and 3 quaTo and lanes
		// 0 and 1 the identity rotation.
		if(oneDirection) {
			return quaTo;
		} else {
			return (_direction ? quaTo : quaBack);
		}
	}

	public void CarOff(CarScript _car) {
		// Cars not in carEnabled are ignored, so a second call for the same car does nothing.
		if(carEnabled.Contains(_car)) {
			_car.gameObject.SetActive(false);
			carEnabled.Remove(_car);
			carDisabled.Add(_car);
		}
	}
}
