/*
 * Fills one row of the clan mission step list: the step's reward pack amounts, grade-coloured
 * fixed-card icons, and the progress text and gauge. Progress is worked out from where the row's
 * step stands against the wrapper's current step.
 */
namespace Mission
{
	using UnityEngine;

	public class ClanMissionItem : UICustomScrollItem
	{
		public void ShowComplteEffect()
		{
			this.complteEffect.SetActive(true);
		}

		public void UpdateUI(int idx, GuildMissionWrapper wrapper, bool isComplteEffect)
		{
			GuildMissionInfoData curStepInfo = wrapper.GetCurStepInfo(idx);
			// A missing step or reward returns early, leaving whatever the row showed before.
			if (curStepInfo == null)
			{
				return;
			}
			PackProperty guildMissionReward = GameBridge.GetGuildMissionReward(curStepInfo.GUILD_MISSION_ID);
			if (guildMissionReward == null)
			{
				return;
			}
			this.totalCardAmount.text = string.Format(this.AMOUNT_FORMAT, guildMissionReward.CARD_AMOUNT);
			// The loop runs over fixedCardIcon, so fixedCardAmount and fixedCardImage need at
			// least as many entries. A slot is hidden when its fixed amount is 0, and
			// AMOUNT_FORMAT turns 3 into "x3".
			for (int i = 0; i < this.fixedCardIcon.Length; i++)
			{
				this.fixedCardAmount[i].text = string.Format(this.AMOUNT_FORMAT, guildMissionReward.GetFixCardAmount(i));
				this.fixedCardIcon[i].SetActive(guildMissionReward.GetFixCardAmount(i) > 0);
				if (this.fixedCardIcon[i].activeSelf)
				{
					this.fixedCardImage[i].spriteName = StringTable.GetGradeIconSprite(guildMissionReward.GetFixCardGrade(i));
					this.fixedCardImage[i].color = MainSystem.config.GetGradeColor(guildMissionReward.GetFixCardGrade(i)).Basic;
					this.fixedCardAmount[i].color = MainSystem.config.GetGradeColor(guildMissionReward.GetFixCardGrade(i)).Basic;
				}
			}
			int mISSION_Value = curStepInfo.MISSION_Value;
			int num = 0;
			// Steps before CurStep count as full, the current step uses CurValue, later steps 0.
			// With CurStep 2, CurValue 3 and MISSION_Value 10, index 1 shows MISSION_DONE, index 2
			// shows "3 / 10" with the gauge at 0.3, and index 3 shows "0 / 10".
			num = ((idx >= wrapper.CurStep) ? ((idx != wrapper.CurStep) ? 0 : wrapper.CurValue) : curStepInfo.MISSION_Value);
			float num2 = (float)num / (float)mISSION_Value;
			if (num >= mISSION_Value)
			{
				this.percentageText.text = StringTable.Get("MISSION_DONE");
			}
			else
			{
				this.percentageText.text = string.Format("{0} / {1}", num, mISSION_Value);
			}
			this.progressGauge.fillAmount = num2;
			this.selectBox.SetActive(idx == wrapper.CurStep);
			// The completion effect shows only on the current step, and only when the caller asks
			// for it.
			this.complteEffect.SetActive(idx == wrapper.CurStep && isComplteEffect);
			// Indexes are 0-based, so the shown step number is idx plus one.
			this.Title.text = (idx + 1).ToString();
		}

		public UILabel Title;

		public UILabel percentageText;

		public UISprite progressGauge;

		public UILabel totalCardAmount;

		public UILabel[] fixedCardAmount;

		public UISprite[] fixedCardImage;

		public GameObject[] fixedCardIcon;

		public GameObject selectBox;

		public GameObject complteEffect;

		private readonly string AMOUNT_FORMAT = "x{0}";
	}
}
