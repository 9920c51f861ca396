/*
 * Runs the garage screen. SetBike shows one bike model, puts every bike back to its stored color,
 * and writes the choice to GameProfile only if that bike is unlocked. Colors move between the
 * picker, the bike's ColoredObject and BikeStats storage through SetColorBikeToPicker, SetColor
 * and ResetColor. Add raises one stat on the selected bike, capped at its maximum, and saves it.
 * SetDataInfo and the shop refresh keep the panels in step with the stored data.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageScript : MonoBehaviour {

	public ColorPicker picker;

	public GameObject[] bikes;
	int selectedBike;

	public BikeStatParam[] listBikeParams;

	public void SetColorBikeToPicker() {
		picker.CurrentColor = BikeStats.GetColor(selectedBike);
	}

	public void SetColor() {
		BikeStats.SetColor(selectedBike, bikes[selectedBike].GetComponent<ColoredObject>().currentColor);
	}

	public void ResetColor(int _id = -1) {
		// -1 stands for the currently selected bike.
		if(_id == -1) _id = selectedBike;
		bikes[_id].GetComponent<ColoredObject>().SetColor(BikeStats.GetColor(_id));
	}

	private static GarageScript _instance;
	public static GarageScript instance {
		get {
			if (_instance == null)
			{
				_instance = FindObjectOfType<GarageScript>();
			}
			return _instance;
		}
	}

	private void Awake() {

	}

	// Use this for initialization
	private void Start () {
		selectedBike = GameProfile.instance.selectedBike;

		SetBike(selectedBike);
	}

	public void SetBike(int _id) {
		selectedBike = _id;

		// A locked bike can still be previewed, but the profile's saved selection stays unchanged.
		if(GameProfile.instance.GetItemInfo("bike_" + selectedBike).unlock) {
			GameProfile.instance.selectedBike = selectedBike;
		}

		for(int i = 0; i < bikes.Length; i++) {
			// Every bike goes back to its stored color, so a picked but unsaved color is dropped.
			ResetColor(i);

			if(i == _id) {
				// The picker and shop button update only when this bike was hidden, so reselecting
				// the bike already shown leaves them alone.
				if(!bikes[i].activeSelf) {
					bikes[i].SetActive(true);

					SetColorBikeToPicker();

					ShopButton.GetShopButtonByName(string.Format("bike_{0}", i)).Select();
				}
			} else {
				if(bikes[i].activeSelf)
					bikes[i].SetActive(false);
			}
		}

		SetDataInfo();
		Shop.instance.RefreshAllButtons();
	}

	public void SetHand(int _id) {
		Debug.Log("Set Hand " + _id);
		GameProfile.instance.selectedHands = _id;
	}

	public bool Add(int _idParam, int _count) {
		BikeStats _bikeInfo = GetBikeInfo();

		switch(_idParam) {
			case 0:
				// Clamps the increment to what remains: gas 8, max 10 and count 5 give count 2 and
				// gas 10. Cases 1 and 2 do the same for control and brake, and any other id saves
				// the stats unchanged.
				if(_bikeInfo.gas + _count > _bikeInfo.gasMax) _count = (int)(_bikeInfo.gasMax - _bikeInfo.gas);

				if(_bikeInfo.gas != _bikeInfo.gasMax) {
					_bikeInfo.gas += _count;
				}
				break;
			case 1:
				if(_bikeInfo.control + _count > _bikeInfo.controlMax) _count = (int)(_bikeInfo.controlMax - _bikeInfo.control);

				if(_bikeInfo.control != _bikeInfo.controlMax) {
					_bikeInfo.control += _count;
				}
				break;
			case 2:
				if(_bikeInfo.brake + _count > _bikeInfo.brakeMax) _count = (int)(_bikeInfo.brakeMax - _bikeInfo.brake);

				if(_bikeInfo.brake != _bikeInfo.brakeMax) {
					_bikeInfo.brake += _count;
				}
				break;
			default:
				break;
		}

		_bikeInfo.Save();

		return false;
	}

	public void SetDataInfo() {
		listBikeParams[0].Init(GetBikeInfo(selectedBike));
		listBikeParams[1].Init(GetBikeInfo(selectedBike));
		listBikeParams[2].Init(GetBikeInfo(selectedBike));
	}

	public BikeStats GetBikeInfo() {
		return GetBikeInfo(selectedBike);
	}

	public BikeStats GetBikeInfo(int _id) {
		// Each call builds a new BikeStats object for the id.
		return new BikeStats(_id);
	}

	public void Clear() {
		// Deletes every PlayerPrefs key, not only the garage data.
		PlayerPrefs.DeleteAll();
		
		SetDataInfo();
		Shop.instance.RefreshAllButtons();
	}
}
