/*
 * Runs a timed level-up popup in stages. First a faction congratulation, then a panel showing the
 * old and new level, then tower HP, tower attack and nexus HP counting from the old-level value to
 * the new-level value, and finally the confirm button. UpdateUI caches both levels' stats and
 * starts the chain of coroutines, and the shared `step` field records which stage is running.
 * OnSkip reads `step` to jump the current stage to its end state. The per-stage skip flags break
 * the counting loops, and the first skip restarts the tower stages with the shorter skip delays.
 */
using System.Collections;
using UnityEngine;
using TordeVia;

public class PlayerLevelUpPopup : BasePopup
{
	[Header("UPGRADE ANI")]
	[SerializeField]	private float delayTime = 0.5f;
	[SerializeField]	private float levelAniTime = 0.5f;

	[SerializeField]	private GameObject levelEffectGO;
	[SerializeField]	private GameObject baseEffectGO;
	[SerializeField]	private GameObject towerEffectGO;

	[SerializeField]	private GameObject confirm;

	[Header("LevelUpCongratulation")]
	[SerializeField]	private GameObject congratulationRoot;
	[SerializeField]	private UILabel congratulationTitle;
	[SerializeField]	private GameObject[] congratulationFaction;
	[SerializeField]	private float congratulationDelay;

	[Header("LevelUp")]
	[SerializeField]	private GameObject levelUpRoot;
	[SerializeField]	private UILabel levelUpTitle;
	[SerializeField]	private UISprite levelUpFaction;
	[SerializeField]	private UILabel levelUpPrevLabel;
	[SerializeField]	private UILabel levelUpLabel;
	[SerializeField]	private TweenPosition levelUpPosTween;


	[Header("LevelUpTowerInfo")]
	[SerializeField]	private GameObject towerRoot;
	[SerializeField]	private GameObject towerNexusRoot;
	[SerializeField]	private Color towerPrevLevelColor;
	[SerializeField]	private Color towerLevelupColor;
	[SerializeField]	private UILabel[] towerLevelupHP;
	[SerializeField]	private UILabel[] towerAttackHP;
	[SerializeField]	private UILabel[] towerNexusHP;
	[SerializeField]	private float towerHpEffectDelay = 3f;
	[SerializeField]	private float towerAttackEffectDelay = 3f;
	[SerializeField]	private float towerNexusEffectDelay = 1f;
	[SerializeField]	private float skipTowerActiveDelay = 1f;
	[SerializeField]	private float skiptowerHpEffectDelay = 1f;
	[SerializeField]	private float skiptowerAttackEffectDelay = 3f;    
	[SerializeField]	private float skiptowerNexusEffectDelay = 1f;
	[SerializeField]	private BoxCollider2D touchSkipCollider;

	[Header("SkipLevelup")]
	[SerializeField]	private GameObject skipRoot;
	[SerializeField]	private UILabel skiplevelUpTitle;
	[SerializeField]	private UILabel skiplevelUp;
	[SerializeField]	private UISprite skiplevelUpFaction;

	[Header("Sound Effect")]
	[SerializeField]	private AudioClip levelupSe0;
	[SerializeField]	private AudioClip levelupSe1;

	private int factionId;
	private int fromLevel;
	private int toLevel;

	/// <summary>
	/// Index 0 holds the stat at fromLevel and index 1 the stat at toLevel; the same layout is used
	/// by towerAtk and nexusHp.
	/// </summary>
	private double[] towerHp = new double[2];
	private double[] towerAtk = new double[2];
	private double[] nexusHp = new double[2];

	/// <summary>
	/// Set on the first skip during the congratulation stage so that later taps do not stop and
	/// restart the tower coroutines again.
	/// </summary>
	private bool isSkipTowerLevelInfo = false;
	private bool isSkipTowerHp = false;
	private bool isSkipTowerAttack = false;
	private bool isSkipNexus = false;

	private enum ProgressState
	{
		None,
		LevelUpCongratulation,
		TowerHpCount,
		TowerAttackCount,
		TowerNexusCount
	}

	/// <summary>
	/// Set at the start of each stage (the HP and attack coroutines set it before their delay), so
	/// OnSkip acts on the stage that is waiting or counting.
	/// </summary>
	private ProgressState step = ProgressState.None;

	//=================================================
	//	UI
	//=================================================
	public void UpdateUI(int _factionId, int _from, int _to)
	{
		confirm.SetActive(false);
		skipRoot.SetActive(false);
		touchSkipCollider.enabled = false;
		
		factionId = _factionId;
		fromLevel = _from;
		toLevel = _to;
		// CacheStatValue has to run before the coroutine chain because the tower stages read the
		// cached arrays.
		touchSkipCollider.enabled = true;

		CacheStatValue();
		StartCoroutine(UpdateUI());
		Reposition();

		// The handle is kept so that OnSkip can stop the second sound before it plays.
		playSeCoroutine= StartCoroutine(PlaySeAsync() );			
	}

	private void Reposition()
	{		
		// Widens the horizontally placed roots on screens wider than 16:9. For example, 2340x1080
		// gives 2.167 / 1.778 ≈ 1.22, so every x offset grows by about 22%. Narrower screens are
		// clamped to 1, so positions never shrink.
		float standardRatio = 1280/720f;
		float thisRatio = ((float)Screen.width / Screen.height);
		float focus = thisRatio / standardRatio;

		if(focus<1) focus =1f;

		Vector3 to = levelUpPosTween.to;
		to.x *= focus;
		levelUpPosTween.to = to;

		Vector3 skipPos = skipRoot.transform.localPosition;
		skipPos.x *= focus;
		skipRoot.transform.localPosition = skipPos;

		Vector3 towerPos = towerRoot.transform.localPosition;
		towerPos.x *= focus;
		towerRoot.transform.localPosition = towerPos;

		Vector3 towerNexusPos = towerNexusRoot.transform.localPosition;
		towerNexusPos.x *= focus;
		towerNexusRoot.transform.localPosition = towerNexusPos;
	}

	private void CacheStatValue()
	{
		// MakeCardId builds the lookup ids: the tower with index 2 for this faction, and the nexus
		// with index 1 under the neutral team id.
		var prop = GameBridge.GetEntity(GameBridge.GetCardProperty(MakeCardId(factionId, GameEntityMajorType.Entity_Tower, 2)).CARD_ID);
		var nexus = GameBridge.GetEntity(GameBridge.GetCardProperty(MakeCardId(TeamType.Neutral.ToInt(), GameEntityMajorType.Entity_Nexus, 1)).CARD_ID);

		towerHp[0] = MathUtil.GetStat0(prop.HP, prop.LV_GROWTH, fromLevel);
		towerHp[1] = MathUtil.GetStat0(prop.HP, prop.LV_GROWTH, toLevel);

		towerAtk[0] = MathUtil.GetStat0(prop.UNIT_ATK, prop.LV_GROWTH, fromLevel);
		towerAtk[1] = MathUtil.GetStat0(prop.UNIT_ATK, prop.LV_GROWTH, toLevel);

		nexusHp[0] = MathUtil.GetStat0(nexus.HP, nexus.LV_GROWTH, fromLevel);
		nexusHp[1] = MathUtil.GetStat0(nexus.HP, nexus.LV_GROWTH, toLevel);
	}

	private IEnumerator UpdateUI()
	{
		// Hides the later panels first, so that only the congratulation shows for
		// congratulationDelay seconds before it is swapped for the level panel.
		step = ProgressState.LevelUpCongratulation;
		levelUpRoot.SetActive(false);
		towerRoot.SetActive(false);
		towerNexusRoot.SetActive(false);
		SetCongratulationUI();
		yield return new WaitForSeconds(congratulationDelay);
		congratulationRoot.SetActive(false);
		SetLevelUpUI();

		StartCoroutine(SetTowerLevelInfo(towerHpEffectDelay, towerAttackEffectDelay, towerNexusEffectDelay));
	}

	//=================================================
	//	congratulation part
	//=================================================
	private void SetCongratulationUI()
	{
		congratulationRoot.SetActive(true);

		GraphicsUtil.EffectUtil.PlayRecursive(congratulationRoot);

		congratulationTitle.text = StringTable.Get(string.Format("LEVEL_UP_{0}", factionId));
		// Only faction ids 1 and 2 toggle the two faction objects; any other id leaves them in
		// their prefab state.
		if (factionId == 1)
		{
			congratulationFaction[0].SetActive(true);
			congratulationFaction[1].SetActive(false);
		}
		else if (factionId == 2)
		{
			congratulationFaction[0].SetActive(false);
			congratulationFaction[1].SetActive(true);
		}
		GraphicsUtil.EffectUtil.PlayRecursive(levelEffectGO);
	}

	private void SetLevelUpUI()
	{
		levelUpTitle.text = StringTable.Get(string.Format("USER_LEVEL_{0}", factionId));
		levelUpPrevLabel.text = fromLevel.ToString();
		levelUpLabel.text = toLevel.ToString();
		levelUpFaction.spriteName = string.Format("{0}_Faction", factionId);
		levelUpRoot.SetActive(true);
	}

	//=================================================
	//	tower level up info part
	//=================================================
	private IEnumerator SetTowerLevelInfo(float towerHpDelay, float towerAttackDelay, float nexusDelay)
	{
		// Column [1] starts blank in the previous-level colour. Each stage later switches it to
		// towerLevelupColor, and SetTowerLevelNexus waits on that colour change.
		towerLevelupHP[1].color = towerPrevLevelColor;
		towerAttackHP[1].color = towerPrevLevelColor;
		towerNexusHP[1].color = towerPrevLevelColor;

		// skipRoot is active only after OnSkip, so the extra wait applies only to the skip path.
		if (skipRoot.activeSelf)
		{
			yield return new WaitForSeconds(skipTowerActiveDelay);
		}

		towerRoot.SetActive(true);
		towerLevelupHP[0].text = MathUtil.DisplayStat(0, towerHp[0], 0);
		towerAttackHP[0].text = MathUtil.DisplayStat(0, towerAtk[0], 0);
		towerNexusHP[0].text = MathUtil.DisplayStat(0, nexusHp[0], 0);

		towerLevelupHP[1].text = string.Empty;
		towerAttackHP[1].text = string.Empty;
		towerNexusHP[1].text = string.Empty;

		// The three stages run strictly one after another because each is awaited before the next
		// starts.
		yield return StartCoroutine(SetTowerLevelHP(towerHpDelay));
		yield return StartCoroutine(SetTowerLevelAttack(towerAttackDelay));
		yield return StartCoroutine(SetTowerLevelNexus(nexusDelay));
	}

	private IEnumerator IncreaseAsync(int fromStat, int toStat, UILabel label)
	{
		// Counts one step per frame, and the step grows as accelCounter rises by 0.1 each frame.
		// The step stays 1 for about the first ten frames, then becomes 2, then 3, and so on. For
		// 100→110 the label shows 100, 101 … 110 over 11 frames. With larger steps the last shown
		// number can fall short of toStat, so callers write the exact final value afterwards. If
		// toStat < fromStat, cycle is negative and nothing is shown.
		int cycle = toStat - fromStat;
		float accelCounter = 1;
		for (int i = 0; i <= cycle; i += (int)accelCounter)
		{
			if (toStat >= fromStat + i)
			{
				label.text = (fromStat + i).ToString();
			}
			accelCounter += 0.1f;
			yield return null;
		}
	}

	private IEnumerator SetTowerLevelHP(float towerDelay)
	{
		step = ProgressState.TowerHpCount;
		// The counter works on truncated integers; the exact value is formatted only at the end.
		int fromStat = (int)towerHp[0];
		int toStat = (int)towerHp[1];

		towerLevelupHP[1].text = MathUtil.DisplayStat(0, towerHp[0], 0);
		// Waits until the tower panel is active, which SetTowerLevelInfo or OnSkip makes it.
		while (!towerRoot.activeSelf)
		{
			yield return null;
		}

		yield return new WaitForSeconds(towerDelay);

		// A stat that is zero at both levels skips the count and goes straight to the final text.
		if(!(toStat == 0 && fromStat == 0))
		{
			var coroutine = IncreaseAsync(fromStat, toStat, towerLevelupHP[1]);
	        // Steps the counter by hand, one MoveNext per frame, so it can stop when it finishes
	        // or as soon as OnSkip sets isSkipTowerHp.
	        while( coroutine.MoveNext() && !isSkipTowerHp )
	        {
	            yield return null;
	        }
    	}

		// The colour change marks this stage done for SetTowerLevelNexus.
		towerLevelupHP[1].color = towerLevelupColor;
		towerLevelupHP[1].text = MathUtil.DisplayStat(0, towerHp[1], 0);
	}

	private IEnumerator SetTowerLevelAttack(float towerDelay)
	{
		step = ProgressState.TowerAttackCount;
		int fromStat = (int)towerAtk[0];
		int toStat = (int)towerAtk[1];
		towerAttackHP[1].text = MathUtil.DisplayStat(0, towerAtk[0], 0);

		while (!towerRoot.activeSelf)
		{
			yield return null;
		}
		yield return new WaitForSeconds(towerDelay);
		
		if(!(toStat == 0 && fromStat ==0))
		{
			var coroutine = IncreaseAsync(fromStat, toStat, towerAttackHP[1]);
	        while( coroutine.MoveNext() && !isSkipTowerAttack )
	        {
	            yield return null;
	        }
    	}

		towerAttackHP[1].color = towerLevelupColor;
		towerAttackHP[1].text = MathUtil.DisplayStat(0, towerAtk[1], 0);
	}

	private IEnumerator SetTowerLevelNexus(float nexusDelay)
	{
		while (!towerRoot.activeSelf)
		{
			yield return null;
		}

		// The nexus panel appears only after both the HP and the attack labels have turned
		// towerLevelupColor, whether by finishing or by being skipped.
		while (towerLevelupHP[1].color != towerLevelupColor || towerAttackHP[1].color != towerLevelupColor)
		{
			yield return null;
		}

		towerNexusRoot.SetActive(true);
		step = ProgressState.TowerNexusCount;
		int fromStat = (int)nexusHp[0];
		int toStat = (int)nexusHp[1];
		towerNexusHP[1].text = MathUtil.DisplayStat(0, nexusHp[0], 0);

		yield return new WaitForSeconds(nexusDelay);
		
		if(!(toStat == 0 && fromStat == 0))
		{
			var coroutine = IncreaseAsync(fromStat, toStat, towerNexusHP[1]);
	        while( coroutine.MoveNext() && !isSkipNexus )
	        {
	            yield return null;
	        }
    	}

		towerNexusHP[1].color = towerLevelupColor;
		towerNexusHP[1].text = MathUtil.DisplayStat(0, nexusHp[1], 0);
		// The confirm button appears only at the end of the nexus stage, including when that stage
		// was skipped.
		confirm.SetActive(true);
	}

	private int MakeCardId(int _factionId, GameEntityMajorType _type, int _index)
	{
		// Packs the id in decimal: for example faction 2, a type whose int value is 3, and index 2
		// gives 2000 + 300 + 2 = 2302. This assumes the type value stays below 10 and the index
		// below 100.
		return _factionId * 1000 + (int)_type * 100 + _index;
	}

	/// <summary>
	/// Waits delayTime, plays the base and tower effects, and plays the animation at speed
	/// 1/levelAniTime (0.5 s gives speed 2). It then waits levelAniTime before the level effect.
	/// </summary>
	IEnumerator ShowEffect()
	{
		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(delayTime));

		GraphicsUtil.EffectUtil.PlayRecursive(baseEffectGO);
		GraphicsUtil.EffectUtil.PlayRecursive(towerEffectGO);

		GraphicsUtil.AnimationUtil.Play(gameObject, "Player_LevelUp", 1f / levelAniTime);
		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(levelAniTime));

		GraphicsUtil.EffectUtil.PlayRecursive(levelEffectGO);
	}

	public static void Show(int _factionId, int _from, int _to)
	{
		// Static entry point: creates the popup through the main UI and starts it at once.
		MainSystem.ui.main.Popup.CreatePopup<PlayerLevelUpPopup>().UpdateUI(_factionId, _from, _to);
	}

	public void OnSkip()
	{
		if(playSeCoroutine != null ) StopCoroutine(playSeCoroutine);

		switch (step)
		{
		case ProgressState.None:
		case ProgressState.LevelUpCongratulation:
            // On the first skip, StopAllCoroutines ends the congratulation delay and the tower
            // chain with its normal delays. The chain is then restarted with the skip delays, and
            // SetTowerLevelInfo sees skipRoot active and waits skipTowerActiveDelay first.
            if(!isSkipTowerLevelInfo)
            {
            	StopAllCoroutines();
            }

			levelUpRoot.SetActive(false);
			congratulationRoot.SetActive(false);
			SkipLevelUpUI();
			// Forces the tower panel fully visible and stops its fade tween so that it does not
			// fade in after a skip.
			towerRoot.GetComponent<UIWidget>().alpha = 1;
			towerRoot.GetComponent<TweenAlpha>().enabled = false;

            if (!isSkipTowerLevelInfo)
            {
                StartCoroutine(SetTowerLevelInfo(skiptowerHpEffectDelay, skiptowerAttackEffectDelay, skiptowerNexusEffectDelay));
                isSkipTowerLevelInfo = true;
            }
			break;

		case ProgressState.TowerHpCount:
			// Setting the final text and flag ends the counting loop on its next check, and the
			// final values are written again when the stage ends.
			towerRoot.SetActive(true);
			SkipTowerHp();
			break;

		case ProgressState.TowerAttackCount:
			SkipTowerAttackHP();
			break;

		case ProgressState.TowerNexusCount:
			towerNexusRoot.GetComponent<UIWidget>().alpha = 1;
			towerNexusRoot.GetComponent<TweenAlpha>().enabled = false;
			towerNexusRoot.SetActive(true);
			SkipTowerLevelNexus();
			break;
		}
	}

	IEnumerator PlaySeAsync()
	{
		AudioManager.PlaySFX2D(levelupSe0, AudioLoopType.NonLoop);

		// levelupSe1 starts when levelupSe0's clip length has elapsed.
		yield return new WaitForSeconds(levelupSe0.length );

		AudioManager.PlaySFX2D(levelupSe1, AudioLoopType.NonLoop);
	}

	private void SkipLevelUpUI()
	{
		levelUpRoot.SetActive(false);
		skiplevelUpTitle.text = StringTable.Get(string.Format("USER_LEVEL_{0}", factionId));
		skiplevelUp.text = toLevel.ToString();
		skiplevelUpFaction.spriteName = string.Format("{0}_Faction", factionId);
		skipRoot.SetActive(true);
	}

	private void SkipTowerHp()
	{
		towerLevelupHP[1].color = towerLevelupColor;
		towerLevelupHP[1].text = MathUtil.DisplayStat(0, towerHp[1], 0);
        isSkipTowerHp = true;
	}

	private void SkipTowerAttackHP()
	{
		towerAttackHP[1].color = towerLevelupColor;
		towerAttackHP[1].text = MathUtil.DisplayStat(0, towerAtk[1], 0);
        isSkipTowerAttack = true;
	}

	private void SkipTowerLevelNexus()
	{
		towerNexusHP[1].color = towerLevelupColor;
		towerNexusHP[1].text = MathUtil.DisplayStat(0, nexusHp[1], 0);
        isSkipNexus = true;
	}

	Coroutine playSeCoroutine;
}
