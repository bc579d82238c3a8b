/*
 * Adds a reward area to the toast. Show also turns on the reward icon and replays the effect. The
 * Update_ methods pick one of eight reward objects, set its sprite and return it.
 * SetEnableRewardIcon repositions the table so the layout follows whether the icon is shown.
 */
using UnityEngine;

public class ToastItemEx : ToastItem
{
	[SerializeField]
	protected GameObject effect;

	[SerializeField]
	protected GameObject ability_impossible;

	[SerializeField]
	protected GameObject ability_able;

	[SerializeField]
	protected GameObject ability_complete;

	[SerializeField]
	protected GameObject goods;

	[SerializeField]
	protected GameObject card;

	[SerializeField]
	protected GameObject cardpack;

	[SerializeField]
	protected GameObject wildcard;

	[SerializeField]
	protected GameObject grade;

	[SerializeField]
	protected GameObject icon;

	[SerializeField]
	protected UITable table;

	public override void Show(string _text)
	{
		base.Show(_text);
		SetEnableRewardIcon(isEnable: true);
		// Turning the effect off and then on restarts it even when an earlier toast left it
		// active, so components that start on enable run again.
		effect.SetActive(value: false);
		effect.SetActive(value: true);
	}

	public void SetEnableRewardIcon(bool isEnable)
	{
		icon.SetActive(isEnable);
		table.Reposition();
	}

	public override void Hide()
	{
		base.Hide();
		effect.SetActive(value: false);
	}

	protected void SetActiveReward(GameObject reward)
	{
		// At most one of these objects stays active. A reward that is not in this list turns all
		// eight off.
		GameObject[] array = new GameObject[8] { ability_impossible, ability_able, ability_complete, goods, card, cardpack, wildcard, grade };
		foreach (GameObject gameObject in array)
		{
			if (gameObject == reward)
			{
				if (!gameObject.activeSelf)
				{
					gameObject.SetActive(value: true);
				}
			}
			else
			{
				gameObject.SetActive(value: false);
			}
		}
	}

	public GameObject Update_Goods(string resource)
	{
		SetActiveReward(goods);
		goods.transform.Find("Goods (Sprite)").GetComponent<UISprite>().spriteName = resource;
		return goods;
	}

	public GameObject Update_Training(int trainingID, int cardLevel = 100)
	{
		LeaderTraining.LeaderTrainingProperty leaderTrainingProperty = GameBridge.GetLeaderTrainingProperty(trainingID);
		LeaderTraining.LeaderTrainingInfoProperty leaderTrainingInfoProperty = GameBridge.GetLeaderTrainingInfoProperty(trainingID);
		// This is the key of the previous training step: for TRAINING_ID 1203 it is 1200 + (3 - 1)
		// = 1202.
		int key = leaderTrainingProperty.TRAINING_ID / 100 * 100 + (leaderTrainingProperty.TRAINING_ID % 100 - 1);
		bool flag = MainSystem.user.LeaderTrainingCompleteData.Contains(leaderTrainingProperty.TRAINING_ID);
		// The step is available when the card level meets REQ_CARD_LV and either it is the first
		// step or the previous step is complete. For 1201 the key is 1200, so key % 100 is 0 and
		// no earlier step is needed.
		bool flag2 = cardLevel >= leaderTrainingProperty.REQ_CARD_LV && (key % 100 <= 0 || MainSystem.user.LeaderTrainingCompleteData.Contains(key));
		GameObject gameObject = ((!flag) ? ((!flag2) ? ability_impossible : ability_able) : ability_complete);
		SetActiveReward(gameObject);
		gameObject.transform.Find("Icon (Sprite)").GetComponent<UISprite>().spriteName = leaderTrainingInfoProperty.TRAINING_ICON + ((!flag) ? "_OFF" : "_ON");
		return gameObject;
	}

	public void Update_FeatureUnlock(Vector3 _position)
	{
		SetActiveReward(goods);
		Util.SetSpriteName(goods.transform.Find("Goods (Sprite)").GetComponent<UISprite>(), "lock_02");
		MainSystem.ui.main.Menu.ShowRewardEffect(Util.ToFloating(Util.ToCopy(goods)), _position);
	}
}
