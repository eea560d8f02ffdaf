/*
 * Keeps a number label and up to two sliders in step for a stat bar. SetValue and SetValueWithMax
 * show a plain value, and SetValueWithMax also hides the back slider and the border. SetValueDiff
 * shows the current value plus a coloured change. Its front slider sits at the lower of the two
 * values and its back slider at the higher, tinted by whether the change goes in the wanted
 * direction.
 */
using UnityEngine;

// Combines an UISlider and an UILabel under a common view and interface.
public class MonsterUISliderLabelCombo : MonoBehaviour {
	public UILabel valueLabel;
	public UISlider slider;
    public UISlider sliderBack=null;
    public UISprite border = null;
    public Color positiveColor = Color.green;
    public Color negativeColor = Color.red;

    public void SetValue(float abs, float relative)
    {
        if (valueLabel)
        {
            valueLabel.text = abs.ToString();
        }

        if (slider)
        {
            slider.value = relative;
        }
    }

    public void SetValueDiff(float currentStat, float deltaStat, float maxStat, bool positive)
    {
        // positive says which sign counts as good; a zero delta counts as good either way.
        bool deltaok = (positive == true) ? (deltaStat >= 0.0f) : (deltaStat <= 0.0f);
        // True exactly when deltaStat is negative.
        bool curhigher = currentStat > (currentStat + deltaStat);

        // Ceiling is taken before the absolute value: -2.5 gives 2 and 2.1 gives 3, so a delta
        // between -1 and 0 rounds to 0 and shows no change.
        int deltaround = Mathf.Abs(Mathf.CeilToInt(deltaStat));

        if (valueLabel)
        {
            string current = Mathf.CeilToInt(currentStat).ToString();
            string ptm = string.Empty;

            if (deltaround != 0)
            {
                string color = (deltaok) ? ToBBColorCode(positiveColor) : ToBBColorCode(negativeColor);
         
                // With current 10.2, delta 2.1, positive true and Color.green, the label reads
                // "11[00FF00] + 3[-]".
                ptm = color + ((deltaStat > 0.0f) ? " + " : " - ") + deltaround.ToString() + "[-]";
            }

            valueLabel.text = current + ptm;
        }

        if (slider)
        {
            // The front slider shows the smaller value and the back slider the larger: current 8,
            // delta -3 and max 10 give 0.5 in front and 0.8 behind.
            slider.value = ((curhigher)?(currentStat+deltaStat):currentStat) / maxStat;
        }

        if (sliderBack)
        {
            sliderBack.gameObject.SetActive(true);
            sliderBack.value = ((curhigher) ? (currentStat) : (currentStat + deltaStat)) / maxStat;
            // The back slider's object must also carry a UISprite, which takes the good or bad
            // colour.
            sliderBack.GetComponent<UISprite>().color = (deltaok) ? (positiveColor) : (negativeColor);
        }

        if (border)
        {
            border.gameObject.SetActive(deltaround != 0);
            border.color = (deltaok) ? (positiveColor) : (negativeColor);
        }
    }

    public void SetValueWithMax(float current, float max)
    {
        if (valueLabel)
        {
            // Rounds to the nearest integer here, whereas SetValueDiff rounds up.
            valueLabel.text = Mathf.RoundToInt(current).ToString();
        }

        if (slider)
        {
            slider.value = current / max;
        }

        if (sliderBack)
        {
            sliderBack.gameObject.SetActive(false);
        }

        if (border)
        {
            border.gameObject.SetActive(false);
        }
    }

    private string ToBBColorCode(Color color)
    {
        // Each channel is scaled to 0–255, floored and written as two hex digits, and alpha is
        // ignored; the result "[RRGGBB]" is the inline colour tag that "[-]" closes.
        string r = Mathf.FloorToInt(color.r * 255).ToString("X2");
        string g = Mathf.FloorToInt(color.g * 255).ToString("X2");
        string b = Mathf.FloorToInt(color.b * 255).ToString("X2");

        return "[" + r + g + b + "]";
    }
}
