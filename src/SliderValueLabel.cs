/*
 * Mirrors a Slider's value as whole-number text on this object's Text, set once at Start and again
 * on every value change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SliderValueLabel : MonoBehaviour
{
    public Slider Slider;

    Text m_Text;
    // Use this for initialization
    void Start()
    {
        m_Text = GetComponent<Text>();
        SetValue(Slider.value);
        Slider.onValueChanged.AddListener(SetValue);
    }

    void SetValue(float value)
    {
        m_Text.text = Mathf.RoundToInt(value).ToString();
    }
}
