/*
 * In the offline tutorial battle, tells TutorialGame whether units it creates use AI, and which AI
 * behaviours they get.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    public class UseCreatingEntityAi : FsmStateAction
    {
        public bool isUseAiMode = true;

        public bool enableAttack = true;
        public bool enableMove = true;

        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            // Starts with no bits set. With enableAttack true and enableMove false, only
            // ENABLE_AI_ATTACK is set; with both false, 0 is passed.
            UnitExtraSetting.flag flags = 0;

            if (enableAttack)
                flags |= UnitExtraSetting.flag.ENABLE_AI_ATTACK;
            if (enableMove)
                flags |= UnitExtraSetting.flag.ENABLE_AI_MOVE;

            if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
            {
                // Outside the tutorial, or with no TutorialGame, the flags are built but never
                // sent.
                if (MainSystem.ui.Get<TutorialGame>() != null)
                    MainSystem.ui.Get<TutorialGame>().UseCreatingAiMode(isUseAiMode, (int)flags);
            }

            Finish();
        }

    }
}
