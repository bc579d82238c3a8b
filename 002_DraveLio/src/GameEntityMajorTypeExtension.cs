/// <summary>
/// Extension predicates on GameEntityMajorType sort entity kinds into overlapping groups such as
/// structures, buildings, supports and movable units. Each one compares against a fixed list of
/// enum members, so a new member belongs to none of the groups until it is added to the lists.
/// </summary>
public static class GameEntityMajorTypeExtension
{
    // 구조물인지 확인
    public static bool IsStructure(this GameEntityMajorType type)
    {
        // Differs from IsBuilding only by also accepting Entity_Object.
        return type == GameEntityMajorType.Entity_Nexus ||
               type == GameEntityMajorType.Entity_Tower ||
               type == GameEntityMajorType.Entity_Structure ||
               type == GameEntityMajorType.Entity_Object;
    }
    // 건물(넥서스, 타워, 구조물)인지확인. 브로큰방패
    public static bool IsBuilding(this GameEntityMajorType type)
    {
        return type == GameEntityMajorType.Entity_Nexus ||
               type == GameEntityMajorType.Entity_Tower ||
               type == GameEntityMajorType.Entity_Structure;
    }
    // 공격 대상이 되는 구조물(넥서스, 타워)인지 확인
    public static bool IsTargetStructure(this GameEntityMajorType type)
    {
        // A strict subset of IsBuilding: Entity_Structure is left out.
        return type == GameEntityMajorType.Entity_Nexus ||
               type == GameEntityMajorType.Entity_Tower;
    }
    // 서포트인지 확인
    public static bool IsSupport(this GameEntityMajorType type)
    {
        return type == GameEntityMajorType.Entity_Support ||
               type == GameEntityMajorType.Entity_UniqueSupport;
    }
    // 움직이는 유닛인지 확인
    public static bool IsMovableUnit(this GameEntityMajorType type)
    {
        return type == GameEntityMajorType.Entity_Leader ||
               type == GameEntityMajorType.Entity_Squad ||
               type == GameEntityMajorType.Entity_UniqueSquad;
    }
    // 밀림효과를 적용할 대상인지 확인
    public static bool IsRenderTargetLine(this GameEntityMajorType type)
    {
        // Leader, Nexus and Tower only; squads, supports and other structures are left out.
        return type == GameEntityMajorType.Entity_Leader ||
               type == GameEntityMajorType.Entity_Nexus ||
               type == GameEntityMajorType.Entity_Tower;
    }
    // 슬립해제 조건(이펙트 열이 밀림, 마법효과로 슬립이 해제)
    public static bool IsNeedWakeUp(this GameEntityMajorType type)
    {
        // Covers every movable unit plus structures, objects and both support kinds, but not Nexus
        // or Tower.
        return type == GameEntityMajorType.Entity_Leader ||
               type == GameEntityMajorType.Entity_Squad ||
               type == GameEntityMajorType.Entity_UniqueSquad ||
               type == GameEntityMajorType.Entity_Structure ||
               type == GameEntityMajorType.Entity_Object ||
               type.IsSupport();
    }

    public static bool IsTotalWarDeployCard(this GameEntityMajorType type)
    {
        // Entity_UniqueSquad is not a deploy card here, although IsMovableUnit groups it with
        // squads.
        return type == GameEntityMajorType.Entity_Squad ||
               type == GameEntityMajorType.Entity_Structure;
    }

    public static bool IsTotalWarSupportCard(this GameEntityMajorType type)
    {
        // Entity_UniqueSupport is excluded here, unlike in IsSupport.
        return type == GameEntityMajorType.Entity_Support;
    }
}
