/*
 * Lets the user drag a picker marker across a colour image. A press records where inside the
 * marker it was grabbed. Each drag moves the marker to the pointer, held inside the image's
 * bounds, minus that grab offset. Awake caches a rect and the sprite's texture from the image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyColorPicker : MonoBehaviour , IPointerDownHandler, IDragHandler
{

    public Material[] BikeColors;
    public Vector2 startPos = new Vector2(20f, 20f);
    float sizeCurr;
    public Image image;
    public Image picker;

    private Rect rect;
    private Vector2 mousePos;

    private enum ESTATE
    {
        Hidden,
        Showed,
        Showing,
        Hidding
    }

    private ESTATE mState;

    private bool Showed = false;

 
	private Vector2 pointerOffset;
	private Color TempColor;
	private Color SelectedColor;

    public void ChangeColor()
    {
    }

    //события
    void Awake()
    {
        // Needs image to have a sprite; the rect takes startPos as its origin and the sprite's
        // texture-rect size.
        rect = new Rect(startPos.x, startPos.y, image.sprite.textureRect.size.x, image.sprite.textureRect.size.y);
        imageTexture = image.sprite.texture;
    }

    public void OnPointerDown(PointerEventData data)
	{
		Debug.Log(string.Format("mp {0} | lp {1}", mousePos, picker.rectTransform.localPosition));
		Debug.Log(data);
		// Moving the marker to last sibling draws it above the other children of its parent.
		picker.rectTransform.SetAsLastSibling();
		// pointerOffset is the press point in the marker's local space, so a drag keeps the same
		// grab point under the pointer.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(picker.rectTransform, data.position, data.pressEventCamera, out pointerOffset);
	}

    public void OnDrag(PointerEventData data)
	{
		if (picker.rectTransform == null)
			return;

		Vector2 pointerPosition = ClampToWindow(data);

		Vector2 localPointerPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(image.rectTransform, pointerPosition, data.pressEventCamera, out localPointerPosition))
		{
			picker.rectTransform.localPosition = localPointerPosition - pointerOffset;
		}
	}

	Vector2 ClampToWindow(PointerEventData data)
	{		
		Vector2 rawPointerPosition = data.position;

		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 0 and 2
		// give the minimum and maximum used to clamp the screen position.
		Vector3[] canvasCorners = new Vector3[4];
		image.rectTransform.GetWorldCorners(canvasCorners);

		float clampedX = Mathf.Clamp(rawPointerPosition.x, canvasCorners[0].x, canvasCorners[2].x);
		float clampedY = Mathf.Clamp(rawPointerPosition.y, canvasCorners[0].y, canvasCorners[2].y);

		Vector2 newPointerPosition = new Vector2(clampedX, clampedY);
		return newPointerPosition;
	}

    Texture2D imageTexture;

    private void Update()
    {
    }
}
