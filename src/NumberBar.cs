/*
 * Displays a value within a min–max range as a text label and as a bar whose local x scale moves
 * toward the value's fraction of that range. The property setters validate or clamp values and
 * call updateText when the label would change. The bar is driven separately: Update eases it each
 * frame and applyBarTransition snaps it at once. ExecuteInEditMode lets Update run in the editor
 * as well, so the bar follows inspector edits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NumberBar : MonoBehaviour {
    [SerializeField]
    bool showMax = false;
    [SerializeField]
    int numberOfDecimals = 0;
    [SerializeField]
    float minValue = 0f;
    [SerializeField]
    float maxValue = 1f;
    [SerializeField]
    float currentValue;
    public Transform bar;
    [SerializeField]
    TextMesh valueText;
    public float transitionSpeed = 1f;

    public bool ShowMax
    {
        get
        {
            return showMax;
        }

        set
        {
            // XOR is true only when the new flag differs from the stored one, so the text is
            // rebuilt only on an actual change.
            if (showMax ^ value)
            {
                showMax = value;
                updateText();
            }
        }
    }

    public int NumberOfDecimals
    {
        get
        {
            return numberOfDecimals;
        }

        set
        {
            if (numberOfDecimals != value)
            {
                numberOfDecimals = value;
                updateText();
            }
        }
    }

    public float MinValue
    {
        get
        {
            return minValue;
        }
        set
        {
            // Equal values are rejected too, which keeps maxValue - minValue above zero for the
            // fraction computed in Update and applyBarTransition.
            if (value >= maxValue)
            {
                throw new System.ArgumentException("MinValue must be smaller than MaxValue. Tried to set to " + value + " when max was " + maxValue + ".");
            }

            if (minValue != value)
            {
                minValue = value;

                // The text is refreshed only when raising the minimum pushes currentValue up;
                // otherwise the shown number stays the same.
                if (currentValue < minValue)
                {
                    currentValue = minValue;
                    updateText();
                }
            }
        }
    }

    public float MaxValue
    {
        get
        {
            return maxValue;
        }
        set
        {
            if (value <= minValue)
            {
                throw new System.ArgumentException("MaxValue must be larger than MinValue. Tried to set to " + value + " when min was " + minValue + ".");
            }

            if (maxValue != value)
            {
                maxValue = value;

                if (currentValue > maxValue)
                {
                    currentValue = maxValue;
                    updateText();
                }
                else if (showMax)
                {
                    // When the maximum is part of the label, as in "5/10", a new max changes the
                    // text even though currentValue is unchanged.
                    updateText();
                }
            }
        }
    }

    public float CurrentValue
    {
        get
        {
            return currentValue;
        }

        set
        {
            // Out-of-range values throw instead of being clamped; an in-range value always
            // rebuilds the text, even if it equals the current one.
            if (value > maxValue)
            {
                throw new System.ArgumentException("Value must be smaller than or equal to MaxValue. Tried to set to " + value + " when max was " + maxValue + ".");
            }

            if (value < minValue)
            {
                throw new System.ArgumentException("Value must be larger than or equal to MinValue. Tried to set to " + value + " when min was " + minValue + ".");
            }
            currentValue = value;
            updateText();
        }
    }

    public TextMesh ValueText
    {
        get
        {
            return valueText;
        }
        set
        {
            // Assigns first and rebuilds the text only for a non-null mesh, so a newly set mesh
            // shows the current value at once.
            if ((valueText = value) != null)
            {
                updateText();
            }
        }
    }

    public void Update()
    {

        if (bar != null)
        {
            // Target fraction of the range: min 0, max 10 and current 5 give 0.5.
            var newBarValue = (currentValue - minValue) / (maxValue - minValue);
            var barLocalScale = bar.localScale;

            if (barLocalScale.x != newBarValue)
            {
                // Largest change allowed this frame: with transitionSpeed 1 at 0.02 s per frame
                // the bar moves 0.02 per frame, so it crosses the full width in one second.
                float tempSpeed = transitionSpeed * Time.deltaTime;
                // Within one step of the target it snaps, so it never overshoots and stops
                // changing once equal.
                if (Mathf.Abs(barLocalScale.x - newBarValue) <= tempSpeed)
                {
                    barLocalScale.x = newBarValue;
                }
                else if (bar.localScale.x > newBarValue)
                {
                    // Shrinking starts from at most 1 and growing from at least 0, so a scale
                    // outside 0..1 is pulled back into range before stepping.
                    barLocalScale.x = Mathf.Min(1f, bar.localScale.x) - tempSpeed;
                }
                else
                {
                    barLocalScale.x = Mathf.Max(0f, bar.localScale.x) + tempSpeed;
                }

                bar.localScale = barLocalScale;
            }
        }
    }

    public void applyBarTransition()
    {
        if (bar != null)
        {
            var barLocalScale = bar.localScale;

            // Sets the target fraction directly, skipping the eased movement done in Update.
            barLocalScale.x = (currentValue - minValue) / (maxValue - minValue);
            bar.localScale = barLocalScale;
        }
    }

    void updateText()
    {
        if (valueText != null)
        {
            string txt = roundToNumOfDec(currentValue, numberOfDecimals).ToString();
            if (showMax)
            {
                // Produces a label such as "3.14/10", with both numbers rounded to the same number
                // of decimals.
                txt += "/" + roundToNumOfDec(maxValue, numberOfDecimals);
            }
            valueText.text = txt;
        }
    }

    static float roundToNumOfDec(float number, int numberOfDecimals)
    {
        // Rounds by scaling: 3.14159 with 2 decimals becomes 314.159, which rounds to 314 and then
        // divides back to 3.14.
        float decimalMultiplier = Mathf.Pow(10, numberOfDecimals);

        return Mathf.Round(number * decimalMultiplier) / decimalMultiplier;
    }
}
