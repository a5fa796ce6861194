/*
 * Drives a child slider from the parent's health every frame, and disables itself when no health
 * component is found.
 */
using UnityEngine.UI;
using UnityEngine;

public class HealthbarScript : MonoBehaviour
{
    private float currentHPValue;
    
    private HealthComponent hpComponent;
    
    private Slider slider;

    private void Start()
    {
        hpComponent = GetComponentInParent<HealthComponent>();
        if (hpComponent == null)
        {
            enabled = false;
            return;
        }
        slider = GetComponentInChildren<Slider>();
        // The maximum is set only once, so the health value at Start counts as a full bar.
        slider.maxValue = hpComponent.health;
    }

    private void Update()
    {
        slider.value = hpComponent.health;
    }
}
