/*
 * HP bar for the rune AT mode: a slider whose value changes replay feedback tweens, plus the
 * unit's name label and a visibility toggle.
 */
using UnityEngine;

public class RuneATModeHp : MonoBehaviour
{
    [SerializeField]
    private UISlider slider;
    [SerializeField]
    private UILabel unitName;
    [SerializeField]
    private UITweener[] tweens;

    public float Value
    {
        get
        {
            return slider.value;
        }
        set
        {
            // Equal values return early, so tweens replay only on a real change.
            if (slider.value == value)
                return;

            slider.value = value;

            for (int i = 0; i < tweens.Length; ++i)
            {
                // Only idle tweens restart; a running one continues, and OnTweenFinish disables it
                // so the next change can replay it.
                if (tweens[i].enabled == false)
                {
                    tweens[i].enabled = true;
                    tweens[i].ResetToBeginning();
                    tweens[i].PlayForward();
                }
            }
        }
    }

    public bool Visible
    {
        get
        {
            return this.gameObject.activeSelf;
        }
        set
        {
            if (this.gameObject != null && this.gameObject.activeSelf != value)
            {
                this.gameObject.SetActive(value);
            }
        }
    }

    public void Initialize()
    {
        // Value is set before the tweens are disabled, so the change to 1 leaves none playing.
        Value = 1;

        // Integer division drops the last two digits of ATAT_Id to get the card id, e.g. 12345
        // gives 123.
        var AT = MainSystem.level.stageConfig.ATAT_Id / 100;
        unitName.text = StringTable.GetCardName(AT);

        for (int i = 0; i < tweens.Length; ++i)
        {
            tweens[i].enabled = false;
        }
    }

    public void OnTweenFinish(UITweener tween)
    {
        tween.enabled = false;
    }
}
