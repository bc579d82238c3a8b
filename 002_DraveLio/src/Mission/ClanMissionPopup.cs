/*
 * Lists the clan mission's steps in a scroll view, one ClanMissionItem per step, under a guide
 * text carrying the group's reward limit point. The scroll calls setPrefab for each node it fills,
 * which redraws that item from the mission state at that moment.
 */
namespace Mission
{
	using UnityEngine;

	public class ClanMissionPopup : BasePopup
	{
		public override void Start()
		{
			// One depth above the parent so this panel draws over it.
			this.panel.depth = this.parent.Depth + 1;
			GuildMissionWrapper currentGuildMission = MainSystem.mission.CurrentGuildMission;
			this.scroll.Init(currentGuildMission.CurStepCount, new UICustomScrollView.ChangeIndexDelegate(this.setPrefab), null, null);
		}

		public void UpdateUI(bool _isComplteEffect)
		{
			// Stored before Init so items filled by this Init use the new flag.
			this.isComplteEffect = _isComplteEffect;
			GuildMissionWrapper currentGuildMission = MainSystem.mission.CurrentGuildMission;
			// Without a group the guide text shows 0 as the limit point.
			int guild_MISSION_REWARD_LIMIT_POINT = (currentGuildMission.CurGroup != null) ? currentGuildMission.CurGroup.GUILD_MISSION_REWARD_LIMIT_POINT : 0;
			this.explainText.text = string.Format(StringTable.Get("COOPERATION_MISSION_GUIDE_DESC"), guild_MISSION_REWARD_LIMIT_POINT);
			this.scroll.Init(currentGuildMission.CurStepCount, new UICustomScrollView.ChangeIndexDelegate(this.setPrefab), null, null);
		}

		public void setPrefab(UIListNode _node, int index)
		{
			ClanMissionItem component = _node.Target.GetComponent<ClanMissionItem>();
			if (component == null)
			{
				// Nodes without a ClanMissionItem are left untouched and stay as they were.
				return;
			}
			GuildMissionWrapper currentGuildMission = MainSystem.mission.CurrentGuildMission;
			component.UpdateUI(index, currentGuildMission, this.isComplteEffect);
			_node.Target.SetActive(true);
		}

		[SerializeField]
		private UILabel explainText;

		private bool isComplteEffect;

		public UICustomScrollView scroll;

		public UIPanel panel;
	}
}
