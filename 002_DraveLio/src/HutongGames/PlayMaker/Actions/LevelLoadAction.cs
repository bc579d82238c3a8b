/*
 * Starts an async load of the current level's map for teamType, then sets teams and camera data
 * and finishes without waiting for the load.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars PVE Mode")]
	[Tooltip("Load Level")]
	public class LevelLoadAction : FsmStateAction
	{
		public TeamType teamType = TeamType.Light;

		public override void OnEnter()
		{
			MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(MapInfo.GetMapPrefabName(MainSystem.level.id, teamType), null), null);

			// The opposing side is passed as Unknown.
			UnitManager.ChooseTeam(teamType, TeamType.Unknown);

			FollowCamera.Active.SetAllCameraData(UnitManager.MyTeam, MainSystem.level.stageConfig);
			
			Finish();
		}
	}
}
