/*
 * Copies the material color onto a UI image on Awake, editor included.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MaterialColorToImage : MonoBehaviour {

	public Image image;
	public Material material;
	
	private void Awake () {
		image.color = material.color;
	}
}
