/*
 * Forwards cardId and abilityId to UnitManager.CancelAbilityEntity on entry and finishes in the
 * same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// 스킬 카운터 어빌리티 이벤트 디스타치 취소
    /// </summary>
    public class CancelAbilityEntity : FsmStateAction
    {
        public int cardId;
        public int abilityId;
        
        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            UnitManager.CancelAbilityEntity(cardId, abilityId);

            base.Finish();
        }
    }
}
