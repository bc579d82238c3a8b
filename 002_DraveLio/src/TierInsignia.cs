/*
 * Drives a tier insignia: SetTier picks the banner sprite for a tier grade, and ShowTierEffect
 * plays a tier-up effect and sound. The coroutine it returns ends after a configurable delay.
 * spriteType chooses between the lobby and shop sprite name sets.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

public class TierInsignia : MonoBehaviour
{
	private enum SpriteType
	{
		Lobby,
		ShopItem,
	}

	[SerializeField]
	private UISprite	bannerSprite;
	[SerializeField]
	private UISprite[]	lineSprite;
	[SerializeField]
	private UISprite	gradientSprite;
	[SerializeField]
	private SpriteType	spriteType;

	// Tier up effect
	[SerializeField, Header("Effect")]
	private GameObject	effEffectGold;
	[SerializeField]
	private GameObject	effEffectSilver;
	[SerializeField]
	private Transform	effTransform;
	[SerializeField]
	private AudioClip	effAreaBreak;
	[SerializeField]
	private float		effAreaDelayTime = 1f;

	public void SetTier(int _tier)
	{
		// The {0:D2} pads the insignia id to two digits, e.g. GOLD_2 maps to 4 and gives
		// "tier_test_04", or "tier_shop_04" for ShopItem.
		string spritePrefix = "tier_test_{0:D2}";
		if (spriteType == SpriteType.ShopItem)
		{
			spritePrefix = "tier_shop_{0:D2}";
		}
	
		// Grades not listed below keep id 0, giving the suffix "00".
		int insigniaId = 0;
		switch (_tier)
		{
			case (int)eTierGradeType.NORMAL_1:
			case (int)eTierGradeType.NORMAL_2:
			case (int)eTierGradeType.NORMAL_3:
				insigniaId = 1;
				break;
			case (int)eTierGradeType.BRONZE_1:
			case (int)eTierGradeType.BRONZE_2:
				insigniaId = 2;
				break;
			case (int)eTierGradeType.SILVER_1:
			case (int)eTierGradeType.SILVER_2:
				insigniaId = 3;
				break;
			case (int)eTierGradeType.GOLD_1:
			case (int)eTierGradeType.GOLD_2:
				insigniaId = 4;
				break;
			case (int)eTierGradeType.PLATINUM_1:
			case (int)eTierGradeType.PLATINUM_2:
				insigniaId = 5;
				break;
			case (int)eTierGradeType.DIAMOND_1:
			case (int)eTierGradeType.DIAMOND_2:
			case (int)eTierGradeType.DIAMOND_MASTER:
				insigniaId = 6;
				break;
		}

		bannerSprite.spriteName = string.Format(spritePrefix, insigniaId);
	}

	// Show tier image effect.
	public SWCoroutine ShowTierEffect()
	{
		return SWCoroutineManager.StartSWCoroutine(this, ShowUnlockEffectAsync());	
	}
	IEnumerator ShowUnlockEffectAsync()
	{
		int tierLineNo = MainSystem.user.CurrentTier / 100;
		if (tierLineNo == (int)eTierLineNumber.GOLD_1 || tierLineNo == (int)eTierLineNumber.GOLD_2
			|| tierLineNo == (int)eTierLineNumber.PLATINUM_1 || tierLineNo == (int)eTierLineNumber.PLATINUM_2)
		{
			Instantiate(effEffectGold, effTransform);
		}
		else
		{
			Instantiate(effEffectSilver, effTransform);
		}
		AudioManager.PlaySFX2D(effAreaBreak, AudioLoopType.NonLoop);
		// Holding for effAreaDelayTime lets a caller that waits on the returned SWCoroutine wait
		// for the effect to play.
		yield return SWCoroutineManager.WaitForSeconds(effAreaDelayTime);
	}
}
