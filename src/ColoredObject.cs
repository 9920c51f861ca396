/*
 * Tints one material slot per renderer, with materialID[i] naming the slot of renderers[i], and
 * repaints on every colour a set picker reports.
 */
using UnityEngine;

public class ColoredObject : MonoBehaviour
{

    public ColorPicker picker;
    public Renderer[] renderers;
    public int[] materialID;
    public Color currentColor;

    // Use this for initialization
    void Start()
    {
        if (picker)
        {
            picker.onValueChanged.AddListener(delegate (Color color)
            {
                SetColor(color);
            });
        }
    }

    public void SetColor(Color _color)
    {
        currentColor = _color;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].materials[materialID[i]].color = currentColor;
        }
    }
}
