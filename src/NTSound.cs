using UnityEngine;

/// <summary>
/// A named sound on its own object, found by that object's name.
/// </summary>
public class NTSound : MonoBehaviour
{
    public AudioSource audio;

    void Awake()
    {
        if (audio == null)
        {
            audio = GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Scans active NTSounds on every call and returns the first match, or null.
    /// </summary>
    public static NTSound GetSound(string _name)
    {
        var _sounds = FindObjectsOfType<NTSound>();

        for (int i = 0; i < _sounds.Length; i++)
        {
            if (_sounds[i].gameObject.name == _name)
            {
                return _sounds[i];
            }
        }

        return null;
    }

    public void PlayOneShot()
    {
        audio.PlayOneShot(audio.clip);
    }
}
