/*
 * Shows a one- or two-digit countdown with number sprites: SetCountDown picks sprite names for the
 * tens and units digits, repositions them, restarts every tweener with the given duration and
 * plays a sound at a chosen interval. The root is hidden at Start and shown on the first
 * SetCountDown; OnEndTween hides it again and resets the flag so the next call shows it.
 */
using UnityEngine;

public class CountDownMode : MonoBehaviour {

    int tens;
    int units;

    public UISprite tensSprite;
    public UISprite unitsSprite;

    public UITweener[] countTweener;
    public GameObject root;
    
    int curTime;
    bool isStartCountDown;
    Vector3 unitsOriginPos;
    public AudioClip countdownSe;

    // Use this for initialization
	void Start ()
	{
		root.SetActive(false);
        unitsOriginPos = unitsSprite.gameObject.transform.localPosition;
	}

    public void InitUnitsPosition()
    {
        unitsSprite.transform.localPosition = unitsOriginPos;
    }

    public void SetCountDown(int _Time, bool isRed = false, float unitSec = 1f, int termPlaySound = 1)
    {
        curTime = _Time;
        
        if (!isStartCountDown)
        {
            root.SetActive(true);
            isStartCountDown = true;
        }

        // A negative time still shows the root but changes no digits, tweens or sound.
        if (_Time < 0)
        {
            return;
        }

        // curTime 설정후 글작 초기화 시켜준다.
        for (int i = 0; i < countTweener.Length; ++i)
        {
            countTweener[i].duration = unitSec;
            countTweener[i].ResetToBeginning();
            countTweener[i].PlayForward();
        }

        if (_Time >= 10)
        {
            // For 25 this gives tens 2, and units below gives 5.
            tens = _Time/ 10;
            // Red digits use the sprite set offset by 10, so a red 7 is drawn as number_17.
            if (isRed)
                tens += 10;

            tensSprite.spriteName = string.Format("number_{0}", tens);
            tensSprite.gameObject.SetActive(true);
            tensSprite.transform.localPosition = new Vector3(-19f, 0f, 0f);
       
            unitsSprite.transform.localPosition = new Vector3(29f, 0f, 0f);
        }
        else
        {
            tensSprite.gameObject.SetActive(false);

            if (_Time == 9)
            {
                var pos = unitsSprite.transform.localPosition;
                unitsSprite.transform.localPosition = new Vector3(pos.x - unitsSprite.width / 2, pos.y , pos.z);
            }
            unitsSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        units = _Time % 10;
        if (isRed)
            units += 10;

        unitsSprite.spriteName = string.Format("number_{0}", units);
        // With termPlaySound 3, a countdown from 9 plays the sound at 9, 6, 3 and 0.
        if (_Time % termPlaySound == 0) AudioManager.PlaySFX2D(countdownSe, AudioLoopType.NonLoop);
    }

    public void OnEndTween()
    {
        curTime = 0;
        isStartCountDown = false;
        root.SetActive(false);
    }
}
