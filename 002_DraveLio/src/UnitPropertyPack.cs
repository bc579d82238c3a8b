/// <summary>
/// Builds the entity, skill and ability properties for one unit card, applying leader training when
/// it matches. InitPropertyData clears prior data, finds a leader from parentEntityID when none is
/// given, and asks for that leader's trainings. Without a training for the card, table data is
/// stored as returned. With one, the entity, skills and abilities are cloned before each matching
/// training row is applied to them, so rows stack. Skills are keyed by SKILL_ID and abilities by
/// ABIL_GROUP_ID, the first entry for a key winning.
/// </summary>
public class UnitPropertyPack
{
    public EntityProperty entityProperty;

    public ListMap<int, SkillProperty> skillProperty = new ListMap<int, SkillProperty>();
    public ListMap<int, AbilityProperty> abilityProperty = new ListMap<int, AbilityProperty>();

    public void InitPropertyData(int unitID, bool isCardID = false, int parentEntityID = -1, long? leaderUsn = null)
    {
        ClearPropertyData();

        // Unit codes carry the level in their last two digits: 120310 gives card 1203, while
        // isCardID takes the value as is.
        int cardID = isCardID ? unitID : unitID / 100;
        // Card id used to look up trainings; it changes to the leader's own card when the leader
        // comes from parentEntityID.
        int battleKeyCardID = cardID;
        // 리더 트레이닝 적용 체크.
        if (!leaderUsn.HasValue && parentEntityID >= 0)
        {
            var unit = UnitManager.GetPlayerUnit(parentEntityID) ??
                       UnitManager.GetRemovecUnit(parentEntityID);
            if (unit != null)
            {
                // A unit without playerData defers to its owner entity's player unit for the
                // leader data.
                var parent = unit.playerData != null ? unit : UnitManager.GetPlayerUnit(unit.ownerEntityId);
                if (parent != null && parent.playerData != null)
                {
                    leaderUsn = parent.playerData.usn;
                    battleKeyCardID = parent.playerData.cardId;
                }
            }
        }

        var trainings = UnitManager.GetLeaderTraining(leaderUsn, battleKeyCardID);
        // Falls back to plain table data when there are no trainings or none whose UNIT_ID equals
        // this card.
        if (trainings == null || !trainings.Exists(row => row != null && row.UNIT_ID.Value == cardID))
        {
            // 트레이닝 없으면 호출한 cardID로 데이터 리턴.
            this.entityProperty = GameBridge.GetEntity(cardID);
            // Skill ids are the card id followed by two digits: card 1203 probes 120300 through
            // 120399, skipping ids with no skill.
            for (int j = 0; j <= 9; ++j)
            {
                for (int k = 0; k <= 9; ++k)
                {
                    SkillProperty _skillProperty = GameBridge.GetSkillProperty(cardID * 100 + j * 10 + k);
                    if (_skillProperty != null)
                    {
                        if (!this.skillProperty.ContainsKey((int)_skillProperty.SKILL_ID))
                        {
                            this.skillProperty.Add((int)_skillProperty.SKILL_ID, _skillProperty);
                        }
                    }
                }
            }

            // Collects every ability a skill lists with an id above zero; the first ability seen
            // for a group is kept.
            for (int j = 0, jn = this.skillProperty.Count; j < jn; ++j)
            {
                for (int k = 0, kn = this.skillProperty.GetAt(j).abilityList.Length; k < kn; ++k)
                {
                    if (this.skillProperty.GetAt(j).abilityList[k] > 0)
                    {
                        AbilityProperty _abilityProperty = GameBridge.GetAbility(this.skillProperty.GetAt(j).abilityList[k]);
                        if (_abilityProperty != null)
                        {
                            if (!this.abilityProperty.ContainsKey((int)_abilityProperty.ABIL_GROUP_ID))
                            {
                                this.abilityProperty.Add((int)_abilityProperty.ABIL_GROUP_ID, _abilityProperty);
                            }
                        }
                    }
                }
            }
            return;
        }

        for (int i = 0, count = trainings.Count; i < count; i++)
        {
            var training = trainings[i];

            // Rows for other units are skipped, so only this card's trainings are applied, in list
            // order.
            if (training == null || training.UNIT_ID.Value != cardID)
                continue;

            // Cloned only on the first matching row, so later rows apply on top of earlier ones.
            if (this.entityProperty == null)
            {
                this.entityProperty = GameBridge.GetEntity(cardID).Clone() as EntityProperty;
            }
            training.ApplyProperty(ref this.entityProperty);

            for (int j = 0; j <= 9; ++j)
            {
                for (int k = 0; k <= 9; ++k)
                {
                    SkillProperty _skillProperty = GameBridge.GetSkillProperty(cardID * 100 + j * 10 + k);
                    if (_skillProperty != null)
                    {
                        if (!this.skillProperty.ContainsKey((int)_skillProperty.SKILL_ID))
                        {
                            // ApplyProperty works on the clone stored in skillProperty, not on
                            // what GetSkillProperty returns; later rows reuse that clone.
                            _skillProperty = _skillProperty.Clone() as SkillProperty;
                            this.skillProperty.Add((int)_skillProperty.SKILL_ID, _skillProperty);
                        }
                        else
                        {
                            _skillProperty = this.skillProperty[(int)_skillProperty.SKILL_ID];
                        }
                        training.ApplyProperty(ref _skillProperty);
                    }
                }
            }

            // 원본 어빌리티에 해당 스킬이 참조되는것을 삭제
            for (int j = 0; j < this.abilityProperty.Count;)
            {
                bool isRemove = true;

                for (int _jn = 0, jn = this.skillProperty.Count; _jn < jn; ++_jn)
                {
                    for (int _kn = 0, kn = this.skillProperty.GetAt(_jn).abilityList.Length; _kn < kn; ++_kn)
                    {
                        if (this.skillProperty.GetAt(_jn).abilityList[_kn].Value == this.abilityProperty.GetAt(j).ABIL_GROUP_ID.Value)
                        {
                            isRemove = false;
                            break;
                        }
                    }
                    if(!isRemove)
                    {
                        break;
                    }
                }

                if (isRemove)
                {
                    this.abilityProperty.RemoveAt(j);
                }
                else
                {
                    j++;
                }
            }

            // 수정된 스킬의 어빌 별도 저장.
            for (int j = 0, jn = this.skillProperty.Count; j < jn; ++j)
            {
                for (int k = 0, kn = this.skillProperty.GetAt(j).abilityList.Length; k < kn; ++k)
                {
                    // As in the plain path, but each new ability is cloned before training is
                    // applied, and later rows reuse the stored clone.
                    if (this.skillProperty.GetAt(j).abilityList[k] > 0)
                    {
                        AbilityProperty _abilityProperty = GameBridge.GetAbility(this.skillProperty.GetAt(j).abilityList[k]);
                        if (_abilityProperty != null)
                        {
                            if (!this.abilityProperty.ContainsKey((int)_abilityProperty.ABIL_GROUP_ID))
                            {
                                _abilityProperty = _abilityProperty.Clone() as AbilityProperty;
                                this.abilityProperty.Add((int)_abilityProperty.ABIL_GROUP_ID, _abilityProperty);
                            }
                            else
                            {
                                _abilityProperty = this.abilityProperty[(int)_abilityProperty.ABIL_GROUP_ID];
                            }
                            // 수정하면 안됨. 수정 여부와 상관없이 해당 unitID의 캐쉬 테이블을 참조하도록 되어 있음.
                            training.ApplyProperty(ref _abilityProperty);
                            // 특별 처리 하는 텍스트 VFX 교체.
                            if (0 < training.REPLACE_ABIL_VFX.Length)
                            {
                                _abilityProperty.TEXT_DISPLAY_KEY = training.REPLACE_ABIL_VFX;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties all three so InitPropertyData starts from nothing on a reused instance.
    /// </summary>
    public void ClearPropertyData()
    {
        this.entityProperty = null;
        this.skillProperty.Clear();
        this.abilityProperty.Clear();
    }
}
