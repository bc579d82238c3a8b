/*
 * Head-up display for ability texts on a unit. Benefit and harmful messages each cycle through
 * ABILITY_TEXT_COUNT label slots, so a new message reuses the oldest slot and replays its tween.
 * Init resets every tween and hides the texts, and disabling the object hides them again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HUDAbility : MonoBehaviour
{
    private const int ABILITY_TEXT_COUNT = 2;

    [System.Serializable]
    public struct AbilityText
    {
        public GameObject obj;
        public UILabel label;
    }

    /// <summary>
    /// Entries match benefitTweenStarter by index; SetActiveAbilityEffect loops ABILITY_TEXT_COUNT
    /// times over both this array and harmful.
    /// </summary>
    [SerializeField]
    private AbilityText[] benefit = new AbilityText[ABILITY_TEXT_COUNT];
    [SerializeField]
    private UITweenerStarter[] benefitTweenStarter = new UITweenerStarter[ABILITY_TEXT_COUNT];
    [SerializeField]
    private AbilityText[] harmful = new AbilityText[ABILITY_TEXT_COUNT];
    [SerializeField]
    private UITweenerStarter[] harmfulTweenStarter = new UITweenerStarter[ABILITY_TEXT_COUNT];

    [SerializeField]
    private GameObject rootObject;
    public GameObject RootObject { get { return rootObject; } }

    public UIFollowTarget uiFollowTarget;

    /// <summary>
    /// Counts the messages shown; modulo ABILITY_TEXT_COUNT, the count picks the next slot.
    /// </summary>
    private int benefitCounter = 0;
    private int harmfulCounter = 0;

    public bool Visible
    {
        get
        {
            return this.gameObject.activeSelf;
        }

        set
        {
            // Calls SetActive only when the state actually changes.
            if (this.gameObject.activeSelf != value)
                this.gameObject.SetActive(value);
        }
    }

    void Awake()
    {
    }

    void OnDisable()
    {
        SetActiveAbilityEffect(false);
    }

    public void Init()
    {
        for (int i = 0; i < benefitTweenStarter.Length; ++i)
        {
            benefitTweenStarter[i].InitTweens();
        }

        for (int i = 0; i < harmfulTweenStarter.Length; ++i)
        {
            harmfulTweenStarter[i].InitTweens();
        }

        SetActiveAbilityEffect(false);
    }

    private void SetActiveAbilityEffect(bool active)
    {
        for (int i = 0; i < ABILITY_TEXT_COUNT; ++i)
        {
            // Null objects are skipped here, though SetAbilityText does not check for them.
            if (benefit[i].obj != null)
            {
                benefit[i].obj.SetActive(active);
            }

            if (harmful[i].obj != null)
            {
                harmful[i].obj.SetActive(active);
            }
        }
    }

    public void SetAbilityText(string textKey, bool isBenefit = false)
    {
        int idx = 0;
        if (isBenefit)
        {
            // With two slots, the first, second and third benefit messages use slots 0, 1 and 0.
            idx = benefitCounter % ABILITY_TEXT_COUNT;

            benefit[idx].label.text = StringTable.Get(textKey);
            benefit[idx].obj.SetActive(true);
            benefitTweenStarter[idx].PlayTween();
            ++benefitCounter;
        }
        else
        {
            idx = harmfulCounter % ABILITY_TEXT_COUNT;
            harmful[idx].label.text = StringTable.Get(textKey);
            harmful[idx].obj.SetActive(true);
            harmfulTweenStarter[idx].PlayTween();
            ++harmfulCounter;
        }
    }
}
