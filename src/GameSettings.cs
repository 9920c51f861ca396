/*
 * Copies inspector choices into static settings on Awake so other code can read them without a
 * scene reference; the statics outlive the component, so the last instance to wake sets them.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{

    public static bool unlock = false;
    public static bool useAds;
    public enum TypePayment
    {
        free,
        paid,
        innap
    }
    public static TypePayment currentPayment = TypePayment.free;

    public bool Unlock;
    public bool UseAds;
    public TypePayment CurrentPayment;

    private void Awake()
    {
        if (Unlock != unlock)
        {
            unlock = Unlock;
        }

        if (CurrentPayment != currentPayment)
        {
            currentPayment = CurrentPayment;
        }

        if (UseAds != useAds)
        {
            useAds = UseAds;
        }

        // Payment type overrides the ads flag: free forces ads on, paid forces them off, and innap
        // keeps the inspector value.
        switch (currentPayment)
        {
            case TypePayment.free:
                useAds = UseAds = true;
                break;
            case TypePayment.paid:
                useAds = UseAds = false;
                break;
            case TypePayment.innap:
                break;
            default:
                break;
        }
    }

}
