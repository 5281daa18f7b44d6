/*
 * Slideable widget that writes GameManager's total city population into its text every frame and
 * keeps the number in currentValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityPopulationWidget : SlideableWidget
{
    [Header("References")]
    public Text valueText;

    private int currentValue;

    public void SetValue(int value, bool showPopup)
    {
        valueText.text = value.ToString();
        currentValue = value;
    }

    private void Update()
    {
        SetValue(GameManager.GetTotalCityPopulation(), false);
    }
}
